/*
 * Draws one texture in the GUI while the main camera is enabled, placing it by a rectangle
 * measured up from the bottom edge.
 */
using UnityEngine;


public class MostrarImagen : MonoBehaviour {   
	public Texture	imagen;
	public Rect		posicion;
	public int	ordenDibujo;
		
	// Use this for initialization
	void Start () {
	
	}
		
	void OnGUI () {
		if(Camera.main.enabled == true){
			GameSetup.RedimensionarGUI();
			Rect auxposi = posicion;
			// Flips y to count from the top: with ResolutionY 480, y 10 and height 50, the top
			// edge lands at 420.
			auxposi.y =  GameSetup.ResolutionY - auxposi.y - auxposi.height;
			GUI.depth = ordenDibujo;
			GUI.DrawTexture(auxposi, imagen);
	    }           
    }
}
