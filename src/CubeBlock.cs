using UnityEngine;

/// <summary>
/// A solid full cube. Alpha ones (Leaves) let light through and show the faces behind them.
/// </summary>
public class CubeBlock : Block {

    public CubeBlock(EnumBlocks type, BlockPestania pestania, bool alpha) : base(type, pestania) {
        this.alpha = alpha;
        solid = true;
    }

    public override void Build(Vector3i pos, Vector3 centre, MeshBuilder solid, MeshBuilder other) {
        foreach (CubeFace face in MeshBuilder.faces) {
            if (FaceShows(pos, face)) {
                solid.AddFace(centre, face, 0.5f, pos);
            }
        }
    }
}
