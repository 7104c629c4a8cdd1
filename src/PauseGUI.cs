/*
 * Pause overlay drawn with immediate-mode GUI while the component is enabled. OnPause enables it
 * and saves the chunks and the player position; OnResume disables it. The Menu button stops world
 * building and sets flags, and Update then waits until Map.chunksToSaveQueue is empty before
 * saving again, notifying the native side and loading the main menu scene. The always-day, sound
 * and rotation-sensitivity settings are edited here. Sensitivity is kept in PlayerPrefs and
 * remapped into CharacterInputController.rotationSpeed; always-day is stored under the key
 * MainMenu.savePath.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseGUI : MonoBehaviour {

	public Texture fondo;
	public Texture SignIn;
	public Texture leaderboard;
	public Texture Logros;
	private bool menuButtonHit;
	private bool showSavingMessage;
	public CharacterInputController Controller;
	public GameObject TutorialCanvas;
	public GUIStyle estilo;
	private bool alwaysDay;
	/// <summary>
	/// Slider value from 1 to 10, default 5, that CambiarSensibilidad converts into a rotation
	/// speed.
	/// </summary>
	public float sensibilidadRotacion=5;
	private void OnResume() {
		// Disabling the component stops both Update and OnGUI, so the overlay disappears and the
		// menu-exit polling halts.
		enabled = false;
	}

	private void OnPause() {
		enabled = true;
		ChunkSaver.SaveAll();
		StartCoroutine(MapSaverFactory.GetMapSaver().SavePosition());
	}
	
	private void Awake() {
		// The saved value is applied here so the camera rotation matches the setting even before
		// the pause menu is opened.
		sensibilidadRotacion=PlayerPrefs.GetFloat("sensibilidadRotacion",5);
		CambiarSensibilidad();
		menuButtonHit = false;
		alwaysDay = PlayerPrefs.GetInt(MainMenu.savePath,0)==1;
	}
	
	void Update () {
		// Polls each frame until no chunk is queued, so the scene is not unloaded while chunks are
		// still waiting. The flag is cleared first, so the exit sequence runs once.
		if ( menuButtonHit ) {
			if (Map.chunksToSaveQueue.Count == 0) {
				menuButtonHit = false;
				ChunkSaver.SaveAll();
				StartCoroutine(MapSaverFactory.GetMapSaver().SavePosition());
				GameSetup.CambiarEstado (GameSetup.eEstadoJuego.MenuMundos );
				MainMenu.currentScreen = MainMenu.eScreen.WorldSelection;
				SceneManager.LoadScene("Main Menu");
			}
		}
	}
	/// <summary>
	/// Piecewise map: values up to 5 give v/5 (1 gives 0.2, 5 gives 1), and above 5 give (v-2)/3
	/// (10 gives about 2.67), which is continuous at 5. Slider 8 gives 2, so rotationSpeed becomes
	/// x 8 and y 11. The raw slider value is saved.
	/// </summary>
	private void CambiarSensibilidad()
	{
		float nuevaSensi=0;
		if(sensibilidadRotacion<=5)
		{
			nuevaSensi=sensibilidadRotacion/5;
		}
		if(sensibilidadRotacion>5)
		{
			nuevaSensi=(sensibilidadRotacion-2)/3f;
		}
		CharacterInputController.rotationSpeed.x=4*nuevaSensi;
		CharacterInputController.rotationSpeed.y=5.5f*nuevaSensi;
		PlayerPrefs.SetFloat("sensibilidadRotacion",sensibilidadRotacion);
	}
	void OnGUI(){
		GameSetup.RedimensionarGUI(); // resize gui
		GUI.depth=0;
		GUI.DrawTexture (new Rect(0,0,GameSetup.ResolutionX,GameSetup.ResolutionY),fondo);
		// While the save is pending only this message is drawn, so the buttons can't be pressed
		// again.
		if ( showSavingMessage ) {
			GUI.Label (new Rect (300, 200, 400, 40), LanguageSet.GetText(EnumWords.SavingMapPleaseWait)+"!", StyleSet.Instance.texto22);
		}
		else {
			if (GUI.Button(new Rect(135,260,182,89),LanguageSet.GetText (EnumWords.Resume),StyleSet.Instance.boton)){
				GameStateManager.manager.IsPlaying=true;
			}
			
			if (GUI.Button(new Rect(421,260,182,89),LanguageSet.GetText (EnumWords.RelocatePlayer),StyleSet.Instance.boton)){
				CharacterInputController.relocateAction=true;
				GameStateManager.manager.IsPlaying=true;
				Analitycs.EnviarPantalla("RelocatePlayer");
			}
			
			if(GUI.Button(new Rect(707,260,182,89),LanguageSet.GetText (EnumWords.Menu),StyleSet.Instance.boton)){
				// World building is stopped before exiting, and the actual save and scene change
				// happen later in Update.
				WorldGenerator.ExecuteBuildingThread=false;
				showSavingMessage = true;
				menuButtonHit = true;
				Analitycs.EnviarPantalla("BotonMenu");
			}
			if(GUI.Button(new Rect(900,24,100,50),LanguageSet.GetText (EnumWords.Help),StyleSet.Instance.boton)){
				GameStateManager.manager.IsPlaying=true;
				TutorialCanvas.SetActive(true);
				Analitycs.EnviarPantalla("BotonHelp");
			}
			
			// The label is 600 wide from x 200, so its text is centred on x 500; the toggle sits
			// 50 px left of where the text starts, and the sound label is placed 50 px right of
			// the toggle.
			int alwaysDayWitdh=450 - (int)(StyleSet.Instance.texto18.CalcSize(new GUIContent(LanguageSet.GetText (EnumWords.AlwaysDay))).x /2);
			
			alwaysDay= GUI.Toggle(new Rect(alwaysDayWitdh,50,32,32),alwaysDay,GUIContent.none,StyleSet.Instance.checkBox);
			TOD.Instance.siempreDeDia=alwaysDay;
			SfxPlayer.Instance.SoundActive=GUI.Toggle(new Rect(alwaysDayWitdh,100,32,32),SfxPlayer.Instance.SoundActive,GUIContent.none,StyleSet.Instance.checkBox);
			GUI.Label (new Rect(200,50,600,40), LanguageSet.GetText (EnumWords.AlwaysDay), StyleSet.Instance.texto18);
			// texto18 is a shared style, so its alignment is switched only for the sound label and
			// set back to centred afterwards.
			StyleSet.Instance.texto18.alignment = TextAnchor.MiddleLeft;
			GUI.Label (new Rect(alwaysDayWitdh+50,100,600,40), LanguageSet.GetText (EnumWords.Sonido), StyleSet.Instance.texto18);
			StyleSet.Instance.texto18.alignment = TextAnchor.MiddleCenter;
			GUI.Label (new Rect(200,160,600,40), LanguageSet.GetText (EnumWords.RotationSensitivity), StyleSet.Instance.texto18);
			sensibilidadRotacion=GUI.HorizontalSlider(new Rect(300,210,400,25),sensibilidadRotacion,1,10);
			// Shows the leaderboard and achievement buttons when signed in, otherwise a sign-in
			// button; the native query runs on every GUI pass.
			if(GameSetup.IsSignInGooglePlay()){
				if(GUI.Button(new Rect(10,10,70,70),leaderboard,GUIStyle.none)){
					Analitycs.EnviarPantalla("MostrarLeaderboards");
					GameSetup.MostrarLeaderboards();
				}
				if(GUI.Button(new Rect(90,10,70,70),Logros,GUIStyle.none)){
					Analitycs.EnviarPantalla("MostrarLogros");
					GameSetup.MostrarLogros();
				}
			}else{
				if(GUI.Button(new Rect(10,10,70,70),SignIn,GUIStyle.none)){
					Analitycs.EnviarPantalla("SignInGoogle");
					GameSetup.SignInGooglePlay();
				}
			}
			// Any control change in this pass, such as the toggles or the slider, reapplies the
			// sensitivity and saves always-day.
			if(GUI.changed){
				CambiarSensibilidad();
				PlayerPrefs.SetInt(MainMenu.savePath, alwaysDay? 1 : 0);
			}
		}
	}
}
