/*
 * Moves an object through a sequence of points: either the path transforms or, with bezier set, a
 * smoothed curve built from them at Start. Each leg is a linear interpolation whose parameter
 * moveTime runs from 0 to 1. When it reaches 1, changeDist picks the next index and setNewMove
 * starts a new leg from the current position. In loop mode the index wraps around; otherwise it
 * bounces between the two ends. With automatic set, Start prepares the first leg and Update drives
 * the motion; otherwise a caller must call setNewMove and then handleMove each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathMovingObject : MonoBehaviour {

	public Transform[] path;

	protected int prevDestPointIndex  = 0;
	public int currentDestPointIndex = 0;
	public bool bezier = false;

	public float speed = 1f;
	public bool loop = true;
//	if false, it goes back to previous position
	protected int currentIndexModifier = 1;
	protected bool moving  = true;

	protected float moveTime;
	protected Vector3 startPosition;
	protected float currentSpeed;
	protected List<Vector3> bezierPoints;

	public bool automatic = true;

	public bool localPos  = false;
	public bool changeDirHorizontal  = false;
	protected float scale = 0.35f;

	public bool resetPosWhenLoop = false;

	public int[] pointIndexesToChangeDir;

	protected Vector3 initialPos;
	protected Vector3 initialScale;

	public void reset (){
		transform.localScale = initialScale;
		transform.localPosition = initialPos;
		currentDestPointIndex = 0;
		prevDestPointIndex = 0;
	}

	public void handleMove () {
		if (moving) {
			// currentSpeed is speed divided by the leg length, so every leg moves at speed units
			// per second. A 4-unit leg at speed 1 takes 4 seconds.
			moveTime += currentSpeed * Time.deltaTime;
			if (!bezier) {
			if (localPos) {
				// With localPos set, the leg runs between the previous and current path points
				// instead of starting from the recorded start position.
				transform.position = Vector3.Lerp (path [prevDestPointIndex].position, path [currentDestPointIndex].position, moveTime);
			} else {
				transform.position = Vector3.Lerp (startPosition, path [currentDestPointIndex].position, moveTime);
			}
			}else {
				transform.position = Vector3.Lerp (startPosition, bezierPoints [currentDestPointIndex], moveTime);
			}
			if (moveTime >= 1) {
				changeDist ();
				setNewMove ();
			}
		}
	}

	protected void changeDist(){
		int arrayCount = (!bezier)? path.Length: bezierPoints.Count;
		prevDestPointIndex = currentDestPointIndex;
		if (loop) {
			if(pointIndexesToChangeDir != null && pointIndexesToChangeDir.Length > 0){
				for(int i = 0; i < pointIndexesToChangeDir.Length; i++){
					if(pointIndexesToChangeDir[i] == currentDestPointIndex){
						transform.localScale = new Vector3  (-transform.localScale.x, transform.localScale.y, transform.localScale.z);
					}
				}
			}
			currentDestPointIndex += currentIndexModifier;
			// With 4 points, index 3 plus 1 wraps to 0.
			currentDestPointIndex %= arrayCount;
			// With resetPosWhenLoop set, a wrap jumps straight to point 0 and aims at the
			// following point at once.
			if(resetPosWhenLoop && currentDestPointIndex == 0){
				if(localPos){
					transform.position = path[currentDestPointIndex].position;
				}else{
				transform.position = path[currentDestPointIndex].position;
				}

				currentDestPointIndex += currentIndexModifier;
				
			}
		} else {
			if (currentIndexModifier > 0) {
				// In bounce mode, with 3 points at index 2 moving forward, 3 >= 3 reverses the
				// step, so the next target is 1.
				if (currentDestPointIndex + currentIndexModifier >= arrayCount) {
					currentIndexModifier *= -1;
					if (changeDirHorizontal) {
						transform.localScale = new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z);
					}
				}
			} else {
				if (currentDestPointIndex + currentIndexModifier < 0) {
					currentIndexModifier *= -1;
					if (changeDirHorizontal) {
						transform.localScale = new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z);
					}
				}

			}
			currentDestPointIndex += currentIndexModifier;

		}
	}

	public void setNewMove () {
		moveTime = 0;
		startPosition = transform.position;
		float distance = 0f;
		if (!bezier) {
				distance = Vector3.Distance (startPosition, path [currentDestPointIndex].position);
		} else {
			distance = Vector3.Distance (startPosition, bezierPoints [currentDestPointIndex]);
		}

		// Zero-length legs are skipped by advancing and recursing until a point at a nonzero
		// distance is found.
		if (distance > 0) {
			currentSpeed = speed / distance;
		} else {
			changeDist ();
			setNewMove ();
		}
	}

	void Start () {

		initialPos = transform.localPosition;
		initialScale = transform.localScale;
		if (automatic) {
			if (bezier) {
				BezierPath bp = new BezierPath ();
				List<Vector3> points = new List<Vector3> ();
				for (int i = 0; i < path.Length; i++) {
					points.Add (path [i].position);
				}
				// The bezier points are built only here, and only when automatic is set.
				bp.Interpolate (points, scale);
				bezierPoints = bp.GetDrawingPoints2 ();
			} 
			prevDestPointIndex = 0;
			setNewMove ();
		}
	}

	// Update is called once per frame
	void Update () {
		if (automatic) {
			handleMove ();
		}
	}
}
