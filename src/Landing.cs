/*
 * Holds a chopper spawn point and an active flag set by showHiglight, plus a fixed upward offset
 * of 0.7 units.
 */
using UnityEngine;

public class Landing : MonoBehaviour {

	public Transform chopperSpawnPoint;

	protected Vector3 higlightDiff = new Vector3(0,0.7f,0);
	protected bool activeLanding = false;

	public bool isActive(){
	   return activeLanding;
	}

	public Vector3 getHiglightDiff(){
		return higlightDiff;
	}

	public void showHiglight(bool flag){
		activeLanding = flag;
	}

}
