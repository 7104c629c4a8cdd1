/*
 * Forwards analytics to an Android Java class that is created on first use and then reused.
 * CargoMapa reports the milliseconds since cargar, which callers must set first, labelled with the
 * world size; EnviarPantalla reports a screen name.
 */
using UnityEngine;

public static class Analitycs
{
    public static System.DateTime cargar;
    public static void CargoMapa(){
		long x = (long)(System.DateTime.Now - cargar).TotalMilliseconds;
		if (jc == null) {
			jc = new AndroidJavaClass("com.game.LoadLibraries");
		}
		jc.CallStatic("EnviarTimingUnity","Tiempo que cargo el mundo ("+WorldGenerator.SizeX+","+WorldGenerator.SizeZ+")",x,"Timers","Timers");
	}
    private static AndroidJavaClass jc;
    public static void EnviarPantalla(string pantalla){
		if (jc == null) {
			jc = new AndroidJavaClass("com.game.LoadLibraries");
		}

		jc.CallStatic("EnviarPantallaUnity",pantalla);
	}
}
