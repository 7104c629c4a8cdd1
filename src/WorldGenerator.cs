using System.Collections.Generic;
using System.Threading;
using ThreadUnity;
using UnityEngine;

/// <summary>
/// Loads the world on its own thread: chunks, terrain or saved blocks, light, meshes, and then the
/// player. The Game scene waits on the flags of this class, TerrainGenerator and MapVersionTransform.
/// </summary>
public static class WorldGenerator {
    // Small, medium and large, in blocks (x by y, the world's x and z); the menu indexes them with 0, 1 and 2.
    public static Vector3i[] worldSizes = { new Vector3i(32, 32, 0), new Vector3i(64, 64, 0), new Vector3i(128, 128, 0) };

    public static int SizeX = 64;
    public static int SizeZ = 64;

    public static bool worldComplete;
    public static bool ExecuteBuildingThread;

    /// <summary>
    /// Called by Map.Start on the main thread.
    /// </summary>
    public static void StartLoading() {
        worldComplete = false;
        ExecuteBuildingThread = true;
        TerrainGenerator.noiseSaved = false;
        TerrainGenerator.finishSaveLoadWorld = false;
        TerrainGenerator.worldCompletePerc = 0;
        TerrainGenerator.worldCompleteTotal = 0;
        MapVersionTransform.Complete = false;
        MapVersionTransform.filesPercent = 0;

        Thread thread = ThreadsManager.StartThread(LoadWorld, ThreadPriority.Normal, true);
        // A thread left waiting on the main thread must not keep the process alive.
        thread.IsBackground = true;
    }

    static void LoadWorld() {
        Map.Instance.CreateChunks();
        // The total is known first, so every stage of the loading screen has its label.
        List<Chunk> chunks = new List<Chunk>(Map.Instance.GetChunks());
        TerrainGenerator.worldCompleteTotal = chunks.Count;

        if (TerrainGenerator.newMap) {
            TerrainGenerator.Generate();
        } else {
            TerrainGenerator.Load();
        }

        MapVersionTransform.Check();

        Map.Instance.ComputeAllLight();

        foreach (Chunk chunk in chunks) {
            if (!ExecuteBuildingThread) {
                return;
            }
            chunk.Build();
            TerrainGenerator.worldCompletePerc++;
        }

        // The player is placed before worldComplete is set, so play never starts at the old place.
        if (TerrainGenerator.newMap) {
            Vector3 position = TerrainGenerator.GetGroundPosition();
            ThreadsManager.ExecInMainThread(delegate() {
                CharacterInputController.charTransform.position = position;
                CharacterInputController.charTransform.rotation = Quaternion.identity;
            });
        } else {
            ThreadsManager.ExecInMainThread(delegate() {
                CharacterInputController.Instance.ReadPosition();
            });
        }

        worldComplete = true;
    }
}
