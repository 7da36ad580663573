using UnityEngine;

/// <summary>
/// Adds nothing to Victim.
/// </summary>
public class Fuel : Victim {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
