using System.Collections.Generic;

/// <summary>
/// Block light, a level 0..15 per world cell: a cell whose block gives off light holds that
/// level, and light spreads one level less a step into neighbouring cells that let light
/// through. Outside the world it is 0.
/// </summary>
public class Lightmap {
    protected int sizeX;
    protected int sizeY;
    protected int sizeZ;
    protected byte[] levels;
    protected byte outside = 0;

    public Lightmap(int sizeX, int sizeY, int sizeZ) {
        this.sizeX = sizeX;
        this.sizeY = sizeY;
        this.sizeZ = sizeZ;
        levels = new byte[sizeX * sizeY * sizeZ];
    }

    public byte GetLight(Vector3i chunkPos, Vector3i localPos) {
        return GetLight(chunkPos.x * Chunk.SIZE + localPos.x, chunkPos.y * Chunk.SIZE + localPos.y, chunkPos.z * Chunk.SIZE + localPos.z);
    }

    protected byte GetLight(int x, int y, int z) {
        if (x < 0 || y < 0 || z < 0 || x >= sizeX || y >= sizeY || z >= sizeZ) {
            return outside;
        }
        return levels[Index(x, y, z)];
    }

    int Index(int x, int y, int z) {
        return (y * sizeZ + z) * sizeX + x;
    }

    /// <summary>
    /// Level a cell starts with before spreading. sky is true while every cell above it in its
    /// column lets light through (the column is walked from the top down).
    /// </summary>
    protected virtual byte GetSourceLevel(BlockData data, ref bool sky) {
        return data.GetLight();
    }

    /// <summary>
    /// Recomputes the columns x0..x1, z0..z1 (clipped to the world), whole height, from their
    /// blocks and the light coming in from the cells around them. Adds to dirtyChunks (when not
    /// null) every chunk with a cell within one step of a cell whose level changed.
    /// </summary>
    public void Compute(Map map, int x0, int z0, int x1, int z1, HashSet<Vector3i> dirtyChunks) {
        x0 = System.Math.Max(x0, 0);
        z0 = System.Math.Max(z0, 0);
        x1 = System.Math.Min(x1, sizeX - 1);
        z1 = System.Math.Min(z1, sizeZ - 1);
        if (x0 > x1 || z0 > z1) {
            return;
        }
        int width = x1 - x0 + 1;
        int depth = z1 - z0 + 1;
        byte[] before = new byte[width * depth * sizeY];
        Queue<int> queue = new Queue<int>();

        // Cells of the region restart from their own source level; the ring of cells around it
        // keeps its levels and only lights the region.
        for (int x = x0 - 1; x <= x1 + 1; x++) {
            for (int z = z0 - 1; z <= z1 + 1; z++) {
                if (x < 0 || z < 0 || x >= sizeX || z >= sizeZ) {
                    continue;
                }
                bool inside = x >= x0 && x <= x1 && z >= z0 && z <= z1;
                bool sky = true;
                for (int y = sizeY - 1; y >= 0; y--) {
                    int i = Index(x, y, z);
                    if (inside) {
                        before[(y * depth + z - z0) * width + x - x0] = levels[i];
                        levels[i] = GetSourceLevel(map.GetBlock(x, y, z), ref sky);
                    }
                    if (levels[i] > 1) {
                        queue.Enqueue(i);
                    }
                }
            }
        }

        while (queue.Count > 0) {
            int i = queue.Dequeue();
            int x = i % sizeX;
            int z = (i / sizeX) % sizeZ;
            int y = i / (sizeX * sizeZ);
            byte next = (byte)(levels[i] - 1);
            Spread(map, x - 1, y, z, next, x0, z0, x1, z1, queue);
            Spread(map, x + 1, y, z, next, x0, z0, x1, z1, queue);
            Spread(map, x, y - 1, z, next, x0, z0, x1, z1, queue);
            Spread(map, x, y + 1, z, next, x0, z0, x1, z1, queue);
            Spread(map, x, y, z - 1, next, x0, z0, x1, z1, queue);
            Spread(map, x, y, z + 1, next, x0, z0, x1, z1, queue);
        }

        if (dirtyChunks != null) {
            for (int y = 0; y < sizeY; y++) {
                for (int z = z0; z <= z1; z++) {
                    for (int x = x0; x <= x1; x++) {
                        if (before[(y * depth + z - z0) * width + x - x0] != levels[Index(x, y, z)]) {
                            Map.AddChunksAround(dirtyChunks, new Vector3i(x, y, z), new Vector3i(x, y, z));
                        }
                    }
                }
            }
        }
    }

    void Spread(Map map, int x, int y, int z, byte level, int x0, int z0, int x1, int z1, Queue<int> queue) {
        if (x < x0 || x > x1 || z < z0 || z > z1 || y < 0 || y >= sizeY) {
            return;
        }
        int i = Index(x, y, z);
        if (levels[i] < level && map.GetBlock(x, y, z).IsAlpha()) {
            levels[i] = level;
            if (level > 1) {
                queue.Enqueue(i);
            }
        }
    }
}
