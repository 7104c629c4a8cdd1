/*
 * Holds one map cell's block and facing, plus a scene object for prefab blocks. Building with a
 * PrefabBlock instantiates the named prefab on the main thread under Map's item parent. The object
 * starts inactive, and its Prefab component gets the block, facing, size and newBlock flag.
 * DestroyBlock hands off to the complement cell when asked, clears prefab cells and reports the
 * chunk to ChunkSaver.
 */
using ThreadUnity;
using UnityEngine;

public struct BlockData {
    public Block block;
    private BlockDirection direction;
    public GameObject associatedObject;

    /// <summary>
    /// This constructor never creates a scene object, even for a PrefabBlock, and leaves the facing
    /// at Z_PLUS.
    /// </summary>
    public BlockData(Block block) {
        this.block = block;
        direction = BlockDirection.Z_PLUS;
        associatedObject = null; 
    }

    public BlockData(Block block, Vector3i worldPos) : this (block, worldPos, BlockDirection.Z_PLUS) { }

    public BlockData(Block block, Vector3i worldPos, BlockDirection direction) : this(block, worldPos, direction, true) { }

    /// <summary>
    /// The shorter overloads default to facing Z_PLUS and newBlock true; newBlock is only passed on
    /// to Prefab.OnStart.
    /// </summary>
    public BlockData(Block block, Vector3i worldPos, BlockDirection direction, bool newBlock) {
        this.block = block;
        this.direction = direction;
        associatedObject = null;
        if (block is PrefabBlock) {
            PrefabBlock prefab = (PrefabBlock) block;
            Vector3i dim = new Vector3i (prefab.GetSizeX (), prefab.GetSizeY (), prefab.GetSizeZ ());
            string name = prefab.GetPrefabName();
            // A Lamp facing Y_PLUS or Y_MINUS loads the prefab named "LampCeiling" instead of
            // "Lamp".
            if (name == "Lamp") {
                if (direction == BlockDirection.Y_PLUS || direction == BlockDirection.Y_MINUS) {
                    name = "LampCeiling";
                }
            }

            // Unity objects must be created on the main thread, so creation runs through
            // ThreadsManager; the result is cast with "as" and would be null if it is not a
            // GameObject.
            associatedObject = ThreadsManager.ExecInMainThreadReturn (delegate() {
                GameObject obj = Object.Instantiate (PrefabList.Load (name), worldPos, Quaternion.identity);
                obj.transform.parent = Map.Instance.ParentItems.transform;
                obj.SetActive (false);
                obj.GetComponent<Prefab> ().OnStart (prefab, direction, dim, newBlock);
                return obj;
            }, false) as GameObject;
        }
    }

    /// <summary>
    /// When this prefab is a complement and destroyComplement is true, the call is forwarded to the
    /// block at complementPos and this cell is not cleared here.
    /// </summary>
    public void DestroyBlock(bool save, Vector3i pos, bool destroyComplement = true) {
        if (block is PrefabBlock && associatedObject.GetComponent<Prefab>().isComplement && destroyComplement) {
            Map.Instance.GetBlock (associatedObject.GetComponent<Prefab>().complementPos).DestroyBlock (save, associatedObject.GetComponent<Prefab>().complementPos, true);
        } else {
            if (block is PrefabBlock) {
                associatedObject.GetComponent<Prefab> ().OnPrefabDestroy (save);
                // A default BlockData has a null block, so the cell then reads as empty.
                Map.Instance.SetBlock (new BlockData (), pos);
            }

            // For a non-prefab block this branch only does the save check; the cell itself is left
            // unchanged.
            if (save) {
                ChunkSaver.CheckForSave (Map.Instance.GetBlockInMap (pos).chunkPosition);
            }
        }
    }

    public void SetDirection(BlockDirection direction) {
        this.direction = direction;
    }

    public BlockDirection GetDirection() {
        return direction;
    }

    /// <summary>
    /// Empty cells give light 0.
    /// </summary>
    public byte GetLight() {
        if (block == null) {
            return 0;
        } else {
            return block.GetLight();
        }
    }
    
    public bool IsEmpty() {
        return block == null;
    }
    
    /// <summary>
    /// Empty cells count as transparent here, while IsAlphaOnlyExist returns false for them.
    /// </summary>
    public bool IsAlpha() {
        return IsEmpty() || block.IsAlpha ();
    }

    public bool IsAlphaOnlyExist () {
        return IsEmpty () ? false : block.IsAlpha ();
    }

    public bool IsSolid() {
        return block != null && block.IsSolid ();
    }
    
    public bool IsFluid() {
        return block is FluidBlock;
    }
}
