/*
 * Base for objects attached to map blocks. OnStart resets the complement link, stores the facing,
 * and for new blocks calls OnBuild, which tints every child mesh with the block light at its cell.
 * Subclasses override OnStart, OnTouch and OnPrefabDestroy, call the base versions, and use
 * GetTransformPosition to find their cell.
 */
using UnityEngine;

public abstract class Prefab : MonoBehaviour
{
    protected BlockDirection direction;
    
    /// <summary>
    /// Cleared by OnStart. complementPos links an object to a companion cell elsewhere in the map.
    /// </summary>
    public bool isComplement;
    public Vector3i complementPos;
    
    public virtual void OnStart(PrefabBlock prefabBlock, BlockDirection direction, Vector3i dimensions, bool newBlock)
    {
        isComplement = false;
        complementPos = Vector3i.zero;
        this.direction = direction;
        // Cell lighting is applied only to newly built blocks.
        if(newBlock)
            OnBuild(GetTransformPosition(), direction);
    }
    
    public virtual void OnPrefabDestroy(bool save)
    {
        Destroy(this.gameObject);
    }

    public virtual void OnTouch(){}

    public virtual bool hasActionOnTouch()
    {
        return false;
    }

    public virtual void OnBuild(Vector3i worldPos, BlockDirection direction)
    {
        foreach(MeshFilter mesh in this.GetComponentsInChildren<MeshFilter>())
        {
            Color[] colors = mesh.mesh.colors;
            Color lightColor = BuildUtils.GetBlockLight(worldPos);
            
            // A mesh with no vertex colours gets a new array sized to its vertex count, so every
            // vertex receives the light colour.
            if(colors.Length == 0)
                colors = new Color[mesh.mesh.vertexCount];
            
            for(int i = 0; i < colors.Length; i++)
            {
                 colors[i] = lightColor;
            }
            
            mesh.mesh.colors = colors;
        }
    }
    
    protected Vector3i GetTransformPosition()
    {
        // Rounds the world position to the nearest cell, e.g. (3.4, 7.6, -0.2) gives (3, 8, 0).
        int posX = Mathf.RoundToInt(transform.position.x);
        int posY = Mathf.RoundToInt(transform.position.y);
        int posZ = Mathf.RoundToInt(transform.position.z);
        
        return new Vector3i(posX,posY,posZ);
    }
}
