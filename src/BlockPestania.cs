/// <summary>
/// Inventory tab of a block. The values are the tab indices, Blocks first.
/// </summary>
public enum BlockPestania {
    Blocks = 0,
    Object,
    Furniture,
    Plants
}
