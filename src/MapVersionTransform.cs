using UnityEngine;

/// <summary>
/// Checks the version line (line 2) of the world's position file before the world is built. A world
/// of an older version would be transformed here file by file, moving filesPercent from 0 to 100;
/// VERSION, the only version there is, needs no transform.
/// </summary>
public static class MapVersionTransform {
    public const string VERSION = "1";

    public static bool Complete;
    public static int filesPercent;

    public static void Check() {
        string[] lines = MapSaverFactory.GetMapSaver().GetPosition().Split('\n');
        string version = lines.Length > 1 ? lines[1].Trim() : string.Empty;
        if (version != VERSION) {
            Debug.Log("Map version '" + version + "' has no transform; the world is loaded as it is");
        }
        // Complete first: the loading screen must not show a full bar before the chunks are built.
        Complete = true;
        filesPercent = 100;
    }
}
