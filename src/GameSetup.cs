/*
 * Static bridge from Unity to a Java class on Android, reached through AndroidJavaClass, for ads,
 * game-state changes, sign-in, achievements, leaderboards, rewarded videos, rating and sharing. It
 * also scales immediate-mode GUI from a fixed 1024x600 layout, and keeps per-screen counters so
 * that ads appear only on some calls. VideoReward and VideoRewardResult share the static
 * rewardSelected: the index stored by the first is the tab the second unlocks. The two non-static
 * methods take one string each and change shared static state.
 */
using UnityEngine;

public class GameSetup : MonoBehaviour {
	/// <summary>
	/// Replaced by SetSDCardPath, which falls back to Application.persistentDataPath when it
	/// receives an empty string.
	/// </summary>
	public static string SDCardPath = "/sdcard";
	/// <summary>
	/// Virtual layout size that every GUI Rect in the pause screen is written against;
	/// RedimensionarGUI scales it to the real screen.
	/// </summary>
	public static float ResolutionX=1024;
	public static float ResolutionY=600;
	public static string LOGRO_FIRST_PLAY="ACHIEVEMENT_ID_FIRST_PLAY";
	public static string LOGRO_PUT_1000_BLOCK="ACHIEVEMENT_ID_PUT_1000_BLOCK";
	public static string LOGRO_REMOVE_1000_BLOCK="ACHIEVEMENT_ID_REMOVE_1000_BLOCK";
	public static string LOGRO_PLAY_10_MINUTOS="ACHIEVEMENT_ID_PLAY_10_MINUTES";
	public static string LOGRO_PLAY_30_MINUTOS="ACHIEVEMENT_ID_PLAY_30_MINUTES";
	public static string LEADERBOARD_TIME_PLAYED="LEADERBOARD_ID_TIME_PLAYED";
	public static string LEADERBOARD_PUT_BLOCKS="LEADERBOARD_ID_PUT_BLOCKS";
	public static string LEADERBOARD_REMOVED_BLOCKS="LEADERBOARD_ID_REMOVED_BLOCKS";
	/// <summary>
	/// Inventory tab index stored by VideoReward and used later by VideoRewardResult, so it must be
	/// a valid index into both tab arrays.
	/// </summary>
	private static int rewardSelected;
	private static int contadorPublicidadMenu=990;
	/// <summary>
	/// The inventory counter starts at 0, so the fifth call shows the first ad. The pause counter
	/// starts at 1, so the first pause call already shows one.
	/// </summary>
	private static int contadorPublicidadInventario=0;
	private static int contadorPublicidadPausa=1;

	public enum eEstadoJuego {
		MenuPrincipal,
		MenuMundos,
		Jugando,
		Pausado
	}
	/// <summary>
	/// Scales each axis on its own, without keeping the aspect ratio: a 2048x1200 screen gives
	/// factors 2 and 2, and a 1280x600 screen gives 1.25 and 1.
	/// </summary>
	public static void RedimensionarGUI(){
		float sX=Screen.width/ResolutionX;
		float sY=Screen.height/ResolutionY;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(sX, sY, 1));
	}
	/// <summary>
	/// Unlike the inventory and pause variants, this has no counter and shows an ad on every call.
	/// </summary>
	public static void MostrarPublicidadMenu(){
		MostrarPublicidad();
	}
	public static void MostrarPublicidadInventario(){
		// Calls 1 to 4 only count up; call 5 shows an ad and resets the counter to 0, so the cycle
		// repeats every fifth call.
		contadorPublicidadInventario+=1;
		if(contadorPublicidadInventario>=5){
			MostrarPublicidad();
			contadorPublicidadInventario=0;
		}
	}
	public static void MostrarPublicidadPausa(){
		// After the first ad the counter is 0, so from then on every second call shows an ad.
		contadorPublicidadPausa+=1;
		if(contadorPublicidadPausa>=2){
			MostrarPublicidad();
			contadorPublicidadPausa=0;
		}
		
	}
	/// <summary>
	/// Each call builds a new proxy to the same Java class and calls a static method on it, as do
	/// the other native wrappers here.
	/// </summary>
	private static void MostrarPublicidad(){
		AndroidJavaClass jc = new AndroidJavaClass("com.game.LoadLibraries"); 
		jc.CallStatic("CargarPublicidadUnity");
	}
	public static void MostrarWall(){
		AndroidJavaClass jc = new AndroidJavaClass("com.game.LoadLibraries"); 
		jc.CallStatic("CargarWallUnity");
	}
	/// <summary>
	/// Sends integer codes 1 to 4 to the native side, in enum order. A value outside the four cases
	/// sends nothing.
	/// </summary>
	public static void CambiarEstado(eEstadoJuego estado){
		AndroidJavaClass jc = new AndroidJavaClass("com.game.LoadLibraries"); 
		switch(estado){
			case eEstadoJuego.MenuPrincipal:
				jc.CallStatic("CambiarEstadoUnity", 1);
			break;
			case eEstadoJuego.MenuMundos:
				jc.CallStatic("CambiarEstadoUnity", 2);
			break;
			case eEstadoJuego.Jugando:
				jc.CallStatic("CambiarEstadoUnity", 3);
			break;
			case eEstadoJuego.Pausado:
				jc.CallStatic("CambiarEstadoUnity", 4);
				break;
		}
	}
	public static void SignInGooglePlay(){
		AndroidJavaClass jc = new AndroidJavaClass("com.game.LoadLibraries"); 
		jc.CallStatic("SignInGooglePlayUnity");
	}
	public static void MostrarLogros(){
		AndroidJavaClass jc = new AndroidJavaClass("com.game.LoadLibraries"); 
		jc.CallStatic("MostrarLogrosUnity");
	}
	public static void DesbloquearLogro(string codigo){
		AndroidJavaClass jc = new AndroidJavaClass("com.game.LoadLibraries"); 
		jc.CallStatic("DesbloquearLogroUnity",codigo);
	}
	public static void MostrarLeaderboards(){
		AndroidJavaClass jc = new AndroidJavaClass("com.game.LoadLibraries"); 
		jc.CallStatic("MostrarLeaderboardsUnity");
	}
	public static void EnviarLeaderboard(string codigo,long score){
		AndroidJavaClass jc = new AndroidJavaClass("com.game.LoadLibraries"); 
		jc.CallStatic("EnviarLeaderboardUnity",codigo,score);
	}
	/// <summary>
	/// The index is stored before the video is requested, because the result arrives separately
	/// through VideoRewardResult.
	/// </summary>
	public static void VideoReward(int reward){
		rewardSelected=reward;
		AndroidJavaClass jc = new AndroidJavaClass("com.game.LoadLibraries"); 
		jc.CallStatic("VideoRewardUnity");
	}
	public void VideoRewardResult(string complete){
		// The tab is unlocked only when the string compares equal to "true". Any other value
		// leaves it locked, and rewardSelected stays unchanged.
		if(complete.CompareTo("true")==0){
			InventoryGUI.Instance.BotonesPestanas[rewardSelected].locked=false;
			InventoryGUI.tabsLocked[rewardSelected]=false;
		}
	}
	public static void RateGame(){
		AndroidJavaClass jc = new AndroidJavaClass("com.game.LoadLibraries"); 
		jc.CallStatic("RateGameUnity");	
	}
	public static void ShareApp(){
		AndroidJavaClass jc = new AndroidJavaClass("com.game.LoadLibraries"); 
		jc.CallStatic("ShareAppUnity","This game is great","Share","Play Minebuild");	
	}
	public static void ShareScreenShot(){
		AndroidJavaClass jc = new AndroidJavaClass("com.game.LoadLibraries"); 
		// Sends the path of the last screenshot ScreenShotGUI recorded, so a screenshot has to be
		// taken first.
		jc.CallStatic("ShareScreenShotUnity","This is a picture of my world","Share","Play Minebuild",ScreenShotGUI.Instance.lastScreenShotPath);	
	}
	/// <summary>
	/// Logs the incoming value and the persistent path, so both show up in the device log before
	/// the fallback is chosen.
	/// </summary>
	public void SetSDCardPath(string valor){
		SDCardPath=valor;
		Debug.Log(SDCardPath);
		string path =Application.persistentDataPath;
		Debug.Log(path);
		if(SDCardPath==string.Empty){
			SDCardPath=path;
		}
		Debug.Log (SDCardPath);
	}
	
	public static bool IsConnectedToInternet(){
		// Only NotReachable counts as offline; carrier or local-network reachability both return
		// true.
		if(Application.internetReachability == NetworkReachability.NotReachable) {
		  return false;
		}
		return true;
	}

	/// <summary>
	/// Synchronous native query; PauseGUI calls it on every OnGUI pass.
	/// </summary>
	public static bool IsSignInGooglePlay(){
		AndroidJavaClass jc = new AndroidJavaClass("com.game.LoadLibraries"); 
		return jc.CallStatic<bool>("IsSignInGooglePlayUnity");
	}
}
