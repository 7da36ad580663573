/*
 * Lets the player drag a child transform up and down between minLocalY and maxLocalY while shown,
 * easing it toward the drag target each frame. Awake calls the virtual init, which records the
 * starting position and that serves as the base for focusOn. focusOn jumps straight to a position
 * that puts a given local point in view. show and hide bring in or dismiss the UIPanel on the same
 * object.
 */
using UnityEngine;

public class ScrolledArea : MonoBehaviour {

	protected Vector3 startPressPos;
	protected Vector3 startTransformPos;
	protected Vector3 destPosition;
	public Transform scrolledObject;
	public float minLocalY;
	public float maxLocalY;
	 
	protected float scrollFactor = 2;
	protected float scrollSpeed = 5;

	protected bool shown = false;
	protected UIPanel panel;
	protected Vector3 initialPos;

	void Awake(){
		init();
	}

	protected void handleScrollig(){
		// The press records both the world point under the pointer and the scroll position, and
		// later drag offsets are measured from them.
		if(Input.GetMouseButtonDown(0)){
			startPressPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			startTransformPos = scrolledObject.localPosition;
		}
		else if(Input.GetMouseButton(0)){
			Vector3 dest = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			float vertDelta = dest.y - startPressPos.y;
			// The drag is doubled, so a 0.5-unit pointer move shifts the target by 1 unit. The
			// result is then clamped to keep the target in range.
			float localVertDelta = vertDelta * scrollFactor;
			
			if(startTransformPos.y + localVertDelta > maxLocalY){
				localVertDelta = maxLocalY - startTransformPos.y;
			}
			
			if(startTransformPos.y + localVertDelta < minLocalY){
				localVertDelta = minLocalY - startTransformPos.y;
			}
			
			destPosition = startTransformPos + new Vector3(0, localVertDelta, 0);
			
		}
		// Runs on every shown frame, including after release, so the content keeps easing toward
		// the last target.
		scrolledObject.localPosition = Vector3.Lerp(scrolledObject.localPosition, destPosition, Time.deltaTime * scrollSpeed);
	}

	public void focusOn(Vector3 localPos){
		
		Debug.Log("Initial pos: " + initialPos + " loc " + localPos.y);
		
		// The target offset from initialPos puts localPos 4 units up after scaling. For example,
		// localPos.y 1 at scale 3 gives an offset of 1. The offset is then clamped against the
		// same limits used for dragging.
		float destLocalY = 4 - localPos.y * scrolledObject.localScale.y;
		if(initialPos.y + destLocalY > maxLocalY){
			destLocalY = maxLocalY - initialPos.y;
		}
		
		if(initialPos.y + destLocalY < minLocalY){
			destLocalY = minLocalY - initialPos.y;
		}
		
		scrolledObject.localPosition = new Vector3(scrolledObject.localPosition.x, 
			initialPos.y + destLocalY, scrolledObject.localPosition.z);
		
		// Updating destPosition keeps handleScrollig from easing back to an older target.
		destPosition = scrolledObject.localPosition;
	}

	protected virtual void init(){
		panel = GetComponent<UIPanel>();
		initialPos = scrolledObject.localPosition;
		destPosition = initialPos;
	}

	public void show(){
		shown = true;
		panel.BringIn();
	}
	public void setVisible(bool flag){
		shown = flag;
	}

	public void hide(){
		shown = false;
		panel.Dismiss();
	}

	public UIPanel getPanel(){
		return panel;
	}


	// Update is called once per frame
	protected virtual void Update () {
		if(shown){
			handleScrollig();
		}
		
	}
}
