using UnityEngine;
using System.Collections.Generic;

/// <summary>Keeps despawned copies per prefab and hands them out again.</summary>
public static class PoolManager {

	static Dictionary<GameObject, Stack<GameObject>> despawned = new Dictionary<GameObject, Stack<GameObject>>();
	static Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

	/// <summary>Reuses a despawned copy not destroyed since, else instantiates one.</summary>
	public static GameObject Spawn (GameObject prefab){
		Stack<GameObject> pool;
		if (despawned.TryGetValue (prefab, out pool)) {
			while (pool.Count > 0) {
				GameObject go = pool.Pop ();
				if (go != null) {
					go.SetActive (true);
					return go;
				}
				prefabOf.Remove (go);
			}
		}
		GameObject copy = (GameObject)Object.Instantiate (prefab);
		prefabOf [copy] = prefab;
		return copy;
	}

	/// <summary>A copy made by Spawn is kept for the next Spawn of its prefab.</summary>
	public static void Despawn (GameObject go){
		go.SetActive (false);
		GameObject prefab;
		if (prefabOf.TryGetValue (go, out prefab)) {
			if (!despawned.ContainsKey (prefab)) {
				despawned [prefab] = new Stack<GameObject> ();
			}
			despawned [prefab].Push (go);
		}
	}
}
