/*
 * Drives the world menu: a title screen, the saved-world list, new-world setup and delete
 * confirmation, all drawn each OnGUI pass and chosen by the static currentScreen. The worlds list
 * is filled through the map saver and reordered on use, with its order kept in PlayerPrefs. A new
 * world is either generated at one of three sizes or built from a downloaded template. For a
 * template, the JSON list fetched in Awake gives names and URLs, a WebClient fetches the zip, and
 * OnGUI polls the completion flag before unzipping and loading. Every path ends in CargarMundo,
 * which loads the Game scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.SceneManagement;
using System.Linq;

public class MainMenu : MonoBehaviour {
    /// <summary>
    /// Screens of the menu; OnGUI draws the background and title for every value except MainMenu,
    /// then the block matching the current value.
    /// </summary>
    public enum eScreen
    {
        MainMenu,
        WorldSelection,
        NameNewWorld,
        WorldRemoval,
        Loading,
        NewWorld,
        ChooseTemplate,
        CreateTemplateWorld,
        DownloadingTemplate
    }
    /// <summary>
    /// Static, so the screen last set survives scene loads; CargarMundo leaves it at Loading.
    /// </summary>
    public static eScreen currentScreen;
    public Texture FondoPrincipal;
    public Texture FondoMundo;
    public Texture BotonDelete;
    public Texture SignIn;
    public Texture Logros;
    public Texture leaderboard;
    public Texture FacebookLogin;
    public Texture FacebookInvite;
    public Texture ShareButton;
    public Texture blackSquare;
    public Texture progressTexture;
    public Texture getOnGooglePlay;
    public GUISkin verticalScrollSkin;
    public GUIStyle textoVersion;
    Vector2 scrollPosition = Vector2.zero;
	public bool worldsLoaded;
	/// <summary>
	/// Subfolder under GameSetup.SDCardPath that holds one folder per world; a world's folder is
	/// this path plus its name.
	/// </summary>
	public static string path = "/MineBuild/maps/";
	/// <summary>
	/// Rebuilt from SDCardPath, path and the world name when a world is opened or created.
	/// </summary>
	public static string savePath = "/sdcard/MineBuild/maps/world0/";
	public static int selectedWorld;
	public static string newWorldName = string.Empty;
	/// <summary>
	/// Index into WorldGenerator.worldSizes: 0 small, 1 medium, 2 large; reset to 1 whenever the
	/// new-world screen opens.
	/// </summary>
	public static int newWorldSize = 1;
    public static World CurrentWorld;

    string templatesPath = "/MineBuild/templates/";
    World worldToDelete;

    List<World> worlds;

    /// <summary>
    /// True while the template chooser replaces the name and size form on the NameNewWorld screen.
    /// </summary>
    bool showTemplatesList = false;
    string[] templates;
    string jsonString;
    /// <summary>
    /// -1 means a generated world of the chosen size; 0 or more picks an entry of templatesJson and
    /// hides the size buttons.
    /// </summary>
    int selectedTemplateIndex = -1;
    JSONArray templatesJson;

    bool templateDownloaded = false;
    /// <summary>
    /// Download percentage from 0 to 100, written by the WebClient progress handler and read by
    /// OnGUI to draw the bar.
    /// </summary>
    byte downloadingTemplatePercentage;
    public static MainMenu Instance;
	#region Unity Methods
	/// <summary>
	/// Registers the instance and fetches the template list only when online, so jsonString stays
	/// null offline and the chooser shows the connection message instead.
	/// </summary>
	void Awake(){
		Instance = this;

        if (GameSetup.IsConnectedToInternet())
        {
            StartCoroutine(LoadTemplatesJson());
        }
    }

    string ordenMundos;

    /// <summary>
    /// Creates a fresh worlds list and asks the map saver to fill it; ordenMundos holds the saved
    /// order string, or empty on first run.
    /// </summary>
    void Start(){
        ordenMundos = PlayerPrefs.GetString("ordenMundos", string.Empty);
        worlds = new List<World>();
        selectedWorld = 0;
        ReadWorlds();
        newWorldName = string.Empty;
    }
	void Update(){		
		// Keeps the screen awake while the menu is open; Escape goes back one step from world
		// selection, world removal or new-world naming, and does nothing on other screens.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// test for back button
		if (Input.GetKeyUp (KeyCode.Escape)) {
			if(currentScreen == eScreen.WorldSelection){
				currentScreen = eScreen.MainMenu;
			}else if(currentScreen == eScreen.WorldRemoval){
				currentScreen = eScreen.WorldSelection;
			}else if(currentScreen == eScreen.NameNewWorld){
				currentScreen = eScreen.WorldSelection;
			}
		}

	}

    void OnGUI(){
        GameSetup.RedimensionarGUI();
        // A 10x10 button with no style at the bottom-left corner, so it draws nothing visible;
        // clicking it clears the launch count and rating keys that Startup reads, so the rating
        // dialogs can come back.
        if (GUI.Button(new Rect(1f, 590f, 10f, 10f), "asd", GUIStyle.none))
        {
            PlayerPrefs.DeleteKey("CantidadInicios");
            PlayerPrefs.DeleteKey("StarLike");
            PlayerPrefs.DeleteKey("RateShowed");
            PlayerPrefs.DeleteKey("showHelpFirstTime");
            PlayerPrefs.Save();
            Analitycs.EnviarPantalla("ResetRate");
            Debug.Log("ResetRate");
        }
        GUI.skin = verticalScrollSkin;
		//if CURRENTSCREEN = MAINMENU...
        if(currentScreen == MainMenu.eScreen.MainMenu)
        {
            // Horizontal center and a point 32% down the screen; each 194-wide button is offset by
            // 97 to center it.
            int buttonX = (int)(GameSetup.ResolutionX * 0.5f);
            int buttonY = (int)(GameSetup.ResolutionY * 0.32f);
            GUI.DrawTexture(new Rect(0, 0, GameSetup.ResolutionX, GameSetup.ResolutionY), FondoPrincipal);

            if (GUI.Button(new Rect(buttonX-97, buttonY, 194, 94), LanguageSet.GetText(EnumWords.Play), StyleSet.Instance.boton))
            {
                GameSetup.CambiarEstado(GameSetup.eEstadoJuego.MenuMundos);
                currentScreen = eScreen.WorldSelection;
                Analitycs.EnviarPantalla("SeleccionMundo");
            }
           
            if (GUI.Button(new Rect(buttonX-97, buttonY+97, 194, 94), LanguageSet.GetText(EnumWords.Quit), StyleSet.Instance.boton))
            {
                Analitycs.EnviarPantalla("Salio");
                Application.Quit();
            }

            // Signed-in players get the leaderboard and achievement buttons; others get one
            // sign-in button between them.
            if (GameSetup.IsSignInGooglePlay()){
                if (GUI.Button(new Rect(830, 200, 70, 70), leaderboard, GUIStyle.none))
                {
                    Analitycs.EnviarPantalla("MostrarLeaderboards");
                    GameSetup.MostrarLeaderboards();
                }
                if(GUI.Button(new Rect(910,200,70,70),Logros, GUIStyle.none)){
                    Analitycs.EnviarPantalla("MostrarLogros");
                    GameSetup.MostrarLogros();
                }
            }else{
                if(GUI.Button(new Rect(870,200,70,70),SignIn, GUIStyle.none)){
                    Analitycs.EnviarPantalla("SignInGoogle");
                    GameSetup.SignInGooglePlay();
                }
            }

            if (GUI.Button(new Rect(GameSetup.ResolutionX - this.ShareButton.width, 1f, this.ShareButton.width, this.ShareButton.height),
                this.ShareButton, GUIStyle.none))
            {
                GameSetup.ShareApp();
            }
        }else{
            
            GUI.DrawTexture(new Rect(0,0, GameSetup.ResolutionX , GameSetup.ResolutionY), FondoMundo);
            GUI.Label(new Rect(GameSetup.ResolutionX/2-300, 25, 600, 50), LanguageSet.GetText(EnumWords.SelectWorld), StyleSet.Instance.texto22);
            //if CURRENTSCREEN = WORLDSELECTION...
            if(currentScreen == eScreen.WorldSelection){
				GUI.skin = verticalScrollSkin;
                if(GUI.Button(new Rect(34,26,100,48),LanguageSet.GetText(EnumWords.Back),StyleSet.Instance.boton)){
					currentScreen = eScreen.MainMenu;
                    GameSetup.CambiarEstado(GameSetup.eEstadoJuego.MenuPrincipal);
				}
				
				if(GUI.Button(new Rect(893,26,100,48),LanguageSet.GetText(EnumWords.New),StyleSet.Instance.boton)){
                    GenerateNewWorldName();
					newWorldSize = 1;
					currentScreen = eScreen.NameNewWorld;
                    Analitycs.EnviarPantalla("NuevoMundo");
                }
				
				int thisButtonHeight = 69;
				// Content height fits the last row: with 3 worlds it is 2 * 84 + 131 = 299, while
				// the last button spans 204 to 273, so the list scrolls only once rows pass the
				// 403-pixel view.
				scrollPosition = GUI.BeginScrollView(new Rect(160,94,750,403),scrollPosition, new Rect(0, 0, 665, (worlds.Count - 1) * (thisButtonHeight + 15) + 131));               
				for(int i = 0; i < worlds.Count; i++){
					Rect worldButton = new Rect(0, 36 +( i * (thisButtonHeight + 15)),420,thisButtonHeight);
					Rect worldSizeText = new Rect(440,36 +( i * (thisButtonHeight + 15)),200,thisButtonHeight);


					string name = worlds[i].name;

					// Picking a world moves it to the front and saves that order, so the most
					// recently played world lists first next time, then loads it as an existing
					// map.
					if(GUI.Button(worldButton,name,StyleSet.Instance.botonGrande)){
						World tempItem = worlds[i];
						worlds.RemoveAt(i);
						worlds.Insert(0,tempItem);
                        GuardarOrdenMundos();
                        selectedWorld = i;
						savePath = GameSetup.SDCardPath+ path + name + '/';
                        CurrentWorld = tempItem;
                        WorldGenerator.SizeX = tempItem.sizeX;
                        WorldGenerator.SizeZ = tempItem.sizeZ;
                        TerrainGenerator.newMap = false;
                        CargarMundo();
                    }
					string tamaño = LanguageSet.GetText(EnumWords.Medium);
					// Labels the world by whichever preset its sizeX is nearest; ties with the
					// medium preset stay Medium.
					if(Math.Abs(worlds[i].sizeX-WorldGenerator.worldSizes[0].x) < Math.Abs(worlds[i].sizeX- WorldGenerator.worldSizes[1].x)){
						tamaño = LanguageSet.GetText(EnumWords.Small);
					}else if(Math.Abs(worlds[i].sizeX-WorldGenerator.worldSizes[2].x) < Math.Abs(worlds[i].sizeX- WorldGenerator.worldSizes[1].x)){
						tamaño = LanguageSet.GetText(EnumWords.Large);
					}
					// texto18 is a shared style, so its alignment is set before each use.
					StyleSet.Instance.texto18.alignment = TextAnchor.MiddleLeft;
					GUI.Label(worldSizeText,tamaño,StyleSet.Instance.texto18);

					if(GUI.Button(new Rect(622, worldButton.y,BotonDelete.width,BotonDelete.height),BotonDelete, GUIStyle.none)){
						worldToDelete = worlds[i];
						currentScreen = eScreen.WorldRemoval;
                        Analitycs.EnviarPantalla("BorrarMundo");
                    }				
				}
                if (worlds.Count == 0)
                {
                    GUI.Label(new Rect(0, 40, 700, 200), LanguageSet.GetText(EnumWords.AvisoSinMapasCreados1), StyleSet.Instance.texto22);
                    GUI.Label(new Rect(0, 80, 700, 200), LanguageSet.GetText(EnumWords.AvisoSinMapasCreados2), StyleSet.Instance.texto22);
                }
                GUI.EndScrollView();
			}//if currentScreen == NameNewWorld
			if(currentScreen == eScreen.NameNewWorld){
				
				if(showTemplatesList){
                    // The template JSON is parsed again and the names rebuilt on every GUI pass
                    // while the chooser is open.
                    if (GameSetup.IsConnectedToInternet() && jsonString != null)
                    {
                        if (!Directory.Exists(GameSetup.SDCardPath + templatesPath))
                        {
                            Directory.CreateDirectory(GameSetup.SDCardPath + templatesPath);
                        }
                        readTemplatesData();
                        templates = GetTemplateNames();
                        int thisHeight = 69;
                        // The Random button takes row 0, so template i sits at 120 + i * 84, the
                        // same as row i + 1, and the content height has room for templates.Length
                        // + 1 rows.
                        scrollPosition = GUI.BeginScrollView(new Rect(160, 94, 750, 403), scrollPosition, new Rect(0, 0, 665, templates.Length * (thisHeight + 15) + 131));
                        if (GUI.Button(new Rect(0, 36, 420, thisHeight), LanguageSet.GetText(EnumWords.Random), StyleSet.Instance.botonGrande))
                        {
                            Analitycs.EnviarPantalla("CambiarTemplate");
                            selectedTemplateIndex = -1;
                            showTemplatesList = false;
                        }
                        for (int i = 0; i < templates.Length; i++)
                        {

                            Rect templateButton = new Rect(0, thisHeight + 51 + i * (thisHeight + 15), 420, thisHeight);

                            if (GUI.Button(templateButton, templates[i], StyleSet.Instance.botonGrande))
                            {
                                selectedTemplateIndex = i;
                                showTemplatesList = false;
                            }
                        }
                        GUI.EndScrollView();
                    }
                    else
                    {
                        GUI.Label(new Rect(100f, 40f, 800f, 400f), LanguageSet.GetText(EnumWords.CheckConnection), StyleSet.Instance.texto18);
                        if (GUI.Button(new Rect(437f, 350f, 150f, 75f), LanguageSet.GetText(EnumWords.Back), StyleSet.Instance.boton))
                        {
                            showTemplatesList = false;
                        }
                    }
				}else{

					GUI.Box(new Rect(435, 120, 400, 50), GUIContent.none);
					StyleSet.Instance.texto18.alignment = TextAnchor.UpperLeft;
					GUI.Label(new Rect(140, 120, 300, 100), LanguageSet.GetText(EnumWords.WorldName)+": ", StyleSet.Instance.texto18);
					GUI.Label(new Rect(140, 220, 300, 100), LanguageSet.GetText(EnumWords.MapType)+": ", StyleSet.Instance.texto18);

					StyleSet.Instance.texto18.alignment = TextAnchor.MiddleLeft;
					newWorldName = GUI.TextField(new Rect(450,120,400,50),newWorldName, StyleSet.Instance.texto18);

					string templateButtonName = LanguageSet.GetText(EnumWords.Random);
					// A template can only be selected from the chooser, which has already parsed
					// templatesJson, so the name lookup here has data.
					if(selectedTemplateIndex > -1){
						templateButtonName = GetTemplateName(selectedTemplateIndex);
					}
					
					StyleSet.Instance.texto18.alignment = TextAnchor.MiddleCenter;
					if(GUI.Button(new Rect(450,220,385+15,69),templateButtonName,StyleSet.Instance.botonGrande)){
						showTemplatesList = true;
					}

                    // Size buttons appear only for generated worlds; a template world takes its
                    // size from its own data once downloaded.
                    if (selectedTemplateIndex < 0) {
                        if (GUI.Button(new Rect(237, 300, 150, 75), LanguageSet.GetText(EnumWords.Small), (newWorldSize == 0) ? StyleSet.Instance.botonSeleccionado : StyleSet.Instance.boton))
                        {
                            newWorldSize = 0;
                        }
                        if (GUI.Button(new Rect(437, 300, 150, 75), LanguageSet.GetText(EnumWords.Medium), newWorldSize == 1 ? StyleSet.Instance.botonSeleccionado : StyleSet.Instance.boton))
                        {
                            newWorldSize = 1;
                        }
                        if (GUI.Button(new Rect(637, 300, 150, 75), LanguageSet.GetText(EnumWords.Large), newWorldSize == 2 ? StyleSet.Instance.botonSeleccionado : StyleSet.Instance.boton))
                        {
                            newWorldSize = 2;
                        }
					}

					if(GUI.Button(new Rect(600, 400, 150, 75), LanguageSet.GetText(EnumWords.Cancel),StyleSet.Instance.boton)){
						currentScreen = eScreen.WorldSelection;
					}
					
					// Besides checking uniqueness, this call rewrites newWorldName on every pass,
					// so the text field only keeps allowed characters.
					if(newWorldNameUnique()){

						if(GUI.Button(new Rect(280, 400, 150, 75), LanguageSet.GetText(EnumWords.Create),StyleSet.Instance.boton)){
                            // A name that is empty after trimming gets the next free default name
                            // before any folder path is built from it.
                            newWorldName = newWorldName.Trim();
							if(newWorldName == string.Empty){
								GenerateNewWorldName();
							}
                            CurrentWorld = new World(newWorldName, WorldGenerator.worldSizes[newWorldSize].x, WorldGenerator.worldSizes[newWorldSize].x);
                            savePath = GameSetup.SDCardPath + path + newWorldName + '/';

                            // Template path: download the zip under the templates folder with a
                            // name from GetTemplateFolderName, then wait on the
                            // DownloadingTemplate screen until the completion handler sets
                            // templateDownloaded.
                            if (selectedTemplateIndex > -1)
                            {
                                string url = GetTemplateUrl(selectedTemplateIndex);
                                string templateName = GetTemplateFolderName(selectedTemplateIndex);
                                selectedWorld = 0;
                                templateDownloaded = false;
                                TerrainGenerator.newMap = false;
                                downloadFileAsync(url, GameSetup.SDCardPath + templatesPath + templateName + ".zip");
                                currentScreen = eScreen.DownloadingTemplate;
                            }
                            else {
                                // Generated path: the new world goes first in the list and
                                // TerrainGenerator.newMap tells the game scene to generate terrain
                                // instead of loading a map.
                                selectedWorld = worlds.Count;
                                WorldGenerator.SizeX = WorldGenerator.worldSizes[newWorldSize].x;
                                WorldGenerator.SizeZ = WorldGenerator.worldSizes[newWorldSize].y;
                                World tempItem = new World(newWorldName, WorldGenerator.SizeX, WorldGenerator.SizeZ);
                                worlds.Insert(0, tempItem);
                                TerrainGenerator.newMap = true;
                                CargarMundo();
                            }
                        }
					}else{
                        // texto22 is shared, so the red warning colour is put back to white right
                        // after drawing.
                        StyleSet.Instance.texto22.normal.textColor = Color.red;
						GUI.Label(new Rect(112, 180, 800, 50), LanguageSet.GetText(EnumWords.NameAlreadyExyst), StyleSet.Instance.texto22);
                        StyleSet.Instance.texto22.normal.textColor = Color.white;
                    }
				}
			}//Fin if currentScreen == NameNewWorld

			//if currentScreen == WorldRemoval...
			if(currentScreen == eScreen.WorldRemoval){

                GUI.Label(new Rect(200, 140, 600, 200), LanguageSet.GetText(EnumWords.DeleteMensaje1), StyleSet.Instance.texto22);
                GUI.Label(new Rect(200, 180, 600, 200), LanguageSet.GetText(EnumWords.DeleteMensaje2) + " '" + worldToDelete.name +"'?", StyleSet.Instance.texto22);
				if(GUI.Button(new Rect(300,380,150,75), LanguageSet.GetText(EnumWords.Yes),StyleSet.Instance.boton)){
					// Deletion runs as a coroutine; the order is then saved and the list read
					// again through ResetSelectionScreen, which also returns to world selection.
					StartCoroutine(MapSaverFactory.GetMapSaver().DeleteWorld(worldToDelete));
                    GuardarOrdenMundos();
                    ResetSelectionScreen();
				}
				
				if(GUI.Button(new Rect(600,380,150,75), LanguageSet.GetText(EnumWords.No),StyleSet.Instance.boton)){
					currentScreen = eScreen.WorldSelection;
				}
			}//Fin if currentScreen == WorldRemoval

            //INICIO CURRENTSCREEN - LOADING
            if (currentScreen == eScreen.Loading)
            {
                GUI.Label(new Rect(0, 0, GameSetup.ResolutionX, GameSetup.ResolutionY), LanguageSet.GetText(EnumWords.Loading) + "...", StyleSet.Instance.loading);
            }
            //FIN CURRENTSCREEN - LOADING

            //INICIO CURRENTSCREEN - DOWNLOADINGTEMPLATE
            if (currentScreen == eScreen.DownloadingTemplate)
            {
                GUI.Label(new Rect(0, 0, GameSetup.ResolutionX, GameSetup.ResolutionY), LanguageSet.GetText(EnumWords.DonwloadingTemplate), StyleSet.Instance.loading);
                float sqrWidth = GameSetup.ResolutionY / 10f;
                float progressWidth = sqrWidth * 10;
                float xIni = (GameSetup.ResolutionX - progressWidth) / 2f;
                float yIni = GameSetup.ResolutionY / 2f;
                // Rounds the percentage to the nearest tenth so the bar fills in 10 steps: 47
                // gives 4.7, rounded to 5, so 50.
                int progress = (int)(Mathf.RoundToInt(downloadingTemplatePercentage / 10f) * 10f);

                Rect progressRect = new Rect(xIni, yIni, progressWidth, sqrWidth);
                Rect borderRect = new Rect(xIni - 2, yIni - 2, progressWidth + 4, sqrWidth + 4);
                // A black square covers the part not yet downloaded; with ResolutionY 600 the bar
                // is 600 wide, so at 50 the black part starts 300 in and is 300 wide.
                Rect blackRect = new Rect(xIni + (progressWidth * (progress / 100f)), yIni, progressWidth * (1 - (progress / 100f)), sqrWidth);

                GUI.DrawTexture(borderRect, blackSquare);
                GUI.DrawTexture(progressRect, progressTexture);
                GUI.DrawTexture(blackRect, blackSquare);
                // Once the download finishes, the zip is unpacked into a folder named for the
                // template, which is moved to become the new world's folder; CargarMundo then sets
                // the Loading screen, so this runs only once.
                if (templateDownloaded)
                {
                    string path = GameSetup.SDCardPath + templatesPath + GetTemplateFolderName(selectedTemplateIndex);
                    ZipUtil.Unzip(GameSetup.SDCardPath + templatesPath + GetTemplateFolderName(selectedTemplateIndex) + ".zip", path);
                    Directory.Move(path, GameSetup.SDCardPath + MainMenu.path + newWorldName);
                    string position = MapSaverFactory.GetMapSaver().GetPosition();
                    // Takes the fourth line of the position text and its first comma-separated
                    // field as the world width, used for both axes: a fourth line of "128,64,128"
                    // gives 128.
                    int template_X = int.Parse((position.Split('\n')[3]).Split(',')[0]);
                    WorldGenerator.SizeX = template_X;
                    WorldGenerator.SizeZ = template_X;
                    CargarMundo();
                }
            }
            //FIN CURRENTSCREEN - DOWNLOADINGTEMPLATE
        }
        GUI.Label(new Rect(1f, 1f, 100f, 50f), Application.version, textoVersion);
    }

    /// <summary>
    /// Common exit for every way of entering a world: records the load start time, stops the worker
    /// threads, then loads Game in place of the current scenes; LoadScene finishes on a later
    /// frame, so the state change, achievement and Loading screen still apply.
    /// </summary>
    void CargarMundo()
    {
        Analitycs.cargar = DateTime.Now;
        ThreadUnity.ThreadsManager.Exit();
        SceneManager.LoadScene("Game", LoadSceneMode.Single);

        GameSetup.CambiarEstado(GameSetup.eEstadoJuego.Jugando);
        GameSetup.DesbloquearLogro(GameSetup.LOGRO_FIRST_PLAY);
        currentScreen = eScreen.Loading;
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Returns the last '/'-separated segment of the template entry: "a/b/c.zip" gives "c.zip".
    /// </summary>
    string GetTemplateFileName(int index)
    {
        string[] chunks = templates[index].Split('/');
        return chunks[chunks.Length - 1];
    }

    /// <summary>
    /// Turns a template's display name into a folder name: each invalid file-name character and
    /// both slash kinds become '_', so "Castle/Big" gives "Castle_Big"; a name of only dots and
    /// spaces falls back to the index, so ".." at index 3 gives "3".
    /// </summary>
    string GetTemplateFolderName(int mapIndex)
    {
        string name = GetTemplateName(mapIndex) ?? string.Empty;
        foreach (char c in Path.GetInvalidFileNameChars())
        {
            name = name.Replace(c, '_');
        }
        name = name.Replace('/', '_').Replace('\\', '_');
        if (name.Trim('.', ' ').Length == 0)
        {
            name = mapIndex.ToString();
        }
        return name;
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Hands the shared worlds list to the map saver's coroutine, which runs across frames, so the
    /// list may still be filling while OnGUI draws it.
    /// </summary>
    public void ReadWorlds(){
        StartCoroutine(MapSaverFactory.GetMapSaver().GetWorlds(worlds));
    }

    /// <summary>
    /// Deletes each subfolder of the templates folder with its contents; files directly in the
    /// folder, such as downloaded zips, are kept.
    /// </summary>
    void CleanTemplatesFolder(){
		if(Directory.Exists(GameSetup.SDCardPath + templatesPath)){
			string[] folders = Directory.GetDirectories(GameSetup.SDCardPath + templatesPath);
			foreach(string folder in folders){
				Directory.Delete(folder,true);
			}
		}
	}
	#endregion
    /// <summary>
    /// Starts numbering at Count + 1 and counts up past any exact match: with worlds "World 1" and
    /// "World 3" it tries "World 3", finds it taken, and picks "World 4".
    /// </summary>
    void GenerateNewWorldName()
    {
        int index = worlds.Count;
        do
        {
            index++;
            newWorldName = LanguageSet.GetText(EnumWords.World) + " " + index.ToString();
        } while (worlds.Exists(w => w.name == newWorldName));
    }

    void ResetSelectionScreen()
    {
        ReadWorlds();
        currentScreen = eScreen.WorldSelection;
    }

    //Crear nuevo - Cuando pones el nombre y le das a create
    bool newWorldNameUnique()
    {
        if (newWorldName.Length > 0)
        {

            if (newWorldName.Length > 15)
                newWorldName = newWorldName.Substring(0, 15);

            char[] chars = newWorldName.ToCharArray();
            string name = string.Empty;
            for(int i = 0; i < chars.Length; i++)
            {
                char charActual = chars[i];
                int code = charActual;

                bool condNumeros = code > 47 && code < 58;
                bool condMayusculas = code > 64 && code < 91;
                bool condMinusculas = code > 96 && code < 123;
                bool condEspacio = code == 32;
                if (condNumeros || condMayusculas || condMinusculas || condEspacio)
                    name += charActual.ToString();
            }         
            
            newWorldName = name;

            bool unique = true;
            for (int i = 0; i < worlds.Count && unique; i++)
            {
                string nombreMundoActual = worlds[i].name;
                if (newWorldName.ToLower().Trim() == nombreMundoActual.ToLower())
                {
                    unique = false;
                }
            }

            if (!unique)
            {
                return false;
            }
            return true;

        }
        return true;
    }
    

    /// <summary>
    /// Stores the current list order as "#name=index#" per world: worlds A then B give
    /// "#A=0##B=1#", kept in the field and in PlayerPrefs under ordenMundos.
    /// </summary>
    void GuardarOrdenMundos() {
        string concat = string.Empty;
        for (int i = 0; i < worlds.Count; i++)
        {
            concat = concat + "#" + worlds[i].name + "=" + i + "#";
        }
        ordenMundos = concat;
        PlayerPrefs.SetString("ordenMundos", concat);
    }

    /// <summary>
    /// Expects a root object with a "maps" array whose entries carry "nombre" and "url" fields.
    /// </summary>
    void readTemplatesData()
    {
        JSONClass rootNode = JSON.Parse(jsonString).AsObject;
        templatesJson = rootNode["maps"].AsArray;
    }

    string[] GetTemplateNames()
    {
        string[] names = new string[templatesJson.Count];
        for (int i = 0; i < templatesJson.Count; i++)
        {
            names[i] = templatesJson[i]["nombre"];
        }
        return names;
    }

    string GetTemplateName(int mapIndex)
    {
        return templatesJson[mapIndex]["nombre"];
    }

    string GetTemplateUrl(int mapIndex)
    {
        return templatesJson[mapIndex]["url"];
    }

    /// <summary>
    /// Fetches the template index for the device language; jsonString is set only when the request
    /// succeeds, so it stays null on failure and the chooser shows the connection message.
    /// </summary>
    IEnumerator LoadTemplatesJson()
    {
        string url = @"http://www.templates.example/minebuild/templates/index.php?language=";
        url += Application.systemLanguage.ToString();

        WWW www = new WWW(url);
        yield return www;
        if (www.error == null) jsonString = www.text;
    }

    /// <summary>
    /// Starts a WebClient download to a file; the handlers below only set fields, which OnGUI reads
    /// on later passes.
    /// </summary>
    void downloadFileAsync(string url, string path)
    {
        WebClient client = new WebClient();
        client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
        client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
        client.DownloadFileAsync(new Uri(url), path);
    }

    /// <summary>
    /// Percentage is bytes received over total times 100, truncated: 2,500,000 of 5,000,000 gives
    /// 50. When the total is not known yet it is not positive, and the last value is kept.
    /// </summary>
    private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        double bytesIn = double.Parse(e.BytesReceived.ToString());
        double totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
        double percentage = bytesIn / totalBytes * 100;
        double pctTrunc = Math.Truncate(percentage);
        if (totalBytes > 0) downloadingTemplatePercentage = (byte)pctTrunc;
    }

    /// <summary>
    /// Disposes the client; success sets the flag that the DownloadingTemplate screen polls before
    /// unzipping.
    /// </summary>
    private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
        ((WebClient)sender).Dispose();
        // A failed or cancelled download goes back to the new world screen, where Create tries again.
        if (e.Error != null || e.Cancelled)
        {
            currentScreen = eScreen.NameNewWorld;
            return;
        }
        templateDownloaded = true;
    }


    /// <summary>
    /// One saved world: display name, size on the X and Z axes, a list position that starts at -1,
    /// and an id that defaults to empty.
    /// </summary>
    public struct World{
		public string name;
		public int sizeX;
		public int sizeZ;
		public int orden;
        public string id;

		public World(string name, int sizeX, int sizeZ, string id = ""){
			this.name = name;
			this.sizeX = sizeX;
			this.sizeZ = sizeZ;
			this.orden = -1;
            this.id = id;
		}		
	}

}
