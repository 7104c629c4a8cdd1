/*
 * Computes per-vertex light colours from the block lightmap and the sun lightmap. GetBlockLight
 * packs block light into RGB and sunlight into alpha, each divided by 15. GetSmoothVertexLight
 * uses the vertex's sign on each axis to pick up to four cells on the face's outer side. It then
 * averages their colours, and ComputeSmoothLight applies the same average to four given positions.
 */
using UnityEngine;

class BuildUtils {

    /// <summary>
    /// Averages all four when b or c is transparent; otherwise d is left out and a, b, c are
    /// averaged.
    /// </summary>
    static Color ComputeSmoothLight (Vector3i a, Vector3i b, Vector3i c, Vector3i d) {
        if (Map.Instance.GetBlock (b).IsAlpha () || Map.Instance.GetBlock (c).IsAlpha ()) { 
            Color e = GetBlockLight (a);
            Color e1 = GetBlockLight (b);
            Color e2 = GetBlockLight (c);
            Color e3 = GetBlockLight (d);
            return (e + e1 + e2 + e3) / 4f;
        } else {
            Color e = GetBlockLight (a);
            Color e1 = GetBlockLight (b);
            Color e3 = GetBlockLight (c);
            return (e + e1 + e3) / 3f;
        }
    }

    /// <summary>
    /// Mathf.Sign returns 1 for zero, so a zero coordinate counts as positive. Example: Top face,
    /// vertex (0.5, 0.5, -0.5) gives signs (1, 1, -1), so corner pos+(0,1,0), sides pos+(1,1,0) and
    /// pos+(0,1,-1), and the diagonal pos+(1,1,-1).
    /// </summary>
    public static Color GetSmoothVertexLight(Vector3i pos, Vector3 vertex, CubeFace face) {
        int xSign = (int) Mathf.Sign (vertex.x);
        int ySign = (int) Mathf.Sign (vertex.y);
        int zSign = (int) Mathf.Sign (vertex.z);
        Vector3i cornerPos, sidePos1, sidePos2, oppositePos;
        // Left/Right faces step along x, Bottom/Top along y, and any other face along z.
        if (face == CubeFace.Left || face == CubeFace.Right) {
            cornerPos = pos + new Vector3i (xSign, 0, 0);
            sidePos1 = pos + new Vector3i (xSign, ySign, 0);
            sidePos2 = pos + new Vector3i (xSign, 0, zSign);
            oppositePos = pos + new Vector3i (xSign, ySign, zSign);
        } else if (face == CubeFace.Bottom || face == CubeFace.Top) {
            cornerPos = pos + new Vector3i (0, ySign, 0);
            sidePos1 = pos + new Vector3i (xSign, ySign, 0);
            sidePos2 = pos + new Vector3i (0, ySign, zSign);
            oppositePos = pos + new Vector3i (xSign, ySign, zSign);
        } else {
            cornerPos = pos + new Vector3i (0, 0, zSign);
            sidePos1 = pos + new Vector3i (xSign, 0, zSign);
            sidePos2 = pos + new Vector3i (0, ySign, zSign);
            oppositePos = pos + new Vector3i (xSign, ySign, zSign);
        }

        // If both side cells are opaque, the diagonal is dropped. Example: light levels 15, 15, 0
        // give (1 + 1 + 0) / 3 ≈ 0.67.
        if (Map.Instance.GetBlock (sidePos1).IsAlpha () || Map.Instance.GetBlock (sidePos2).IsAlpha ()) {    
            Color e = GetBlockLight (cornerPos);
            Color e1 = GetBlockLight (sidePos1);
            Color e2 = GetBlockLight (sidePos2);
            Color e3 = GetBlockLight (oppositePos);
            return (e + e1 + e2 + e3) / 4f;
        } else {
            Color e = GetBlockLight (cornerPos);
            Color e1 = GetBlockLight (sidePos1);
            Color e3 = GetBlockLight (sidePos2);
            return (e + e1 + e3) / 3f;
        }
    }  
          
    public static Color GetBlockLight(Vector3i pos) {
        Vector3i chunkPos = Chunk.ToChunkPosition (pos);
        Vector3i localPos = Chunk.ToLocalPosition (pos);
        // Dividing by 15f maps level 15 to 1.0 and level 6 to 0.4; the sun lookup also receives
        // the world y.
        float light = Map.Instance.GetLightmap ().GetLight (chunkPos, localPos) / 15f;
        float sunlight = Map.Instance.GetSunLightmap ().GetLight (chunkPos, localPos, pos.y) / 15f;
        return new Color (light, light, light, sunlight);
    }
}
