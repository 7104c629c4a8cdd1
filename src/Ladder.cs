/*
 * Rotates the ladder model to the facing given at start; Z_MINUS and any direction not listed keep
 * the unrotated model.
 */
using UnityEngine;

public class Ladder : Prefab
{
	public override void OnStart(PrefabBlock prefabBlock, BlockDirection direction, Vector3i dimensions, bool newBlock)
	{                
		base.OnStart(prefabBlock, direction, dimensions, newBlock);
		// Uses the direction parameter directly rather than the stored field.
		SetDirection(direction);
	}

	public void SetDirection(BlockDirection direction)
	{
		if (direction == BlockDirection.X_MINUS) {
			this.transform.Rotate (new Vector3(0, 90, 0));
		} else if (direction == BlockDirection.Z_PLUS) {
			this.transform.Rotate (new Vector3(0, 180, 0));
		} else if (direction == BlockDirection.X_PLUS) {
			this.transform.Rotate (new Vector3(0, 270, 0));
		}
	}
}
