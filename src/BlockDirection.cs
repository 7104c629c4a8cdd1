/// <summary>
/// The six axis directions. Stored as a byte in saved and exported files.
/// </summary>
public enum BlockDirection : byte {
    X_PLUS,
    X_MINUS,
    Y_PLUS,
    Y_MINUS,
    Z_PLUS,
    Z_MINUS
}
