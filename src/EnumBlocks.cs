/// <summary>
/// Every block of the catalogue. The values are written to saved and exported files, and 0 is
/// Dirt. Only Door starts with "Door", since such names are handled as doors.
/// </summary>
public enum EnumBlocks {
    Dirt = 0,
    Grass,
    Stone,
    Sand,
    Wood,
    Leaves,
    Water,
    Notpass,
    TNT,
    Fuse,
    Ladder,
    Light,
    Lamp,
    Switch,
    Door,
    FenceDoor,
    Fence,
    Bed,
    GrowingTree,
    StoneSlab,
    Flower,
    PrefabExtension,
    Air
}
