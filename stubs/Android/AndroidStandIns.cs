// Stand-in for the phone's Java side: registers the Android stand-ins under their Java class names.
// AndroidJavaClass's static constructor calls AndroidStandIns.RegisterAll().
using UnityEngine;

public static class AndroidStandIns
{
    /// <summary>
    /// Registers fresh stand-ins (signed out); calling it again starts them afresh.
    /// </summary>
    public static void RegisterAll()
    {
        AndroidJavaClass.Register("com.game.LoadLibraries", new LoadLibraries());
        AndroidJavaClass.Register("com.solravik.zipper", new Zipper());
    }
}
