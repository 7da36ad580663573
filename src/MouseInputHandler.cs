/*
 * Turns screen presses into left or right input according to which half of the screen they fall
 * on. When multitouch is enabled, Update rebuilds pressed and held flags from all touches each
 * frame. From then on, directionHold and directionPressed answer from those flags; otherwise they
 * read mouse button 0. directionReleased reads the mouse button in either case.
 */
using UnityEngine;

public class MouseInputHandler : InputHandler {

	protected enum State {LEFT_PRESSED, RIGHT_PRESSED, LEFT_HOLD, RIGHT_HOLD, NONE};


	protected int currentFingerId = -1;

	protected int widthHalf;

	protected bool multitouch;

	protected bool leftHold;
	protected bool rightHold;

	protected bool leftPressed;
	protected bool rightPressed;

	protected State currentState;

	// Use this for initialization
	void Start () {
		// The half width is taken once at Start, so onLeft keeps using the width from that moment.
		widthHalf = Screen.width / 2;
	}
	
	// Update is called once per frame
	void Update () {
		handleMultitouch ();
	}

	protected bool onLeft (float pos){
		// Only x strictly below half the width counts as left; with a width of 1080, x = 540 is on
		// the right.
		return pos < widthHalf;
	}

	protected void handleMultitouch (){
		if (Input.multiTouchEnabled) {
						multitouch = true;
						// The flags are cleared every frame. A touch reports pressed only in the
						// frame it began and held while it moves or rests; ended touches set
						// nothing.
						leftHold = rightHold = leftPressed = rightPressed = false;
						if (Input.touchCount == 0) {
								currentState = State.NONE;
						}

						for (int i = 0; i < Input.touchCount; i++) {
								if(Input.touches[i].phase == TouchPhase.Began){
									currentFingerId = Input.touches [i].fingerId;
										if (onLeft (Input.touches [i].position.x)) {
												leftPressed = true;
										} else {
												rightPressed = true;
										}
								
								} else if(Input.touches[i].phase == TouchPhase.Moved || Input.touches[i].phase == TouchPhase.Stationary){
										if (onLeft (Input.touches [i].position.x)) {
												leftHold = true;

										} else {
												rightHold = true;
										}
								}
						}
		}
	}

	public override bool directionHold(Direction dir){
			if(multitouch){
				return (dir == Direction.LEFT && leftHold) || (dir == Direction.RIGHT && rightHold);
			}

		if (Input.GetMouseButton (0)) {
						switch (dir) {
						case Direction.LEFT:
								return onLeft (Input.mousePosition.x);
						case Direction.RIGHT:
								return !onLeft (Input.mousePosition.x);
						}
				}
				return false;
		}
		
		public override bool directionPressed(Direction dir){
			if(multitouch){
				// A new touch counts as pressed only when no other touch is being held on the same
				// side.
				return (dir == Direction.LEFT && leftPressed && !leftHold) || (dir == Direction.RIGHT && rightPressed && !rightHold);
			}

		if (Input.GetMouseButtonDown (0)) {
						switch (dir) {
						case Direction.LEFT:
								return onLeft (Input.mousePosition.x);
						case Direction.RIGHT:
								return !onLeft (Input.mousePosition.x);
						}
				}
				return false;
		}
		
		public override bool directionReleased(Direction dir){
				if (Input.GetMouseButtonUp (0)) {
						switch (dir) {
						case Direction.LEFT:
								return onLeft (Input.mousePosition.x);
						case Direction.RIGHT:
								return !onLeft (Input.mousePosition.x);
						}
				}
				return false;
		}
}
