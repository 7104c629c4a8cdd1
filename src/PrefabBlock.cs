using UnityEngine;

/// <summary>
/// A block shown by a GameObject made from the prefab of the same name, with a Prefab component.
/// Referencing tells what must hold it when placed: 0 stands on the floor (solid under its
/// lowest cells), 1 is set against a wall (solid behind its back cells), and 2 hangs on the face
/// it was put on (anchored items: the face under the cursor already holds it).
/// </summary>
public class PrefabBlock : Block {
    private int sizeX;
    private int sizeY;
    private int sizeZ;
    private byte referencing;

    public PrefabBlock(EnumBlocks type, BlockPestania pestania, int sizeX, int sizeY, int sizeZ, byte referencing, bool occupiable, bool anchored, byte light) : base(type, pestania) {
        this.sizeX = sizeX;
        this.sizeY = sizeY;
        this.sizeZ = sizeZ;
        this.referencing = referencing;
        this.occupiable = occupiable;
        this.anchored = anchored;
        this.light = light;
        alpha = true;
    }

    public string GetPrefabName() {
        return GetName();
    }

    public byte GetReferencing() {
        return referencing;
    }

    public int GetSizeX() {
        return sizeX;
    }

    public int GetSizeY() {
        return sizeY;
    }

    public int GetSizeZ() {
        return sizeZ;
    }

    /// <summary>
    /// Empty: the hand shows the prefab's own hand model instead.
    /// </summary>
    public override MeshBuilder Build() {
        return new MeshBuilder();
    }

    /// <summary>
    /// Adds nothing: the prefab's GameObject shows it.
    /// </summary>
    public override void Build(Vector3i pos, Vector3 centre, MeshBuilder solid, MeshBuilder other) {
    }
}
