/*
 * A two-leaf gate that turns its two child leaves in opposite directions on each touch. It rotates
 * to its facing when started and flags its chunk for saving after each switch.
 */
using UnityEngine;

public class FenceDoor : Prefab
{
    public bool open;
    
    public AudioClip doorOpen;
    public AudioClip doorClose;

    /// <summary>
    /// The horizontal facings in rotation order, which GetCurrentDirection steps through.
    /// </summary>
    private BlockDirection[] directions = { BlockDirection.Z_MINUS, BlockDirection.X_MINUS, BlockDirection.Z_PLUS, BlockDirection.X_PLUS };

    public bool itemInitialized = false;

	public override void OnStart(PrefabBlock prefabBlock, BlockDirection direction, Vector3i dimensions, bool newBlock)
	{        
		base.OnStart(prefabBlock, direction, dimensions, newBlock);
		// Must follow base.OnStart, which stores the direction field that SetDirection reads.
		SetDirection();
	}

	public override bool hasActionOnTouch()
	{
		return true;
	}

	public override void OnPrefabDestroy(bool save)
	{
		Vector3i myPos = GetTransformPosition() + Vector3i.up;
		// Calls DestroyBlock on the cell one above before the base call destroys this object.
		Map.Instance.GetBlock(myPos).DestroyBlock(save, myPos, false);
		base.OnPrefabDestroy(save);
	}

	public void SetDirection()
	{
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
		// Switches the FenceDoor component that the map holds for this cell, then checks this
		// chunk for saving.
		Map.Instance.GetBlock(myPos).associatedObject.GetComponent<FenceDoor>().Switch();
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
		if (WorldGenerator.worldComplete)
		{
			SfxPlayer.Instance.PlaySfx(doorOpen);
		}
		
		// Child 0 turns +90 and child 1 turns -90 degrees; Close applies the reverse, so the
		// leaves return to their start only when Open and Close alternate.
		this.transform.GetChild (0).Rotate (new Vector3(0, 90, 0));
		this.transform.GetChild (1).Rotate (new Vector3(0, -90, 0));

		open = true;
	}

	public void Close()
	{
		if (WorldGenerator.worldComplete)
		{
			SfxPlayer.Instance.PlaySfx(doorClose);
		}

		this.transform.GetChild (0).Rotate (new Vector3(0, -90, 0));
		this.transform.GetChild (1).Rotate (new Vector3(0, 90, 0));

		open = false;    
	}


	private BlockDirection GetCurrentDirection()
	{
		BlockDirection direction = Map.Instance.GetBlock(GetTransformPosition()).GetDirection();

		// Looks up the cell's facing in directions (unlisted facings give index 0) and always
		// steps one place forward, wrapping 3 back to 0.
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
	
		position++;
		if(position>3)
			position =0;

		return directions[position];
	}
}
