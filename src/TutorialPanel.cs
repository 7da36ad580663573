/*
 * Loops a hand animation beside a path-following object for a tutorial. showTutorial brings the
 * panel in and, half a second later, resets the mover, gives it a new move, starts the first cycle
 * and switches the mover to automatic. On every frame while animating, the two hands flip at their
 * listed offsets, and the cycle restarts after cycleTime seconds.
 */
using UnityEngine;
using System.Collections;

public class TutorialPanel : MonoBehaviour {
	
	public TwoStateImage leftHand;
	public TwoStateImage rightHand;
	public PathMovingObject movingObject;
	protected int currentLeftIndex;
	protected int currentRightIndex;
	protected float[] leftHandStateSwitch = new float[]{1.0f,2.0f};
	/// <summary>
	/// The right hand flips four times per cycle, at 0, 1, 2.9 and 3.1 s, so it ends each cycle
	/// showing its starting image.
	/// </summary>
	protected float[] rightHandStateSwitch = new float[]{0.0f,1.0f, 2.9f, 3.1f};
	protected float cycleStartTime;
	public float cycleTime = 4.0f;
	
	public UIPanel panel;
	
	protected bool animating = false;
	protected bool shown = false;
	
	public void showTutorial(){
		panel.BringIn();
		shown = true;
		StartCoroutine(scheduledStartMove(0.5f));
		
	}
	System.Collections.IEnumerator scheduledStartMove(float time) {
   	 	
		yield return new WaitForSeconds(time);
		movingObject.reset();
		movingObject.setNewMove();
  		startCycle();
		movingObject.automatic = true;
		animating = true;
	
	}
	
	public bool isShown(){
		return shown;
	}
	
	public void hideTutorial(){
		// Also cancels a pending scheduledStartMove, which would otherwise set automatic back to
		// true.
		StopAllCoroutines();
		movingObject.automatic = false;
		animating = false;
		shown = false;
		panel.Dismiss();
		
	}
	
	protected void handleHandsSwitch(){
		
		if(currentLeftIndex < leftHandStateSwitch.Length && 
			(Time.time - cycleStartTime) > leftHandStateSwitch[currentLeftIndex]){
			currentLeftIndex++;
			leftHand.switchImage();
		}
		
		if(currentRightIndex < rightHandStateSwitch.Length && 
			(Time.time - cycleStartTime) > rightHandStateSwitch[currentRightIndex]){
			currentRightIndex++;
			rightHand.switchImage();
		}
		
		if((Time.time - cycleStartTime) > cycleTime){
			startCycle();
		}

	}
	
	private void startCycle(){
		cycleStartTime = Time.time;
		currentLeftIndex = 0;
		currentRightIndex = 0;
		leftHand.setEnabled(true);
		rightHand.setEnabled(true);
	}
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(animating){
			handleHandsSwitch();
		}
	}
}
