/*
 * Once startMove is called, the camera climbs each frame at a speed that eases toward
 * currentDestSpeed. While it would stay below the tracked transform, it is also pulled up toward
 * that transform's height. resetCamera restores the position and speed captured in Start.
 */
using UnityEngine;

/// <summary>Rises at an eased speed once started, and eases up toward the tracked transform above it.</summary>
public class CameraMoving : MonoBehaviour {

	public float currentDestSpeed = 1f;
	public float speedChangeSpeed = 1f;
	public float followSpeed = 1f;

	protected float currentMoveSpeed;
	protected Transform trackedChopper;
	protected Vector3 initialPos;
	protected float initialSpeed;
	protected bool moving;

	protected void Start (){
		initialPos = transform.position;
		initialSpeed = currentDestSpeed;
	}

	public void startMove (Transform tracked){
		trackedChopper = tracked;
		moving = true;
	}

	public void setSpeed (float speed){
		currentDestSpeed = speed;
	}

	public void stop (){
		moving = false;
	}

	public void resetCamera (){
		stop ();
		transform.position = initialPos;
		currentMoveSpeed = 0f;
		// Restores the destination speed captured in Start, so setSpeed changes do not carry into
		// the next run.
		currentDestSpeed = initialSpeed;
	}

	protected void Update (){
		if (moving) {
			handleMove ();
		}
	}

	protected virtual void handleMove (){
		// Lerp factor Time.deltaTime * speedChangeSpeed: at 60 fps with factor 1, the speed closes
		// about 1/60 of the gap each frame.
		currentMoveSpeed = Mathf.Lerp (currentMoveSpeed, currentDestSpeed, Time.deltaTime * speedChangeSpeed);
		Vector3 moveChange = Vector3.up * Time.deltaTime * currentMoveSpeed;
		// Catch-up applies only while the next step would still leave the camera below the tracked
		// y. It lerps toward that height, keeping the start x and z, and the climb step is then
		// added on top.
		if (transform.position.y + moveChange.y < trackedChopper.position.y) {
			transform.position = Vector3.Lerp (transform.position, new Vector3 (initialPos.x, trackedChopper.position.y, initialPos.z), Time.deltaTime * followSpeed);
		}
		transform.position += moveChange;
	}
}
