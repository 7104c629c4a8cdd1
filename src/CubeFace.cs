/// <summary>
/// The sides of a block: Left/Right on X, Bottom/Top on Y, Back/Front on Z.
/// </summary>
public enum CubeFace {
    Left,
    Right,
    Bottom,
    Top,
    Back,
    Front
}
