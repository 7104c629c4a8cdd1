/*
 * Places a lamp on a block face, orients it, and toggles its light on touch. Building a new lamp
 * records it in Map as waiting for a switch and changes the builder's selected block to Switch.
 * Destroying that waiting lamp restores the Lamp selection. Destroying any other lamp also removes
 * the block at its complementPos. TurnLight keeps the light intensity and the body shader in step
 * with the on flag.
 */
using UnityEngine;

public class Lamp : Prefab
{
    public bool on;
	public bool hasSwitch;

    private Builder builder;

    /// <summary>
    /// Shared by every lamp and looked up once, when the first lamp starts.
    /// </summary>
    private static Shader LuzEncendida;
    private static Shader LuzApagada;
    
    public override void OnStart(PrefabBlock prefabBlock, BlockDirection direction, Vector3i dimensions, bool newBlock)
	{                
		base.OnStart(prefabBlock, direction, dimensions, newBlock);
		
		if (LuzApagada == null) {
			LuzEncendida = Shader.Find("Unlit/Texture");
			LuzApagada = Shader.Find("VoxelEngine/Diffuse");
		}
		
		SetDirection(direction);

		// Cached for OnPrefabDestroy, which may change the builder's selection.
		builder = (Builder)FindObjectOfType(typeof(Builder));

		if (newBlock)
        {
            // Only one lamp is tracked at a time: each new lamp overwrites the waiting position.
            Map.lampWithoutSwitch = true;
            Map.lampPosition = GetTransformPosition();
            on =true;
            TurnLight();
            builder.SetSelectedBlock(EnumBlocks.Switch);
        }
	}

	public override void OnPrefabDestroy(bool save)
	{
        Vector3i myPos = GetTransformPosition();
        // The waiting lamp is recognised by its rounded cell matching Map.lampPosition. The
        // selection is put back to Lamp only if Switch is still selected.
        if (Map.lampWithoutSwitch &&  myPos == Map.lampPosition)
        {
            Map.lampWithoutSwitch = false;
            Block selectedBlock = builder.GetSelectedBlock();
            if (selectedBlock.GetBlockType() == EnumBlocks.Switch)
            {
                builder.SetSelectedBlock(EnumBlocks.Lamp);
            }
        }
        else
        {
            //destroy attached switch if it has one
            BlockData toDestroy = Map.Instance.GetBlock(complementPos);
            // An empty cell at complementPos means no switch is attached, so nothing more is
            // removed.
            if (!toDestroy.IsEmpty())
            {
                toDestroy.DestroyBlock(save, complementPos, false);
                Map.Instance.SetBlock(new BlockData(), complementPos);
            }
        }

		base.OnPrefabDestroy(save);
	}

	public void SetDirection(BlockDirection direction)
	{
		Transform transL = this.transform.GetChild (0);
		Transform transB = this.transform.GetChild (1);

		// The defaults serve Z_MINUS and any direction not listed. Each branch sets the body's
		// world rotation and local offset and the light's local offset. For example, Y_MINUS tilts
		// the body to 90 on x and lifts the light 0.15.
		Vector3 rotAngle = new Vector3(270f,0,0);
		Vector3 lampMovement = new Vector3 (0, -0.3f, -0.05f);
		Vector3 lightMovement = new Vector3 (0, -0.15f, 0.1f);

		if (direction == BlockDirection.X_MINUS) {
			rotAngle = new Vector3(270f,90,0);
			lampMovement = new Vector3 (-0.05f, -0.3f, 0f);
			lightMovement = new Vector3 (0.1f, -0.15f, 0);
		} else if (direction == BlockDirection.Z_PLUS) {
			rotAngle = new Vector3(270f,180,0);
			lampMovement = new Vector3 (0f, -0.3f, 0.05f);
			lightMovement = new Vector3 (0f, -0.15f, -0.1f);
		} else if (direction == BlockDirection.X_PLUS) {
			rotAngle = new Vector3(270f,270,0);
			lampMovement = new Vector3 (0.05f, -0.3f, 0);
			lightMovement = new Vector3 (-0.1f, -0.15f, 0);
		} else if (direction == BlockDirection.Y_MINUS) {
			rotAngle = new Vector3(90f,0,0);
			lampMovement = new Vector3 (0, -0.1f, 0);
			lightMovement = new Vector3 (0, 0.15f, 0);
		} else if (direction == BlockDirection.Y_PLUS) {
			rotAngle = new Vector3(270f,0,0);
			lampMovement = new Vector3 (0, 0.1f, 0);
			lightMovement = new Vector3 (0, -0.15f, 0);
		}
		
		transL.eulerAngles = rotAngle;
		transL.localPosition = lampMovement;
		transB.localPosition = lightMovement;
	}
	
    public override void OnTouch()
    {
        Vector3i myPos = GetTransformPosition();

        // Flips the state, refreshes the light, and checks the lamp's chunk for saving.
        on =!on;
        TurnLight();

        Vector3i chunk = Map.Instance.GetChunkPosition(myPos);

        ChunkSaver.CheckForSave (chunk);
	}
	
	/// <summary>
	/// Public entry that reapplies the current on state to the light and body.
	/// </summary>
	public void FixLight()
    {
		TurnLight ();
	}

    private void TurnLight()
    {
        if (on)
        {
            // On gives intensity 4 and the LuzEncendida shader; off gives intensity 0 and
            // LuzApagada.
            this.transform.GetChild(1).GetComponent<Light>().intensity = 4.0f;
            this.transform.GetChild(0).GetComponent<Renderer>().material.shader = LuzEncendida;
        }else
        {
            this.transform.GetChild(1).GetComponent<Light>().intensity = 0.0f;
            this.transform.GetChild(0).GetComponent<Renderer>().material.shader = LuzApagada;
        }
    }
}
