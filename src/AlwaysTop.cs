using UnityEngine;

/// <summary>
/// Resets world rotation every frame so the object stays upright while its parent turns.
/// </summary>
public class AlwaysTop : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.rotation = Quaternion.identity;
	}
}
