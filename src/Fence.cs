/*
 * Shows one side piece toward each solid horizontal neighbour, then lets the base class tint the
 * meshes with the block light.
 */
using UnityEngine;

public class Fence : Prefab
{
	public GameObject front;
	public GameObject back;
	public GameObject left;
	public GameObject right;

	public override void OnBuild (Vector3i worldPos, BlockDirection direction)
	{
		// Each piece is on only while its neighbour is solid; front follows the neighbour at back,
		// and back follows forward.
		this.front.SetActive (Map.Instance.GetBlock (worldPos + Vector3i.back).IsSolid ());
		this.back.SetActive (Map.Instance.GetBlock (worldPos + Vector3i.forward).IsSolid ());
		this.left.SetActive (Map.Instance.GetBlock (worldPos + Vector3i.left).IsSolid ());
		this.right.SetActive (Map.Instance.GetBlock (worldPos + Vector3i.right).IsSolid ());

		base.OnBuild (worldPos, direction);
	}
}
