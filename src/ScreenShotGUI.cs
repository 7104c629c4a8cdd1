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

    // There is no renderer to read pixels from: the file is a 1x1 grey PNG.
    static readonly byte[] imagen = new byte[] {
        0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
        0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x00, 0x00, 0x00, 0x00, 0x3A, 0x7E, 0x9B,
        0x55, 0x00, 0x00, 0x00, 0x0A, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0x60, 0x00, 0x00, 0x00,
        0x02, 0x00, 0x01, 0x48, 0xAF, 0xA4, 0x71, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44, 0xAE,
        0x42, 0x60, 0x82 };

    void Awake()
    {
        Instance = this;
        enabled = false;
    }

    /// <summary>
    /// Writes screenshot_n.png under Application.persistentDataPath, n the first free number.
    /// </summary>
    public void TakeScreenShot()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        int n = 0;
        do
        {
            n++;
            lastScreenShotPath = Path.Combine(Application.persistentDataPath, "screenshot_" + n + ".png");
        } while (File.Exists(lastScreenShotPath));
        File.WriteAllBytes(lastScreenShotPath, imagen);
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
