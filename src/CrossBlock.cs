using UnityEngine;

/// <summary>
/// A plant drawn as two crossed planes. It stands on top of a block and falls with it; the player
/// walks through it and a block may be put into its cell. Rays pass through it.
/// </summary>
public class CrossBlock : Block {

    public CrossBlock(EnumBlocks type, BlockPestania pestania) : base(type, pestania) {
        alpha = true;
        occupiable = true;
        anchored = true;
    }

    public override MeshBuilder Build() {
        MeshBuilder mesh = new MeshBuilder();
        mesh.AddCross(Vector3.zero, Color.white);
        return mesh;
    }

    public override void Build(Vector3i pos, Vector3 centre, MeshBuilder solid, MeshBuilder other) {
        other.AddCross(centre, BuildUtils.GetBlockLight(pos));
    }
}
