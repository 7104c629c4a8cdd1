using UnityEngine;

/// <summary>
/// One kind of block. Each is a single shared instance held by the BlockSet, so blocks are
/// compared by reference. The kinds (cube, half block, fluid, cross, prefab) build their own
/// faces.
/// </summary>
public abstract class Block {
    protected EnumBlocks type;
    protected BlockPestania pestania;
    protected bool alpha;
    protected bool solid;
    protected bool occupiable;
    protected bool anchored;
    protected byte light;

    private Texture preview;

    protected Block(EnumBlocks type, BlockPestania pestania) {
        this.type = type;
        this.pestania = pestania;
    }

    public EnumBlocks GetBlockType() {
        return type;
    }

    public string GetName() {
        return type.ToString();
    }

    public BlockPestania GetBlockPestania() {
        return pestania;
    }

    /// <summary>
    /// Light passes through it and the faces of the blocks next to it show.
    /// </summary>
    public bool IsAlpha() {
        return alpha;
    }

    /// <summary>
    /// A support: prefabs stand on it and anchored items hang on it.
    /// </summary>
    public bool IsSolid() {
        return solid;
    }

    /// <summary>
    /// The player may stand in it, and a block may be put into its cell.
    /// </summary>
    public bool IsOccupiable() {
        return occupiable;
    }

    /// <summary>
    /// Hangs on the face of the block it was put on, and falls when that block is removed.
    /// </summary>
    public bool IsAnchored() {
        return anchored;
    }

    /// <summary>
    /// Light level it gives off, 0..15.
    /// </summary>
    public byte GetLight() {
        return light;
    }

    /// <summary>
    /// Draws the block's icon, a placeholder texture named after the block, made on first use.
    /// </summary>
    public void DrawPreview(Rect rect) {
        if (preview == null) {
            preview = new Texture(GetName(), 64, 64);
        }
        GUI.DrawTexture(rect, preview);
    }

    /// <summary>
    /// The block's own mesh, centred on the origin and unlit, as held in the hand: a cube unless
    /// the kind has its own shape.
    /// </summary>
    public virtual MeshBuilder Build() {
        MeshBuilder mesh = new MeshBuilder();
        foreach (CubeFace face in MeshBuilder.faces) {
            mesh.AddFace(Vector3.zero, face, 0.5f, null);
        }
        return mesh;
    }

    /// <summary>
    /// Adds the block at world cell pos, whose centre is at centre in its chunk, to the chunk's
    /// meshes: faces that can be hit go to solid (rendered and collider), the others to other
    /// (rendered only).
    /// </summary>
    public abstract void Build(Vector3i pos, Vector3 centre, MeshBuilder solid, MeshBuilder other);

    /// <summary>
    /// A side shows when the cell beyond it lets light through. Nothing shows below the world.
    /// </summary>
    protected static bool FaceShows(Vector3i pos, CubeFace face) {
        Vector3i next = pos + MeshBuilder.GetNormal(face);
        return next.y >= 0 && Map.Instance.GetBlock(next).IsAlpha();
    }
}
