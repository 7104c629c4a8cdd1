/// <summary>
/// The second cell of a Door or a Bed. Removing it or touching it goes to the prefab at
/// complementPos, which the owner sets.
/// </summary>
public class PrefabExtension : Prefab
{
    public override void OnStart(PrefabBlock prefabBlock, BlockDirection direction, Vector3i dimensions, bool newBlock)
    {
        base.OnStart(prefabBlock, direction, dimensions, newBlock);
        isComplement = true;
    }

    public override bool hasActionOnTouch()
    {
        return GetOwner().hasActionOnTouch();
    }

    public override void OnTouch()
    {
        GetOwner().OnTouch();
    }

    Prefab GetOwner()
    {
        return Map.Instance.GetBlock(complementPos).associatedObject.GetComponent<Prefab>();
    }
}
