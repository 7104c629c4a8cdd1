using UnityEngine;

/// <summary>
/// Time of day: the hour (0..24) runs on while the game is played (not while loading or paused),
/// a whole day in duracionDia real seconds. Day is from 6 to 18.
/// </summary>
public class TOD : MonoBehaviour {
    public static TOD Instance;

    public static float hora = MANANA;

    const float MANANA = 7f;
    const float AMANECER = 6f;
    const float ANOCHECER = 18f;

    public float duracionDia = 300f;
    public bool siempreDeDia;

    void Awake() {
        Instance = this;
        // The pause menu's "always day" of this world, as it keeps it.
        siempreDeDia = PlayerPrefs.GetInt(MainMenu.savePath, 0) == 1;
    }

    void Update() {
        if (siempreDeDia) {
            if (!EsDeDia()) {
                HacerDeDia();
            }
        } else if (GameStateManager.manager != null && GameStateManager.manager.IsPlaying) {
            hora += Time.deltaTime * 24f / duracionDia;
            if (hora >= 24f) {
                hora -= 24f;
            }
        }
    }

    public static bool EsDeDia() {
        return hora >= AMANECER && hora < ANOCHECER;
    }

    public static void HacerDeDia() {
        hora = MANANA;
    }

    public static void CambiarHorario(float nuevaHora) {
        hora = nuevaHora;
    }
}
