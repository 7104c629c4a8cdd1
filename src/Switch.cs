using UnityEngine;

/// <summary>
/// The switch of a lamp. Put right after a lamp (while Map.lampWithoutSwitch), it pairs with the
/// lamp at Map.lampPosition: complementPos points at the lamp and the lamp's complementPos back
/// here. A touch turns the lamp on or off.
/// </summary>
public class Switch : Prefab
{
    public bool hasLamp;

    public override void OnStart(PrefabBlock prefabBlock, BlockDirection direction, Vector3i dimensions, bool newBlock)
    {
        base.OnStart(prefabBlock, direction, dimensions, newBlock);
        SetDirection(direction);

        if (newBlock && Map.lampWithoutSwitch)
        {
            Lamp lamp = Map.Instance.GetBlock(Map.lampPosition).associatedObject.GetComponent<Lamp>();
            complementPos = Map.lampPosition;
            hasLamp = true;
            lamp.complementPos = GetTransformPosition();
            lamp.hasSwitch = true;
            Map.lampWithoutSwitch = false;
            // The next thing put is a lamp again.
            Builder.Instance.SetSelectedBlock(EnumBlocks.Lamp);
        }
    }

    /// <summary>
    /// Quarter-turns about Y toward the wall it hangs on, as a ladder.
    /// </summary>
    public void SetDirection(BlockDirection direction)
    {
        if (direction == BlockDirection.X_MINUS) {
            this.transform.Rotate(new Vector3(0, 90, 0));
        } else if (direction == BlockDirection.Z_PLUS) {
            this.transform.Rotate(new Vector3(0, 180, 0));
        } else if (direction == BlockDirection.X_PLUS) {
            this.transform.Rotate(new Vector3(0, 270, 0));
        }
    }

    public override bool hasActionOnTouch()
    {
        return true;
    }

    public override void OnTouch()
    {
        Lamp lamp = GetLamp();
        if (lamp != null)
        {
            lamp.OnTouch();
        }
    }

    /// <summary>
    /// The lamp stays, without a switch.
    /// </summary>
    public override void OnPrefabDestroy(bool save)
    {
        Lamp lamp = GetLamp();
        if (lamp != null)
        {
            lamp.hasSwitch = false;
        }
        base.OnPrefabDestroy(save);
    }

    /// <summary>
    /// The paired lamp, or null when there is none (any more) at complementPos.
    /// </summary>
    Lamp GetLamp()
    {
        if (!hasLamp)
        {
            return null;
        }
        GameObject lampObject = Map.Instance.GetBlock(complementPos).associatedObject;
        return lampObject == null ? null : lampObject.GetComponent<Lamp>();
    }
}
