/*
 * Places a bed as two map cells: the prefab's own cell and an extension cell next to it, whose
 * offset comes from GetNextBlockDifference. OnStart rotates the model and writes the extension.
 * OnPrefabDestroy removes the extension again using the same offset. OnTouch, at night, passes the
 * bed position to the character controller.
 */
using UnityEngine;

public class Bed : Prefab
{
    public override void OnStart(PrefabBlock prefabBlock, BlockDirection direction, Vector3i dimensions, bool newBlock)
    {
        base.OnStart(prefabBlock, direction, dimensions, newBlock);

        // Must run after base.OnStart, because it reads the direction field that the base call
        // stores.
        SetDirection();

        Vector3i myPos = GetTransformPosition();

        BlockSet blockSet = Map.Instance.GetBlockSet();
        Vector3i difference = GetNextBlockDifference(this.direction);
        Vector3i complementPos = myPos + difference;
        Block complement = blockSet.GetBlock(EnumBlocks.PrefabExtension);        

        BlockData complementData = new BlockData(complement, complementPos);
        // The extension records the bed's cell as its complementPos; the bed finds the extension
        // by recomputing the offset from direction.
        complementData.associatedObject.GetComponent<PrefabExtension>().complementPos = myPos;
        
        //set the second block, no need to save the first as bed will be built only from inventories
        if (newBlock)
        {
            // A newly built bed writes the extension with SetBlockAndRecompute. A bed restored
            // from a save only writes the cell with SetBlock.
            Map.Instance.SetBlockAndRecompute(complementData, myPos + difference);
            if (Map.Instance.GetChunkPosition(myPos) != Map.Instance.GetChunkPosition(myPos + difference))
            {//complement block in another chunk. Save this chunk cause no movement has been registered in new chunk.
                ChunkSaver.CheckForSave(Map.Instance.GetChunkPosition(myPos + difference));
            }
        }
        else
            Map.Instance.SetBlock(complementData, myPos + difference);
    }

    public override void OnPrefabDestroy(bool save)
    {
		Vector3i myPos = GetTransformPosition() + GetNextBlockDifference(direction);
		// Destroys the extension found at the recomputed offset and empties that cell before the
		// base call removes the bed object.
		Map.Instance.GetBlock(myPos).DestroyBlock(save, myPos, false);
		Map.Instance.SetBlock(new BlockData(), myPos);
        base.OnPrefabDestroy(save);
    }

    public void SetDirection()
    {
        // Rotations are relative and applied once per OnStart. Z_PLUS and every direction not
        // listed leave the model unrotated.
        if (direction == BlockDirection.X_PLUS) {
            this.transform.Rotate (new Vector3(0, 90, 0));
        }else if (direction == BlockDirection.Z_MINUS) {
            this.transform.Rotate (new Vector3(0, 180, 0));
        }else if (direction == BlockDirection.X_MINUS) {
            this.transform.Rotate (new Vector3(0, 270, 0));
        }
    }

    public override bool hasActionOnTouch()
    {
        return true;
    }
		
    public override void OnTouch()
    {
        // Acts only when TOD.EsDeDia() is false; it sets the bed position, the action flag and a
        // fading time of 1.0 on CharacterInputController's static fields.
        if (!TOD.EsDeDia ()) {
            CharacterInputController.bedWorldPos = this.GetTransformPosition();
            CharacterInputController.bedAction = true;
            CharacterInputController.fadingTime = 1.0F;
        }
    }
    
    public static Vector3i GetNextBlockDifference(BlockDirection direction)
    {
        // Maps the facing to the extension offset, e.g. X_MINUS gives Vector3i.right and Z_MINUS
        // gives Vector3i.forward. Directions not listed keep Vector3i.zero.
        Vector3i difference = Vector3i.zero;
        
        if (direction == BlockDirection.X_MINUS)
            difference = Vector3i.right;
        
        if (direction == BlockDirection.Z_PLUS)
            difference = Vector3i.back;
        
        if (direction == BlockDirection.X_PLUS)
            difference = Vector3i.left;
        
        if (direction == BlockDirection.Z_MINUS)
            difference = Vector3i.forward;
		
		return difference;
    }
}
