/*
 * Defers chunk saves by tracking one last-modified chunk. That chunk is saved only when an edit
 * lands in another chunk or SaveLast/SaveAll runs.
 */
using UnityEngine;

public class ChunkSaver : MonoBehaviour {
    public static Vector3i lastModifiedChunkPos;
    
    public static bool modifications;
    public static float messageTime = 1f;
    
    public static Vector3[] savedChunks;
    public static string savePath;
    public static int indexCounter;

    void Awake() {
        savePath = MainMenu.savePath; 
        modifications = false;
    }

    /// <summary>
    /// Example: edits in chunk A, A, then B save A once, at B's edit, and B stays pending.
    /// </summary>
    public static void CheckForSave (Vector3i chunkPos) {
        if (modifications && chunkPos != lastModifiedChunkPos) {
            SaveLast ();
            indexCounter++;
        }
        modifications = true;
        lastModifiedChunkPos = chunkPos;
    }

    public static void SaveLast() {
        if (modifications) {
            Map.Instance.GetChunk (lastModifiedChunkPos).Save ();
            modifications = false;
        }    
    }

    public static void SaveAll() {
        SaveLast ();
    }
}
