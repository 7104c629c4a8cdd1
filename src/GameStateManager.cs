using UnityEngine;

/// <summary>
/// Pause state of the Game scene. It starts paused while the world loads; CharacterInputController
/// sets IsPause to false when loading ends. Each change sends OnPause or OnResume to every live
/// object. The back key pauses while playing with no window open (the pause menu resumes).
/// </summary>
public class GameStateManager : MonoBehaviour
{
    public static GameStateManager manager;

    /// <summary>
    /// Set to ask for a screenshot; the next Update hands it to ScreenShotGUI.
    /// </summary>
    public bool takeScreenshot;

    bool isPause = true;
    bool worldLoaded;

    void Awake()
    {
        manager = this;
    }

    void Update()
    {
        if (takeScreenshot)
        {
            takeScreenshot = false;
            ScreenShotGUI.Instance.TakeScreenShot();
        }

        if (Input.GetKeyDown(KeyCode.Escape) && IsPlaying && !InventoryGUI.showInventory && !HelpGUI.showHelp
            && !ScreenShotGUI.Instance.enabled && !MapEditor.pausePlayer)
        {
            IsPause = true;
        }
    }

    public bool IsPause
    {
        get { return isPause; }
        set
        {
            if (value == isPause)
            {
                return;
            }
            isPause = value;

            // The first resume is the end of loading: MainMenu has already told the phone the
            // player is playing.
            if (worldLoaded)
            {
                if (isPause)
                {
                    GameSetup.CambiarEstado(GameSetup.eEstadoJuego.Pausado);
                    GameSetup.MostrarPublicidadPausa();
                }
                else
                {
                    GameSetup.CambiarEstado(GameSetup.eEstadoJuego.Jugando);
                }
            }
            worldLoaded = true;

            string message = isPause ? "OnPause" : "OnResume";
            foreach (GameObject obj in Object.FindObjectsOfType(typeof(GameObject)))
            {
                obj.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public bool IsPlaying
    {
        get { return !IsPause; }
        set { IsPause = !value; }
    }
}
