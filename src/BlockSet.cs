using System.Collections.Generic;

/// <summary>
/// The catalogue: one shared Block for each EnumBlocks value, except Air, whose cells hold no
/// block.
/// </summary>
public class BlockSet {
    private Block[] blocks = new Block[(int)EnumBlocks.Air + 1];
    private List<Block> inventory = new List<Block>();

    public BlockSet() {
        Add(new CubeBlock(EnumBlocks.Dirt, BlockPestania.Blocks, false));
        Add(new CubeBlock(EnumBlocks.Grass, BlockPestania.Blocks, false));
        Add(new CubeBlock(EnumBlocks.Stone, BlockPestania.Blocks, false));
        Add(new CubeBlock(EnumBlocks.Sand, BlockPestania.Blocks, false));
        Add(new CubeBlock(EnumBlocks.Wood, BlockPestania.Blocks, false));
        Add(new CubeBlock(EnumBlocks.Leaves, BlockPestania.Plants, true));
        Add(new FluidBlock(EnumBlocks.Water, BlockPestania.Blocks));
        Add(new CubeBlock(EnumBlocks.Notpass, BlockPestania.Blocks, false));
        Add(new CubeBlock(EnumBlocks.TNT, BlockPestania.Object, false));
        // The fuse only lights TNT and is never placed by the player.
        Add(new CrossBlock(EnumBlocks.Fuse, BlockPestania.Object));
        Add(new PrefabBlock(EnumBlocks.Ladder, BlockPestania.Object, 1, 1, 1, 2, true, true, 0));
        Add(new PrefabBlock(EnumBlocks.Light, BlockPestania.Object, 1, 1, 1, 2, true, true, 15));
        Add(new PrefabBlock(EnumBlocks.Lamp, BlockPestania.Furniture, 1, 1, 1, 2, true, true, 15));
        Add(new PrefabBlock(EnumBlocks.Switch, BlockPestania.Object, 1, 1, 1, 2, true, true, 0));
        Add(new PrefabBlock(EnumBlocks.Door, BlockPestania.Furniture, 1, 2, 1, 0, false, false, 0));
        Add(new PrefabBlock(EnumBlocks.FenceDoor, BlockPestania.Furniture, 1, 1, 1, 0, false, false, 0));
        Add(new PrefabBlock(EnumBlocks.Fence, BlockPestania.Furniture, 1, 1, 1, 0, false, false, 0));
        Add(new PrefabBlock(EnumBlocks.Bed, BlockPestania.Furniture, 1, 1, 2, 0, false, false, 0));
        Add(new PrefabBlock(EnumBlocks.GrowingTree, BlockPestania.Plants, 1, 1, 1, 0, true, false, 0));
        Add(new PrismBlock(EnumBlocks.StoneSlab, BlockPestania.Blocks, EnumBlocks.Stone));
        Add(new CrossBlock(EnumBlocks.Flower, BlockPestania.Plants));
        // The second cell of a door or a bed; made by them, not in the inventory.
        blocks[(int)EnumBlocks.PrefabExtension] = new PrefabBlock(EnumBlocks.PrefabExtension, BlockPestania.Furniture, 1, 1, 1, 0, false, false, 0);
    }

    void Add(Block block) {
        blocks[(int)block.GetBlockType()] = block;
        inventory.Add(block);
    }

    /// <summary>
    /// Null for Air.
    /// </summary>
    public Block GetBlock(EnumBlocks type) {
        return blocks[(int)type];
    }

    /// <summary>
    /// The inventory, in display order: every block but Air and PrefabExtension.
    /// </summary>
    public IEnumerable<Block> GetBlocks() {
        return inventory;
    }

    public int GetBlockPestaniaCount(BlockPestania pestania) {
        int count = 0;
        foreach (Block block in inventory) {
            if (block.GetBlockPestania() == pestania) {
                count++;
            }
        }
        return count;
    }
}
