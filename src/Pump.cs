/*
 * Swings toRotateTransform about z between minZRot and maxZRot at rotateSpeed degrees per second,
 * pausing waitTimeout seconds at each limit before reversing.
 */
using UnityEngine;

public class Pump : MonoBehaviour {

	public Transform toRotateTransform;
	public float rotateSpeed = 90;

	public float minZRot;
	public float maxZRot;

	protected GameEngine gameEngine;

	protected Vector3 initialRotation;

	public bool rotateUp;

	protected bool waiting;
	protected float waitingStart;
	public float waitTimeout = 1;

	public float initialTimeout = 0;

	// Use this for initialization
	void Start () {
		gameEngine = GameEngine.getInstance ();
		initialRotation = transform.eulerAngles;
		if (initialTimeout > 0) {
			// Backdates the wait so it ends once Time.time passes initialTimeout. With
			// initialTimeout 3 and waitTimeout 1, waitingStart is 2 and motion begins after time
			// 3.
			waitingStart = initialTimeout - waitTimeout;
			waiting = true;

		}
	}

	void Update(){
		if (waiting) {
			if(Time.time - waitingStart > waitTimeout){
				waiting = false;
			}
		} else {
			float rotateStep = rotateSpeed * Time.deltaTime;
			if(!rotateUp){
				rotateStep = -rotateStep;
			}
			toRotateTransform.Rotate(new Vector3(0, 0, rotateStep));
			if(rotateUp){
				// Maps euler z from 0..360 to -180..180 so that negative limits compare correctly;
				// 350 becomes -10.
				float currZ = toRotateTransform.eulerAngles.z>=180?toRotateTransform.eulerAngles.z-360:toRotateTransform.eulerAngles.z;
				if(currZ >= maxZRot){
					// Snaps to the limit, taking x and y from this object's own rotation at Start.
					toRotateTransform.eulerAngles = new Vector3(initialRotation.x, initialRotation.y, maxZRot);
					waitingStart = Time.time;
					waiting = true;
					rotateUp = false;
				}
			} else {
				float currZ = toRotateTransform.eulerAngles.z>=180?toRotateTransform.eulerAngles.z-360:toRotateTransform.eulerAngles.z;
				if(currZ <= minZRot){
					toRotateTransform.eulerAngles = new Vector3(initialRotation.x, initialRotation.y, minZRot);
					waitingStart = Time.time;
					waiting = true;
					rotateUp = true;
				}
			}
		}
	}
}
