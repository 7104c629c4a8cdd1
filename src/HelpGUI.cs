using UnityEngine;

/// <summary>
/// The help shown the first time the player plays (until PlayerPrefs "showHelpFirstTime" is set
/// by closing it). While showHelp is true the other screens ignore the player's input.
/// </summary>
public class HelpGUI : MonoBehaviour
{
    public static bool showHelp;

    const string texto =
        "Walk with the joystick on the left.\n" +
        "Drag on the screen to look around.\n" +
        "Tap a block to put the selected block on it.\n" +
        "Hold your finger on a block to dig it.\n" +
        "Tap jump twice quickly to fly; do it again to land.\n" +
        "Choose blocks in the quick bar or open the inventory.";

    void Awake()
    {
        showHelp = !PlayerPrefs.HasKey("showHelpFirstTime");
    }

    void OnGUI()
    {
        // Waits for the world to load (the game starts paused).
        if (!showHelp || GameStateManager.manager.IsPause)
        {
            return;
        }
        GameSetup.RedimensionarGUI();
        GUI.depth = -1;
        GUI.Box(new Rect(162, 60, 700, 480), string.Empty);
        GUI.Label(new Rect(182, 80, 660, 340), texto, StyleSet.Instance.texto18);
        if (GUI.Button(new Rect(412, 440, 200, 75), "Close", StyleSet.Instance.boton))
        {
            showHelp = false;
            PlayerPrefs.SetInt("showHelpFirstTime", 1);
        }
    }
}
