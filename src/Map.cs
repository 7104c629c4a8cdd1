using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The world: its chunks, block light and sunlight, and the lamp waiting for its switch. Lives
/// on the Game scene's "Map" object; its chunk GameObjects are made under it.
/// </summary>
public class Map : MonoBehaviour {
    public const int SizeY = 32;

    /// <summary>
    /// How far light reaches: a change can alter light up to this many cells away.
    /// </summary>
    const int LIGHT_REACH = 15;

    public static Map Instance;

    public GameObject ParentItems;

    public static int highestBlockY;
    /// <summary>
    /// The world's extent: x = min x, width = max x, height = min z, y = max z.
    /// </summary>
    public static Rect limites;
    public static Queue<Vector3i> chunksToSaveQueue = new Queue<Vector3i>();
    public static bool lampWithoutSwitch;
    public static Vector3i lampPosition;

    private BlockSet blockSet;
    private Chunk[,,] chunks;
    private int sizeX;
    private int sizeZ;
    private Lightmap lightmap;
    private SunLightmap sunLightmap;

    void Awake() {
        Instance = this;
        blockSet = new BlockSet();
        chunksToSaveQueue.Clear();
        lampWithoutSwitch = false;
        highestBlockY = 0;
        GrowingTrees.trees.Clear();
    }

    void Start() {
        WorldGenerator.StartLoading();
    }

    void Update() {
        if (GameStateManager.manager != null && GameStateManager.manager.IsPlaying) {
            GrowingTrees.Tick(Time.deltaTime);
        }
    }

    /// <summary>
    /// Makes every chunk of a WorldGenerator.SizeX x SizeY x WorldGenerator.SizeZ world, all
    /// empty, with dark light maps. Any thread.
    /// </summary>
    public void CreateChunks() {
        sizeX = WorldGenerator.SizeX;
        sizeZ = WorldGenerator.SizeZ;
        chunks = new Chunk[(sizeX + Chunk.SIZE - 1) / Chunk.SIZE, SizeY / Chunk.SIZE, (sizeZ + Chunk.SIZE - 1) / Chunk.SIZE];
        for (int x = 0; x < chunks.GetLength(0); x++) {
            for (int y = 0; y < chunks.GetLength(1); y++) {
                for (int z = 0; z < chunks.GetLength(2); z++) {
                    chunks[x, y, z] = new Chunk(new Vector3i(x, y, z));
                }
            }
        }
        lightmap = new Lightmap(sizeX, SizeY, sizeZ);
        sunLightmap = new SunLightmap(sizeX, SizeY, sizeZ);
        limites = new Rect(0, sizeZ - 1, sizeX - 1, 0);
        highestBlockY = 0;
    }

    public IEnumerable<Chunk> GetChunks() {
        foreach (Chunk chunk in chunks) {
            yield return chunk;
        }
    }

    public BlockSet GetBlockSet() {
        return blockSet;
    }

    public Lightmap GetLightmap() {
        return lightmap;
    }

    public SunLightmap GetSunLightmap() {
        return sunLightmap;
    }

    bool IsInside(int x, int y, int z) {
        return x >= 0 && y >= 0 && z >= 0 && x < sizeX && y < SizeY && z < sizeZ;
    }

    /// <summary>
    /// Outside the world, an empty BlockData.
    /// </summary>
    public BlockData GetBlock(int x, int y, int z) {
        if (!IsInside(x, y, z)) {
            return new BlockData();
        }
        return chunks[x >> 4, y >> 4, z >> 4].blocks[z & (Chunk.SIZE - 1), y & (Chunk.SIZE - 1), x & (Chunk.SIZE - 1)];
    }

    public BlockData GetBlock(Vector3i worldPos) {
        return GetBlock(worldPos.x, worldPos.y, worldPos.z);
    }

    public BlockData GetNextBlock(Vector3i worldPos, Vector3i offset) {
        return GetBlock(worldPos + offset);
    }

    public BlockData GetNextBlock(BlockInMap blockInMap, Vector3i offset) {
        return GetBlock(GetWorldPosition(blockInMap) + offset);
    }

    public BlockInMap GetBlockInMap(Vector3i worldPos) {
        return new BlockInMap(Chunk.ToChunkPosition(worldPos), Chunk.ToLocalPosition(worldPos));
    }

    public Vector3i GetWorldPosition(BlockInMap blockInMap) {
        Vector3i c = blockInMap.chunkPosition;
        return new Vector3i(c.x * Chunk.SIZE, c.y * Chunk.SIZE, c.z * Chunk.SIZE) + blockInMap.localPosition;
    }

    public Vector3i GetChunkPosition(Vector3i worldPos) {
        return Chunk.ToChunkPosition(worldPos);
    }

    /// <summary>
    /// Null outside the world.
    /// </summary>
    public Chunk GetChunkInstance(Vector3i chunkPos) {
        if (chunks == null || chunkPos.x < 0 || chunkPos.y < 0 || chunkPos.z < 0 ||
            chunkPos.x >= chunks.GetLength(0) || chunkPos.y >= chunks.GetLength(1) || chunkPos.z >= chunks.GetLength(2)) {
            return null;
        }
        return chunks[chunkPos.x, chunkPos.y, chunkPos.z];
    }

    public Chunk GetChunk(Vector3i chunkPos) {
        return GetChunkInstance(chunkPos);
    }

    /// <summary>
    /// Puts the block in its cell and nothing else: no light, no mesh. Ignored outside the
    /// world. Any thread.
    /// </summary>
    public void SetBlock(BlockData block, Vector3i worldPos) {
        if (!IsInside(worldPos.x, worldPos.y, worldPos.z)) {
            return;
        }
        BlockInMap place = GetBlockInMap(worldPos);
        GetChunkInstance(place.chunkPosition).blocks[place.localPosition.z, place.localPosition.y, place.localPosition.x] = block;
        if (!block.IsEmpty() && worldPos.y > highestBlockY) {
            highestBlockY = worldPos.y;
        }
    }

    /// <summary>
    /// Puts the block, then recomputes the light around it and rebuilds the meshes that change.
    /// </summary>
    public void SetBlockAndRecompute(BlockData block, Vector3i worldPos) {
        SetBlock(block, worldPos);
        RecomputeArea(worldPos, worldPos);
    }

    /// <summary>
    /// After the cells min..max changed: recomputes light as far as it reaches from them, then
    /// rebuilds every chunk holding or touching a changed cell, and every chunk whose light
    /// changed.
    /// </summary>
    public void RecomputeArea(Vector3i min, Vector3i max) {
        HashSet<Vector3i> dirtyChunks = new HashSet<Vector3i>();
        AddChunksAround(dirtyChunks, min, max);
        lightmap.Compute(this, min.x - LIGHT_REACH, min.z - LIGHT_REACH, max.x + LIGHT_REACH, max.z + LIGHT_REACH, dirtyChunks);
        sunLightmap.Compute(this, min.x - LIGHT_REACH, min.z - LIGHT_REACH, max.x + LIGHT_REACH, max.z + LIGHT_REACH, dirtyChunks);
        foreach (Vector3i chunkPos in dirtyChunks) {
            Chunk chunk = GetChunkInstance(chunkPos);
            if (chunk != null) {
                chunk.Build();
            }
        }
    }

    /// <summary>
    /// Adds the chunks holding any cell from min - 1 to max + 1 on every axis.
    /// </summary>
    public static void AddChunksAround(HashSet<Vector3i> chunkSet, Vector3i min, Vector3i max) {
        Vector3i from = Chunk.ToChunkPosition(min - new Vector3i(1, 1, 1));
        Vector3i to = Chunk.ToChunkPosition(max + new Vector3i(1, 1, 1));
        for (int x = from.x; x <= to.x; x++) {
            for (int y = from.y; y <= to.y; y++) {
                for (int z = from.z; z <= to.z; z++) {
                    chunkSet.Add(new Vector3i(x, y, z));
                }
            }
        }
    }

    /// <summary>
    /// Light and sunlight of the whole world. Any thread.
    /// </summary>
    public void ComputeAllLight() {
        lightmap.Compute(this, 0, 0, sizeX - 1, sizeZ - 1, null);
        sunLightmap.Compute(this, 0, 0, sizeX - 1, sizeZ - 1, null);
    }

    /// <summary>
    /// Coroutine: one queued chunk a frame, whose blocks were written straight into it, gets its
    /// light and meshes recomputed and is saved, until the queue is empty.
    /// </summary>
    public IEnumerator saveChunksInQueue() {
        while (chunksToSaveQueue.Count > 0) {
            Chunk chunk = GetChunkInstance(chunksToSaveQueue.Dequeue());
            if (chunk != null) {
                Vector3i min = new Vector3i(chunk.position.x * Chunk.SIZE, chunk.position.y * Chunk.SIZE, chunk.position.z * Chunk.SIZE);
                RecomputeArea(min, min + new Vector3i(Chunk.SIZE - 1, Chunk.SIZE - 1, Chunk.SIZE - 1));
                chunk.Save();
            }
            yield return null;
        }
    }
}
