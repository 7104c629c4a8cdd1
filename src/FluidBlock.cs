using UnityEngine;

/// <summary>
/// Water: not solid, lets light through, may be walked into and built into. Its faces are drawn
/// but not hit by rays, so the player sinks into it and builds through it.
/// </summary>
public class FluidBlock : Block {

    public FluidBlock(EnumBlocks type, BlockPestania pestania) : base(type, pestania) {
        alpha = true;
        occupiable = true;
    }

    /// <summary>
    /// A side shows toward any cell that lets light through and holds no fluid.
    /// </summary>
    public override void Build(Vector3i pos, Vector3 centre, MeshBuilder solid, MeshBuilder other) {
        foreach (CubeFace face in MeshBuilder.faces) {
            if (FaceShows(pos, face) && !Map.Instance.GetBlock(pos + MeshBuilder.GetNormal(face)).IsFluid()) {
                other.AddFace(centre, face, 0.5f, pos);
            }
        }
    }
}
