/*
 * Integer grid positions with axis constants and component-wise addition and subtraction.
 * Equality, hashing and the text form all use the three components. A Vector3 becomes one only
 * through the rounding constructor, while the conversion back to Vector3 is implicit.
 */
using UnityEngine;

/// <summary>
/// Integer cell position. A block at cell p fills the cube from p - 0.5 to p + 0.5.
/// </summary>
public struct Vector3i {
    public int x;
    public int y;
    public int z;

    /// <summary>
    /// These fields are static readonly, so Vector3i.up.y = 2 does not compile, but copies taken
    /// from them can be changed.
    /// </summary>
    public static readonly Vector3i zero = new Vector3i(0, 0, 0);
    public static readonly Vector3i up = new Vector3i(0, 1, 0);
    public static readonly Vector3i down = new Vector3i(0, -1, 0);
    public static readonly Vector3i left = new Vector3i(-1, 0, 0);
    public static readonly Vector3i right = new Vector3i(1, 0, 0);
    public static readonly Vector3i forward = new Vector3i(0, 0, 1);
    public static readonly Vector3i back = new Vector3i(0, 0, -1);

    public Vector3i(int x, int y, int z) {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    /// <summary>
    /// Rounds each component, e.g. a hit normal (0, 1, 0) gives up.
    /// </summary>
    public Vector3i(Vector3 v) {
        // Halves round to the even integer: 2.5 gives 2 and 3.5 gives 4.
        x = Mathf.RoundToInt(v.x);
        y = Mathf.RoundToInt(v.y);
        z = Mathf.RoundToInt(v.z);
    }

    public static Vector3i operator +(Vector3i a, Vector3i b) {
        return new Vector3i(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Vector3i operator -(Vector3i a, Vector3i b) {
        return new Vector3i(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static bool operator ==(Vector3i a, Vector3i b) {
        return a.x == b.x && a.y == b.y && a.z == b.z;
    }

    public static bool operator !=(Vector3i a, Vector3i b) {
        return !(a == b);
    }

    public static implicit operator Vector3(Vector3i v) {
        return new Vector3(v.x, v.y, v.z);
    }

    public override bool Equals(object obj) {
        // Boxed values compare as they do with ==, so dictionaries and sets treat equal cells as
        // one key.
        return obj is Vector3i && this == (Vector3i)obj;
    }

    /// <summary>
    /// Equal cells give equal hashes. The products wrap on overflow in the default unchecked
    /// context.
    /// </summary>
    public override int GetHashCode() {
        return (x * 73856093) ^ (y * 19349663) ^ (z * 83492791);
    }

    public override string ToString() {
        return "(" + x + ", " + y + ", " + z + ")";
    }
}
