using System.IO;
using UnityEngine;

/// <summary>
/// Saves a screenshot when GameStateManager asks for one, then shows it with Share and Close.
/// Disabled while nothing is shown; the other screens ignore the player's input while it is
/// enabled.
/// </summary>
public class ScreenShotGUI : MonoBehaviour
{
    public static ScreenShotGUI Instance;

    public string lastScreenShotPath;

    void Awake()
    {
        Instance = this;
        enabled = false;
    }

    /// <summary>
    /// Asks the engine to capture the screen to screenshot_n.png, n the first free number; the engine
    /// writes a relative name under Application.persistentDataPath.
    /// </summary>
    public void TakeScreenShot()
    {
        string fileName;
        int n = 0;
        do
        {
            n++;
            fileName = "screenshot_" + n + ".png";
            lastScreenShotPath = Path.Combine(Application.persistentDataPath, fileName);
        } while (File.Exists(lastScreenShotPath));
        ScreenCapture.CaptureScreenshot(fileName);
        enabled = true;
    }

    void OnGUI()
    {
        GameSetup.RedimensionarGUI();
        GUI.depth = -1;
        GUI.Box(new Rect(212, 100, 600, 400), Path.GetFileName(lastScreenShotPath));
        if (GUI.Button(new Rect(262, 400, 200, 75), "Share", StyleSet.Instance.boton))
        {
            GameSetup.ShareScreenShot();
        }
        if (GUI.Button(new Rect(562, 400, 200, 75), "Close", StyleSet.Instance.boton))
        {
            enabled = false;
        }
    }
}
