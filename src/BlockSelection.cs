/// <summary>
/// Delegate that takes one Block and returns nothing, used for passing a block selection.
/// </summary>
public delegate void BlockSelection(Block block);
