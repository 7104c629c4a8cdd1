/*
 * Places a door as two map cells, the door itself and an extension cell directly above it. It
 * swings the door leaf (child 0) a quarter turn each time it is touched. When a new door is built
 * beside a door on its left that opens the normal way, the new door is mirrored to open clockwise,
 * so the two form a pair. The open and clockwiseOpening flags decide which way Pivot turns. Both
 * OnTouch and each state change rely on the leaf's current rotation, so Open and Close must
 * alternate.
 */
using UnityEngine;

public class Door : Prefab
{
    /// <summary>
    /// True while the leaf is swung open. Switch reads it to choose between Open and Close.
    /// </summary>
    public bool open;

    public AudioClip doorOpen;
    public AudioClip doorClose;

    /// <summary>
    /// The horizontal facings in rotation order, which GetCurrentDirection steps through by index.
    /// </summary>
    private BlockDirection[] directions = { BlockDirection.Z_MINUS, BlockDirection.X_MINUS, BlockDirection.Z_PLUS, BlockDirection.X_PLUS };
    
    /// <summary>
    /// Set only by SetClockwiseOpening. When true, it reverses the sign Pivot receives in both Open
    /// and Close.
    /// </summary>
    private bool clockwiseOpening = false;
    
    public bool itemInitialized = false;
    
    public override void OnStart(PrefabBlock prefabBlock, BlockDirection direction, Vector3i dimensions, bool newBlock)
    {        
        base.OnStart(prefabBlock, direction, dimensions, newBlock);
        
        Vector3i myPos = GetTransformPosition();
        
        BlockSet blockSet = Map.Instance.GetBlockSet();

        // Must follow base.OnStart, which stores the direction field that SetDirection reads.
        SetDirection();
        
        if (newBlock)
        {
            // The neighbour counts only if it is a prefab block whose Prefab component is a Door
            // that does not already open clockwise. A mirrored door therefore never causes a third
            // door beside it to mirror as well.
            BlockData toTheLeftBlock = Map.Instance.GetBlock(myPos + getLeftBlockDif(direction));
            if (!toTheLeftBlock.IsEmpty() && toTheLeftBlock.block is PrefabBlock &&
                toTheLeftBlock.associatedObject.GetComponent<Prefab> () as Door != null &&
                !toTheLeftBlock.associatedObject.GetComponent<Door> ().IsClockwiseOpening())
            {
                SetClockwiseOpening(direction);
            }
            // Writes this door's position and facing into debug slots 0 and 1, replacing whatever
            // those slots held before.
            InventoryGUI.debugArray[0] = "Door position: " + myPos.x + "|" + myPos.y + "|" + myPos.z;
            InventoryGUI.debugArray[1] = "Door direction: " + direction;
        }
        
        
        Block complement = blockSet.GetBlock(EnumBlocks.PrefabExtension);

        //set up for second block
        Vector3i secondBlockPos = myPos + Vector3i.up;
        
        BlockData complementData = new BlockData(complement, secondBlockPos);
        // The upper cell stores the door's cell as its complementPos. The door finds that cell
        // again as myPos + up.
        complementData.associatedObject.GetComponent<PrefabExtension>().complementPos = myPos;
        
        //set the second block, no need to save it as it will be built oly from inventories. 
        if(newBlock)
        {
            // A newly built door writes the upper cell with SetBlockAndRecompute. A door restored
            // from a save only writes it with SetBlock.
            Map.Instance.SetBlockAndRecompute(complementData, myPos + Vector3i.up);
            if(Map.Instance.GetChunkPosition(myPos) != Map.Instance.GetChunkPosition(myPos +Vector3i.up))
            {//complement block in another chunk. Save this chunk cause no movement has been registered in new chunk.
                // When the upper cell falls in a different chunk, that chunk is also checked for
                // saving.
                ChunkSaver.CheckForSave(Map.Instance.GetChunkPosition(myPos +Vector3i.up));
            }
        }
        else
            Map.Instance.SetBlock(complementData, myPos + Vector3i.up);
    }
    
    public override bool hasActionOnTouch()
    {
        return true;
    }

    public override void OnPrefabDestroy(bool save)
    {
		Vector3i myPos = GetTransformPosition() + Vector3i.up;
		// Destroys the extension above and empties its cell before the base call destroys this
		// object.
		Map.Instance.GetBlock(myPos).DestroyBlock(save, myPos, false);
		Map.Instance.SetBlock(new BlockData(), myPos);
        base.OnPrefabDestroy(save);
    }
    
    public void SetDirection()
    {
        // Relative rotations applied once. Z_MINUS and directions not listed leave the model
        // unrotated.
        if (direction == BlockDirection.X_MINUS) {
            this.transform.Rotate (new Vector3(0, 90, 0));
        } else if (direction == BlockDirection.Z_PLUS) {
            this.transform.Rotate (new Vector3(0, 180, 0));
        } else if (direction == BlockDirection.X_PLUS) {
            this.transform.Rotate (new Vector3(0, 270, 0));
        }
    }

    public override void OnTouch()
    {
        Vector3i myPos = GetTransformPosition();
        
        // Switches whichever Door component the map holds for this cell, then checks this chunk
        // for saving so the new open state can be stored.
        Map.Instance.GetBlock(myPos).associatedObject.GetComponent<Door>().Switch();
    	ChunkSaver.CheckForSave(Map.Instance.GetChunkPosition(GetTransformPosition()));
    }
    
    public void Switch()
    {
        if (open)
            Close();
        else
            Open();
    }
    
    public void Open()
    {
        // Sound plays only once world generation is complete, so doors that change state while the
        // world is generated stay silent.
        if (WorldGenerator.worldComplete)
        {
            SfxPlayer.Instance.PlaySfx(doorOpen);
        }

        if (clockwiseOpening)
        {
            // A normal door opens with -90 degrees and a clockwise door with +90. Close uses the
            // opposite sign, so one Open followed by one Close returns the leaf to its start.
            Pivot(1);
        }
        else
        {
            Pivot(-1);
        }
        
        open = true;
    }
    
    public void Close()
    {
        if (WorldGenerator.worldComplete)
        {
            SfxPlayer.Instance.PlaySfx(doorClose);
        }

        if (clockwiseOpening)
        {
            Pivot(-1);
        }
        else
        {
            Pivot(1);
        }
        
        open = false;    
    }
    
    public void Pivot(int PivotDirection)
    {
        // Turns the leaf about Y by 90 times PivotDirection degrees, relative to its current
        // rotation.
        this.transform.GetChild (0).Rotate (new Vector3(0, 90 * PivotDirection, 0));
    }
    
    public void SetClockwiseOpening(BlockDirection direction)
    {
        // Flips the leaf half a turn and moves it 0.9 units along the door's width. For example,
        // Z_MINUS moves it +0.9 on x, and any direction not listed, including X_PLUS, moves it
        // +0.9 on z.
        this.transform.GetChild(0).Rotate (new Vector3(0, -180, 0));
        
        if (direction == BlockDirection.Z_MINUS) {
            this.transform.GetChild(0).position += new Vector3(0.9f, 0f, 0f);
        } else if (direction == BlockDirection.Z_PLUS) {
            this.transform.GetChild(0).position += new Vector3(-0.9f, 0f, 0f);
        } else if (direction == BlockDirection.X_MINUS) {
            this.transform.GetChild(0).position += new Vector3(0f, 0f, -0.9f);
        } else {
            this.transform.GetChild(0).position += new Vector3(0f, 0f, 0.9f);
        }
        
        clockwiseOpening = true;
    }
    
    public bool IsClockwiseOpening()
    {
        return clockwiseOpening;
    }
    
    private BlockDirection GetCurrentDirection()
    {
        BlockDirection direction = Map.Instance.GetBlock(GetTransformPosition()).GetDirection();
        
        
        // Directions not in the array fall back to index 0. The index then steps one place back if
        // the door opens clockwise, or one place forward otherwise, wrapping at both ends. For
        // example, X_PLUS (3) on a normal door becomes 4, which wraps to 0 and gives Z_MINUS.
        int position = 0;
        if (direction == BlockDirection.X_MINUS)
        {
            position = 1;
        }
        else if (direction == BlockDirection.Z_PLUS)
        {
            position = 2;
        }
        else if (direction == BlockDirection.X_PLUS)
        {
            position = 3;
        }
        
        if (clockwiseOpening)
        {
            position--;
            if(position<0)
                position= 3;
        }
        else
        {
            position++;
            if(position>3)
                position =0;
        }
        
        return directions[position];
    }
    
    private Vector3i getLeftBlockDif(BlockDirection direction)
    {
        // The offset to the cell on the door's left for each facing. Z_PLUS and every unlisted
        // direction give Vector3i.left.
        if(direction == BlockDirection.Z_MINUS)
            return Vector3i.right;
        if(direction == BlockDirection.X_PLUS)
            return Vector3i.back;
        if(direction == BlockDirection.X_MINUS)
            return Vector3i.forward;
        return Vector3i.left;
    }
    
    private Vector3i getRightBlockDif(BlockDirection direction)
    {
        // Returns the opposite offset of getLeftBlockDif for each facing.
        if(direction == BlockDirection.Z_MINUS)
            return Vector3i.left;
        if(direction == BlockDirection.X_PLUS)
            return Vector3i.forward;
        if(direction == BlockDirection.X_MINUS)
            return Vector3i.back;
        return Vector3i.right;
    }
}
