/*
 * Builds the screens' GUIStyle objects once, on the first read of Instance, each made by Estilo
 * from a font size, an anchor and a text colour.
 */
using UnityEngine;

/// <summary>
/// The GUI styles the screens share. Made on first use; callers change some of them in place
/// (alignment, colour, font size), so every screen sees the last change.
/// </summary>
public class StyleSet
{
    static StyleSet instance;
    public static StyleSet Instance
    {
        get
        {
            // Only the first read creates the set; every later read returns that same object.
            if (instance == null)
            {
                instance = new StyleSet();
            }
            return instance;
        }
    }

    /// <summary>
    /// These initializers run when the constructor runs, so every style exists before Instance
    /// returns.
    /// </summary>
    public GUIStyle Pestania = Estilo(18, TextAnchor.MiddleCenter, Color.black);
    public GUIStyle boton = Estilo(22, TextAnchor.MiddleCenter, Color.white);
    public GUIStyle botonGrande = Estilo(26, TextAnchor.MiddleCenter, Color.white);
    public GUIStyle botonSeleccionado = Estilo(22, TextAnchor.MiddleCenter, Color.yellow);
    public GUIStyle checkBox = Estilo(18, TextAnchor.MiddleCenter, Color.white);
    public GUIStyle debug = Estilo(14, TextAnchor.UpperLeft, Color.white);
    public GUIStyle loading = Estilo(30, TextAnchor.MiddleCenter, Color.white);
    public GUIStyle lockedTab = Estilo(22, TextAnchor.UpperCenter, Color.white);
    public GUIStyle mapEditor = Estilo(16, TextAnchor.MiddleLeft, Color.white);
    public GUIStyle texto18 = Estilo(18, TextAnchor.MiddleCenter, Color.white);
    public GUIStyle texto22 = Estilo(22, TextAnchor.MiddleCenter, Color.white);
    public GUIStyle textoFlotando = Estilo(20, TextAnchor.MiddleCenter, Color.white);

    /// <summary>
    /// Static because field initializers may not call instance members.
    /// </summary>
    static GUIStyle Estilo(int fontSize, TextAnchor alignment, Color color)
    {
        GUIStyle style = new GUIStyle();
        style.fontSize = fontSize;
        style.alignment = alignment;
        // Only the normal state gets the colour; the other states keep what a new GUIStyle has.
        style.normal.textColor = color;
        return style;
    }
}
