using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Collects quads for a mesh. Plain data, so it may be filled on any thread; only ToMesh needs the
/// main thread. Each quad is wound clockwise seen from its front, as Unity draws it.
/// </summary>
public class MeshBuilder {
    List<Vector3> vertices = new List<Vector3>();
    List<int> triangles = new List<int>();
    List<Color> colors = new List<Color>();
    List<Vector2> uv = new List<Vector2>();

    public static readonly CubeFace[] faces = { CubeFace.Left, CubeFace.Right, CubeFace.Bottom, CubeFace.Top, CubeFace.Back, CubeFace.Front };

    static readonly Vector2[] quadUv = { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };

    public static Vector3i GetNormal(CubeFace face) {
        switch (face) {
            case CubeFace.Left: return Vector3i.left;
            case CubeFace.Right: return Vector3i.right;
            case CubeFace.Bottom: return Vector3i.down;
            case CubeFace.Top: return Vector3i.up;
            case CubeFace.Back: return Vector3i.back;
            default: return Vector3i.forward;
        }
    }

    /// <summary>
    /// Corners of one side of the box from (-0.5, -0.5, -0.5) to (0.5, top, 0.5): top is 0.5 for a
    /// cube and 0 for a half block.
    /// </summary>
    static Vector3[] GetCorners(CubeFace face, float top) {
        float h = -0.5f;
        switch (face) {
            case CubeFace.Left:
                return new Vector3[] { new Vector3(h, h, 0.5f), new Vector3(h, top, 0.5f), new Vector3(h, top, h), new Vector3(h, h, h) };
            case CubeFace.Right:
                return new Vector3[] { new Vector3(0.5f, h, h), new Vector3(0.5f, top, h), new Vector3(0.5f, top, 0.5f), new Vector3(0.5f, h, 0.5f) };
            case CubeFace.Bottom:
                return new Vector3[] { new Vector3(h, h, h), new Vector3(0.5f, h, h), new Vector3(0.5f, h, 0.5f), new Vector3(h, h, 0.5f) };
            case CubeFace.Top:
                return new Vector3[] { new Vector3(h, top, h), new Vector3(h, top, 0.5f), new Vector3(0.5f, top, 0.5f), new Vector3(0.5f, top, h) };
            case CubeFace.Back:
                return new Vector3[] { new Vector3(h, h, h), new Vector3(h, top, h), new Vector3(0.5f, top, h), new Vector3(0.5f, h, h) };
            default:
                return new Vector3[] { new Vector3(0.5f, h, 0.5f), new Vector3(0.5f, top, 0.5f), new Vector3(h, top, 0.5f), new Vector3(h, h, 0.5f) };
        }
    }

    /// <summary>
    /// Adds one side of the block centred at centre. With a world position each corner takes the
    /// smooth light around it; without one (the hand) the face is white.
    /// </summary>
    public void AddFace(Vector3 centre, CubeFace face, float top, Vector3i? lightPos) {
        Vector3[] corners = GetCorners(face, top);
        Color[] quadColors = new Color[4];
        for (int i = 0; i < 4; i++) {
            quadColors[i] = lightPos.HasValue ? BuildUtils.GetSmoothVertexLight(lightPos.Value, corners[i], face) : Color.white;
        }
        AddQuad(centre + corners[0], centre + corners[1], centre + corners[2], centre + corners[3], quadColors);
    }

    /// <summary>
    /// Two crossed diagonal planes, each seen from both sides.
    /// </summary>
    public void AddCross(Vector3 centre, Color color) {
        Color[] quadColors = { color, color, color, color };
        Vector3 a = centre + new Vector3(-0.5f, -0.5f, -0.5f);
        Vector3 b = centre + new Vector3(-0.5f, 0.5f, -0.5f);
        Vector3 c = centre + new Vector3(0.5f, 0.5f, 0.5f);
        Vector3 d = centre + new Vector3(0.5f, -0.5f, 0.5f);
        AddQuad(a, b, c, d, quadColors);
        AddQuad(d, c, b, a, quadColors);
        a = centre + new Vector3(-0.5f, -0.5f, 0.5f);
        b = centre + new Vector3(-0.5f, 0.5f, 0.5f);
        c = centre + new Vector3(0.5f, 0.5f, -0.5f);
        d = centre + new Vector3(0.5f, -0.5f, -0.5f);
        AddQuad(a, b, c, d, quadColors);
        AddQuad(d, c, b, a, quadColors);
    }

    void AddQuad(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Color[] quadColors) {
        int first = vertices.Count;
        vertices.Add(a);
        vertices.Add(b);
        vertices.Add(c);
        vertices.Add(d);
        colors.AddRange(quadColors);
        uv.AddRange(quadUv);
        triangles.Add(first);
        triangles.Add(first + 1);
        triangles.Add(first + 2);
        triangles.Add(first);
        triangles.Add(first + 2);
        triangles.Add(first + 3);
    }

    public bool IsEmpty() {
        return vertices.Count == 0;
    }

    /// <summary>
    /// Appends every quad of other.
    /// </summary>
    public void Add(MeshBuilder other) {
        int first = vertices.Count;
        vertices.AddRange(other.vertices);
        colors.AddRange(other.colors);
        uv.AddRange(other.uv);
        foreach (int index in other.triangles) {
            triangles.Add(first + index);
        }
    }

    /// <summary>
    /// Fills mesh (a new one when null) with the quads. Main thread only.
    /// </summary>
    public Mesh ToMesh(Mesh mesh) {
        if (mesh == null) {
            mesh = new Mesh();
        }
        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.colors = colors.ToArray();
        mesh.uv = uv.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }
}
