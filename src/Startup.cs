/*
 * Runs at launch: sends an analytics screen, loads scene 1 on top of this one, and counts launches
 * in PlayerPrefs. From the third launch it shows a five-star "do you like it" dialog until a
 * rating is sent, then a rate dialog until the player rates or picks Never. OnGUI draws whichever
 * dialog flag is set as a full-screen window.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Startup : MonoBehaviour {
	private bool showDialogLike = false;
	private bool showDialogRate = false;
	private int amountStars = 0;
    public Texture StarActive;
    public Texture StarInactive;
    public Texture FondoDialog;
    public GUISkin skin;
    // Use this for initialization
    void Awake () {
        Analitycs.EnviarPantalla("Inicio");
		SceneManager.LoadScene(1, LoadSceneMode.Additive);
        // The count defaults to 1 and is read before being increased, so launches read 1, 2, 3 and
        // the third launch is the first to show a dialog.
        int times = PlayerPrefs.GetInt("CantidadInicios",1);
        // The like dialog comes first; the rate dialog is only offered once StarLike has been
        // saved.
        if (times > 2 && !PlayerPrefs.HasKey("StarLike"))
        {
            showDialogLike = true;
            Analitycs.EnviarPantalla("MostroLike");
        }
        else if (times > 2 && !PlayerPrefs.HasKey("RateShowed"))
        {
            showDialogRate = true;
        }
        times++;
        PlayerPrefs.SetInt("CantidadInicios", times);
       
	}


    /// <summary>
    /// Five star buttons 80 pixels apart; clicking star i sets the rating to i + 1, and stars below
    /// the rating draw active.
    /// </summary>
    void DialogLike(int windowID){
		int windowWidth = 500;
		int windowHeight = 400;
		GUI.BeginGroup(new Rect(260, 100, windowWidth, windowHeight));
        GUI.DrawTexture(new Rect(1, 1, windowWidth, windowHeight), FondoDialog);
        GUI.Label(new Rect(25, 1, 450, 300), LanguageSet.GetText(EnumWords.TextDoYouLike));
		for(int i = 0; i < 5; i++){
			if(GUI.Button(new Rect(50 + 80 *i, 170, StarInactive.width, StarInactive.height), i < amountStars ? this.StarActive : this.StarInactive, GUIStyle.none)){
				amountStars = i + 1;
                string nameAnalitics = "LikeStarFallo";
                try{
                    nameAnalitics = "LikeStar" + amountStars;
                }
                catch(System.Exception e){
                    Debug.Log(e.Message);
                }
                Analitycs.EnviarPantalla(nameAnalitics);
			}
		}
        if (GUI.Button(new Rect(20, 300, 200, 80), LanguageSet.GetText(EnumWords.Later), StyleSet.Instance.boton))
        {
            this.showDialogLike = false;
            Analitycs.EnviarPantalla("MasTardeLike");
        }
		if(GUI.Button(new Rect(280, 300, 200, 80), LanguageSet.GetText(EnumWords.Send), StyleSet.Instance.boton)){
			// Sending saves StarLike even with no star picked, which stops the like dialog for
			// good; ratings of 4 or 5 go straight to the store rating.
			PlayerPrefs.SetInt("StarLike",amountStars);
            this.showDialogLike = false;
			if(amountStars > 3){
                Analitycs.EnviarPantalla("OkRateDirectFromLike");
				GameSetup.RateGame();
			}
		}
		GUI.EndGroup ();
		// A blank button over the whole window takes clicks that land outside the dialog, so they
		// reach nothing behind it.
		GUI.Button (new Rect(1,1, GameSetup.ResolutionX,GameSetup.ResolutionY),string.Empty,GUIStyle.none);

	}

    /// <summary>
    /// Later hides the dialog only for this launch; Never and Rate both set RateShowed, so it is
    /// not offered again.
    /// </summary>
    void DialogRate(int windowID)
    {
        int windowWidth = 500;
        int windowHeight = 400;
        GUI.BeginGroup(new Rect(260, 100, windowWidth, windowHeight));
        GUI.DrawTexture(new Rect(1, 1, windowWidth, windowHeight), FondoDialog);
        GUI.Label(new Rect(25, 1, 450, 300), LanguageSet.GetText(EnumWords.TextRateIt),skin.GetStyle("RateItText"));
        if (GUI.Button(new Rect(20, 300, 170, 80), LanguageSet.GetText(EnumWords.Later), StyleSet.Instance.boton))
        {
            this.showDialogRate = false;
            Analitycs.EnviarPantalla("MasTardeRate");
        }
        if (GUI.Button(new Rect(200, 300, 100, 80), LanguageSet.GetText(EnumWords.Never), StyleSet.Instance.boton))
        {
            PlayerPrefs.SetInt("RateShowed", 1);
            this.showDialogRate = false;
            Analitycs.EnviarPantalla("NuncaRate");
        }
        if (GUI.Button(new Rect(310, 300, 170, 80), LanguageSet.GetText(EnumWords.Rate), StyleSet.Instance.boton))
        {
            GameSetup.RateGame();
            this.showDialogRate = false;
            PlayerPrefs.SetInt("RateShowed", 1);
            Analitycs.EnviarPantalla("OkRate");
        }
        GUI.EndGroup();
        GUI.Button(new Rect(1, 1, GameSetup.ResolutionX, GameSetup.ResolutionY), string.Empty, GUIStyle.none);

    }

    /// <summary>
    /// Awake sets at most one flag, so the two windows sharing id 0 are not drawn together.
    /// </summary>
    void OnGUI(){
        GameSetup.RedimensionarGUI();
        GUI.skin = this.skin;
        if (this.showDialogLike){           
            GUI.Window(0, new Rect(1,1, GameSetup.ResolutionX, GameSetup.ResolutionY), DialogLike, string.Empty);
		}
        if (this.showDialogRate)
        {
            GUI.Window(0, new Rect(1, 1, GameSetup.ResolutionX, GameSetup.ResolutionY), DialogRate, string.Empty);
        }
    }
}
