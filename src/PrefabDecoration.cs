/// <summary>
/// Cells covered by a prefab, as offsets from the cell it is put in.
/// </summary>
public static class PrefabDecoration {

    /// <summary>
    /// A prefab of the given size facing direction: its width runs to its right, its height up,
    /// and its depth away from the player (behind it, as a bed's foot) or, axis-aligned on a
    /// wall, from the wall toward the player. E.g. a 1x2x1 door covers itself and the cell above;
    /// a 1x1x2 bed facing Z_PLUS covers itself and the cell at back.
    /// </summary>
    public static Vector3i[] GetExtensionsPositions(BlockDirection direction, Vector3i size, bool axisAligned = false) {
        Vector3i[] positions = new Vector3i[size.x * size.y * size.z];
        int depthSign = axisAligned ? 1 : -1;
        int n = 0;
        for (int i = 0; i < size.x; i++) {
            for (int j = 0; j < size.y; j++) {
                for (int k = 0; k < size.z; k++) {
                    positions[n++] = Turn(new Vector3i(i, j, depthSign * k), direction);
                }
            }
        }
        return positions;
    }

    /// <summary>
    /// Turns an offset given for a prefab facing Z_PLUS to the prefab's own facing.
    /// </summary>
    static Vector3i Turn(Vector3i offset, BlockDirection direction) {
        if (direction == BlockDirection.X_PLUS) {
            return new Vector3i(offset.z, offset.y, -offset.x);
        }
        if (direction == BlockDirection.Z_MINUS) {
            return new Vector3i(-offset.x, offset.y, -offset.z);
        }
        if (direction == BlockDirection.X_MINUS) {
            return new Vector3i(-offset.z, offset.y, offset.x);
        }
        return offset;
    }
}
