// Stand-in for the game's Java plug-in "com.game.LoadLibraries" (analytics, ads, Google Play, rating, sharing):
// each call is logged as "[android] Name(args)"; nothing leaves the machine.
using UnityEngine;

public class LoadLibraries
{
    /// <summary>
    /// Stub-only: set by a test to make the next rewarded videos complete.
    /// </summary>
    public static bool RewardedVideoCompletes;

    bool signedIn;
    GameObject gameSetupAvisado;

    public void EnviarTimingUnity(string name, long milliseconds, string category, string label)
    {
        Log("EnviarTimingUnity", name, milliseconds, category, label);
    }

    public void EnviarPantallaUnity(string pantalla)
    {
        Log("EnviarPantallaUnity", pantalla);
    }

    public void CargarPublicidadUnity()
    {
        Log("CargarPublicidadUnity");
    }

    public void CargarWallUnity()
    {
        Log("CargarWallUnity");
    }

    public void CambiarEstadoUnity(int estado)
    {
        Log("CambiarEstadoUnity", estado);
    }

    public void SignInGooglePlayUnity()
    {
        Log("SignInGooglePlayUnity");
        signedIn = true;
    }

    /// <summary>
    /// Asked every frame the pause menu shows, so it is not logged.
    /// </summary>
    public bool IsSignInGooglePlayUnity()
    {
        AvisarInicio();
        return signedIn;
    }

    public void MostrarLogrosUnity()
    {
        Log("MostrarLogrosUnity");
    }

    public void DesbloquearLogroUnity(string logro)
    {
        Log("DesbloquearLogroUnity", logro);
    }

    public void MostrarLeaderboardsUnity()
    {
        Log("MostrarLeaderboardsUnity");
    }

    public void EnviarLeaderboardUnity(string leaderboard, long score)
    {
        Log("EnviarLeaderboardUnity", leaderboard, score);
    }

    /// <summary>
    /// The video is not watched to the end unless RewardedVideoCompletes is set; the answer goes to
    /// GameSetup.VideoRewardResult as on the phone.
    /// </summary>
    public void VideoRewardUnity()
    {
        Log("VideoRewardUnity");
        GameObject gameSetup = GameObject.Find("GameSetup");
        if (gameSetup != null)
        {
            gameSetup.SendMessage("VideoRewardResult", RewardedVideoCompletes ? "true" : "false");
        }
    }

    public void RateGameUnity()
    {
        Log("RateGameUnity");
    }

    public void ShareAppUnity(string text, string title, string subject)
    {
        Log("ShareAppUnity", text, title, subject);
    }

    public void ShareScreenShotUnity(string text, string title, string subject, string path)
    {
        Log("ShareScreenShotUnity", text, title, subject, path);
    }

    void Log(string name, params object[] args)
    {
        Debug.Log("[android] " + name + "(" + string.Join(", ", args) + ")");
        AvisarInicio();
    }

    /// <summary>
    /// At start the phone tells GameSetup where the game's files live: "" means
    /// Application.persistentDataPath, where the exported folder is made. Done for each new GameSetup object, so a game started
    /// again (or a test after Engine.Reset) is told too.
    /// </summary>
    void AvisarInicio()
    {
        GameObject gameSetup = GameObject.Find("GameSetup");
        if (gameSetup != null && gameSetup != gameSetupAvisado)
        {
            gameSetupAvisado = gameSetup;
            gameSetup.SendMessage("SetSDCardPath", "");
            // The game's folder for exported regions, as the installed app has it.
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/MineBuild/exported/");
        }
    }
}
