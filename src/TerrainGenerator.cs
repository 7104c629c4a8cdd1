/*
 * Builds or restores the block map for WorldGenerator's loading thread, which calls Generate when
 * newMap is set and Load otherwise. Generate turns Perlin noise with a random offset into one
 * height per column, fills each column with layers and sea water, and plants trees. It then saves
 * every chunk and a start position found by GetGroundPosition. Load only reads every chunk back
 * through the same saver. Both end by raising noiseSaved and finishSaveLoadWorld, which
 * WorldGenerator.StartLoading clears before each load.
 */
using UnityEngine;

/// <summary>
/// Fills the map on the loading thread: a new world from noise, saved at once, or an existing
/// world read back from its files.
/// </summary>
public static class TerrainGenerator {
    public static bool newMap;
    public static bool noiseSaved;
    public static bool finishSaveLoadWorld;
    /// <summary>
    /// Chunks built so far, out of worldCompleteTotal; WorldGenerator writes both, and this class
    /// never does.
    /// </summary>
    public static int worldCompletePerc;
    public static int worldCompleteTotal;

    /// <summary>
    /// Highest y that sea water fills: a column lower than this is topped up with water to this
    /// level.
    /// </summary>
    const int NIVEL_MAR = 8;
    const float ESCALA_RUIDO = 0.04f;

    public static void Generate() {
        BlockSet blockSet = Map.Instance.GetBlockSet();
        Block notpass = blockSet.GetBlock(EnumBlocks.Notpass);
        Block stone = blockSet.GetBlock(EnumBlocks.Stone);
        Block dirt = blockSet.GetBlock(EnumBlocks.Dirt);
        Block grass = blockSet.GetBlock(EnumBlocks.Grass);
        Block sand = blockSet.GetBlock(EnumBlocks.Sand);
        Block water = blockSet.GetBlock(EnumBlocks.Water);

        System.Random random = new System.Random();
        // The generator is unseeded, so every new world differs. The offsets are whole numbers
        // from 0 to 999 that move where the noise is sampled.
        float offsetX = random.Next(0, 1000);
        float offsetZ = random.Next(0, 1000);

        int[,] heights = new int[WorldGenerator.SizeX, WorldGenerator.SizeZ];
        for (int x = 0; x < WorldGenerator.SizeX; x++) {
            for (int z = 0; z < WorldGenerator.SizeZ; z++) {
                // Neighbouring columns step 0.04 through the noise, so 25 columns span one unit of
                // it and the hills change gently.
                float noise = Mathf.PerlinNoise(offsetX + x * ESCALA_RUIDO, offsetZ + z * ESCALA_RUIDO);
                // Noise of about 0 to 1 gives heights of about 3 to 19; for example, 0.5 gives 3 +
                // 8 = 11.
                int height = 3 + (int)(noise * 16);
                heights[x, z] = height;
                // Columns at or just above the sea are beaches: sand in place of dirt and grass.
                bool beach = height <= NIVEL_MAR + 1;

                for (int y = 0; y <= height; y++) {
                    Block block = stone;
                    // The bottom layer is always Notpass, even under a beach.
                    if (y == 0) {
                        block = notpass;
                    } else if (y >= height - 3) {
                        if (beach) {
                            block = sand;
                        } else if (y < height) {
                            block = dirt;
                        } else {
                            block = grass;
                        }
                    }
                    Put(block, x, y, z);
                }
                // This loop adds nothing for height 8 or more; a column of height 5 gets water at
                // 6, 7 and 8.
                for (int y = height + 1; y <= NIVEL_MAR; y++) {
                    Put(water, x, y, z);
                }
            }
        }

        // Trees go in after the terrain because they read each column's top block back from the
        // map.
        PlantTrees(blockSet, heights, random);

        MapSaver saver = MapSaverFactory.GetMapSaver();
        // Every chunk is written at once, so a new world exists in its files before it is built or
        // played.
        foreach (Chunk chunk in Map.Instance.GetChunks()) {
            saver.SaveChunk(chunk);
        }
        TOD.HacerDeDia();
        GrowingTrees.counter = 0;
        saver.SavePosition(GetGroundPosition(), Quaternion.identity);

        // These flags are raised last, after all the chunks and the position are saved.
        noiseSaved = true;
        finishSaveLoadWorld = true;
    }

    public static void Load() {
        MapSaver saver = MapSaverFactory.GetMapSaver();
        // Each chunk made by Map.CreateChunks is filled from its saved file; nothing is generated
        // or saved here.
        foreach (Chunk chunk in Map.Instance.GetChunks()) {
            saver.LoadChunk(chunk);
        }

        noiseSaved = true;
        finishSaveLoadWorld = true;
    }

    /// <summary>
    /// About one tree for every 400 columns, on grass away from the edges: a trunk of four Wood with
    /// Leaves around its top.
    /// </summary>
    static void PlantTrees(BlockSet blockSet, int[,] heights, System.Random random) {
        Block wood = blockSet.GetBlock(EnumBlocks.Wood);
        Block leaves = blockSet.GetBlock(EnumBlocks.Leaves);
        Block grass = blockSet.GetBlock(EnumBlocks.Grass);

        // This is integer division: 64 by 64 gives 4096 / 400 = 10 tries, 32 by 32 gives 2 and 128
        // by 128 gives 40. A try that fails is not repeated.
        int trees = WorldGenerator.SizeX * WorldGenerator.SizeZ / 400;
        for (int i = 0; i < trees; i++) {
            // Next excludes its upper bound, so x runs from 2 to SizeX - 3 and the 5 by 5 crown
            // stays inside the map.
            int x = random.Next(2, WorldGenerator.SizeX - 2);
            int z = random.Next(2, WorldGenerator.SizeZ - 2);
            int ground = heights[x, z];
            // Only grass tops qualify, so beach columns get no tree, and the crown's top layer,
            // ground + 5, must be at most Map.SizeY - 2. A column picked twice passes again, since
            // its grass stays in place.
            if (Map.Instance.GetBlock(x, ground, z).block != grass || ground + 6 >= Map.SizeY) {
                continue;
            }

            // The crown is placed first: 5 by 5 at ground + 3 and ground + 4, then 3 by 3 at
            // ground + 5. Leaves go only into empty cells, so earlier trees' trunks and leaves are
            // kept.
            for (int y = ground + 3; y <= ground + 5; y++) {
                int radius = y == ground + 5 ? 1 : 2;
                for (int lx = x - radius; lx <= x + radius; lx++) {
                    for (int lz = z - radius; lz <= z + radius; lz++) {
                        if (Map.Instance.GetBlock(lx, y, lz).IsEmpty()) {
                            Put(leaves, lx, y, lz);
                        }
                    }
                }
            }
            // The trunk goes in after the crown and replaces its leaves at ground + 3 and ground +
            // 4, while the leaf at ground + 5 caps it.
            for (int y = ground + 1; y <= ground + 4; y++) {
                Put(wood, x, y, z);
            }
        }
    }

    static void Put(Block block, int x, int y, int z) {
        Vector3i pos = new Vector3i(x, y, z);
        // Every generated block faces Z_PLUS.
        Map.Instance.SetBlock(new BlockData(block, pos, BlockDirection.Z_PLUS, true), pos);
    }

    /// <summary>
    /// Where a new world's player starts: on top of the first column of grass or sand found going out from the
    /// middle of the world, or on the middle column when there is none.
    /// </summary>
    public static Vector3 GetGroundPosition() {
        Block grass = Map.Instance.GetBlockSet().GetBlock(EnumBlocks.Grass);
        Block sand = Map.Instance.GetBlockSet().GetBlock(EnumBlocks.Sand);
        int middleX = WorldGenerator.SizeX / 2;
        int middleZ = WorldGenerator.SizeZ / 2;
        int[] stepsX = { 1, -1, 0, 0 };
        int[] stepsZ = { 0, 0, 1, -1 };
        // Only the four axis lines out from the middle are searched, not every column. With SizeX
        // 64 it tries x = 32 ± d and z = 32 ± d for d from 0 to 31, and d = 0 checks the middle
        // four times. SizeX / 2 bounds the z lines too.
        for (int d = 0; d < WorldGenerator.SizeX / 2; d++) {
            for (int i = 0; i < 4; i++) {
                int x = middleX + stepsX[i] * d;
                int z = middleZ + stepsZ[i] * d;
                int top = GetTopY(x, z);
                BlockData ground = Map.Instance.GetBlock(x, top, z);
                // Columns topped by water, leaves or wood fail this test and are passed over.
                if (ground.block == grass || ground.block == sand) {
                    // The start is two above the top block, so the player begins in the air over
                    // the ground.
                    return new Vector3(x, top + 2f, z);
                }
            }
        }
        return new Vector3(middleX, GetTopY(middleX, middleZ) + 2f, middleZ);
    }

    static int GetTopY(int x, int z) {
        // The scan goes down from the top and never tests y = 0, so a column that is empty above 0
        // gives 0.
        for (int y = Map.SizeY - 1; y > 0; y--) {
            if (!Map.Instance.GetBlock(x, y, z).IsEmpty()) {
                return y;
            }
        }
        return 0;
    }
}
