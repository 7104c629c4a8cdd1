/*
 * Tints the character's right arm by the light level of the block it stands in. Each mesh under
 * RightArm gets every vertex color set to that one value; it runs once per running frame from
 * Update.
 */
using System;
using UnityEngine;

public partial class CharacterInputController : MonoBehaviour
{

    void CalculoLuzPersonaje()
    {
        var rightArmMeshes = RightArm.GetComponentsInChildren<MeshFilter>();
        for (int k = 0; k < rightArmMeshes.Length; k++)
        {
            var rightArm = rightArmMeshes[k];
            var originalColors = rightArm.mesh.colors;

            // Convert.ToInt32 rounds halves to even, so x 2.5 gives 2 and 3.5 gives 4. The +1 on y
            // samples the block one above the rounded position.
            var x = Convert.ToInt32(transform.position.x);
            var y = Convert.ToInt32(transform.position.y) + 1;
            var z = Convert.ToInt32(transform.position.z);

            var lightLevel = BuildUtils.GetBlockLight(new Vector3i(x, y, z));

            // A mesh with no color array gets one sized to its vertex count, so the loop still
            // tints every vertex.
            if (originalColors.Length == 0)
            {
                originalColors = new Color[rightArm.mesh.vertexCount];
            }

            for (int i = 0; i < originalColors.Length; i ++)
            {
                originalColors[i] = lightLevel;
            }

            rightArm.mesh.colors = originalColors;
            
        }
    }
}
