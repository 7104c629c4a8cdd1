using UnityEngine;

/// <summary>
/// A half block filling the lower half of its cell. A second one of the same kind put on it
/// turns the cell into the associated full block.
/// </summary>
public class PrismBlock : Block {
    private EnumBlocks associatedBlock;

    public PrismBlock(EnumBlocks type, BlockPestania pestania, EnumBlocks associatedBlock) : base(type, pestania) {
        this.associatedBlock = associatedBlock;
        alpha = true;
        solid = true;
    }

    public EnumBlocks GetAssociatedBlock() {
        return associatedBlock;
    }

    public override MeshBuilder Build() {
        MeshBuilder mesh = new MeshBuilder();
        foreach (CubeFace face in MeshBuilder.faces) {
            mesh.AddFace(Vector3.zero, face, 0f, null);
        }
        return mesh;
    }

    /// <summary>
    /// The top, in the middle of the cell, always shows.
    /// </summary>
    public override void Build(Vector3i pos, Vector3 centre, MeshBuilder solid, MeshBuilder other) {
        foreach (CubeFace face in MeshBuilder.faces) {
            if (face == CubeFace.Top || FaceShows(pos, face)) {
                solid.AddFace(centre, face, 0f, pos);
            }
        }
    }
}
