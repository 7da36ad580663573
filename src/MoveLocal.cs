/*
 * Moves the object in local space from its current position to a target set by flyTo,
 * interpolating linearly over 1/flySpeed seconds. It also mirrors the object on x to face left or
 * right.
 */
using UnityEngine;

public class MoveLocal : MonoBehaviour {

	protected Vector3 localDest;
	protected Vector3 localStart;
	public float flySpeed = 1.0f;
	protected bool flying = false;
	protected float flyTime = 0.0f;
	
	// Use this for initialization
	void Start () {
	}
	
	public void setWatchLeft(bool left){
		Debug.Log("Watch left: " + left);
		if(!left){
			transform.localScale = new Vector3(1,1,1);
		}
		else{
			transform.localScale = new Vector3(-1,1,1);
		}
	}
	
	public void flyTo(Vector3 pos){
		localDest = pos;
		flyTime = 0.0f;
		localStart = transform.localPosition;
		flying = true;
		// Flips the object to face the direction of travel; an equal x counts as left.
		if(pos.x >transform.localPosition.x ){
			transform.localScale = new Vector3(1,1,1);
		}
		else{
			transform.localScale = new Vector3(-1,1,1);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(flying){
			// flyTime is the interpolation fraction. The last step may pass 1, which Vector3.Lerp
			// clamps, so the object ends exactly at localDest.
			if(flyTime < 1.0f){
				flyTime += Time.deltaTime * flySpeed;
				transform.localPosition = Vector3.Lerp(localStart, localDest, flyTime );
			}
			else{
				flying = false;
			}
		}
	}
}
