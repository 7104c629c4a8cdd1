using UnityEngine;

/// <summary>
/// A sapling. It grows into a tree of Wood and Leaves once GrowingTrees.counter reaches time;
/// posInArray is its index in GrowingTrees.trees.
/// </summary>
public class GrowingTree : Prefab
{
    /// <summary>
    /// Seconds of play from planting to tree.
    /// </summary>
    public const int GROWING_TIME = 60;

    public int time;
    public int posInArray;

    private Vector3i position;

    public override void OnStart(PrefabBlock prefabBlock, BlockDirection direction, Vector3i dimensions, bool newBlock)
    {
        base.OnStart(prefabBlock, direction, dimensions, newBlock);
        position = GetTransformPosition();
        time = (int)GrowingTrees.counter + GROWING_TIME;
        GrowingTrees.Add(this);
    }

    /// <summary>
    /// For a loaded or copied sapling: the counter value at which it grows, and its cell.
    /// </summary>
    public void setTime(int time, Vector3i pos)
    {
        this.time = time;
        position = pos;
    }

    public override void OnPrefabDestroy(bool save)
    {
        GrowingTrees.Remove(this);
        base.OnPrefabDestroy(save);
    }

    /// <summary>
    /// Replaces the sapling with a trunk of four Wood and Leaves around its top, as the world's
    /// own trees, in the cells that are empty. The chunks are then rebuilt and saved.
    /// </summary>
    public void Grow()
    {
        Map map = Map.Instance;
        BlockSet blockSet = map.GetBlockSet();
        Vector3i pos = position;

        // Removes the sapling's object and its place in GrowingTrees, as digging it does.
        OnPrefabDestroy(false);
        map.SetBlock(new BlockData(), pos);

        for (int y = pos.y + 2; y <= pos.y + 4; y++)
        {
            int radius = y == pos.y + 4 ? 1 : 2;
            for (int x = pos.x - radius; x <= pos.x + radius; x++)
            {
                for (int z = pos.z - radius; z <= pos.z + radius; z++)
                {
                    Put(blockSet.GetBlock(EnumBlocks.Leaves), new Vector3i(x, y, z));
                }
            }
        }
        for (int y = pos.y; y <= pos.y + 3; y++)
        {
            Put(blockSet.GetBlock(EnumBlocks.Wood), new Vector3i(pos.x, y, pos.z));
        }

        Vector3i from = Chunk.ToChunkPosition(pos + new Vector3i(-2, 0, -2));
        Vector3i to = Chunk.ToChunkPosition(pos + new Vector3i(2, 4, 2));
        for (int x = from.x; x <= to.x; x++)
        {
            for (int y = from.y; y <= to.y; y++)
            {
                for (int z = from.z; z <= to.z; z++)
                {
                    Vector3i chunkPos = new Vector3i(x, y, z);
                    if (map.GetChunkInstance(chunkPos) != null && !Map.chunksToSaveQueue.Contains(chunkPos))
                    {
                        Map.chunksToSaveQueue.Enqueue(chunkPos);
                    }
                }
            }
        }
        map.StartCoroutine(map.saveChunksInQueue());
    }

    /// <summary>
    /// Wood goes over leaves; nothing goes over anything else.
    /// </summary>
    static void Put(Block block, Vector3i pos)
    {
        BlockData data = Map.Instance.GetBlock(pos);
        if (data.IsEmpty() || data.block.GetBlockType() == EnumBlocks.Leaves)
        {
            Map.Instance.SetBlock(new BlockData(block), pos);
        }
    }
}
