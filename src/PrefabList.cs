/*
 * Loads prefabs from Resources by name and caches them, so later requests for a name skip loading,
 * even when the first load returned null.
 */
using UnityEngine;
using System.Collections.Generic;

public static class PrefabList {

	static Dictionary<string,GameObject> prefabs = new Dictionary<string, GameObject>();

	public static GameObject Load(string name){
		if(prefabs.ContainsKey(name)){
			return prefabs[name];
		} 
		else {
			GameObject prefab = (GameObject)Resources.Load(name);
			prefabs.Add(name, prefab);
			return prefab;
		}
	}
};
