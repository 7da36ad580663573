/*
 * Loops a timed hand-and-boost animation for a tutorial panel. showTutorial brings the panel in
 * and, half a second later, starts the first cycle; Update then calls handleHandsSwitch every
 * frame while animating. Each cycle flips the two hands at the offsets listed from cycleStartTime,
 * shows the boost panel between boostOnTime and boostOffTime, and starts again once cycleTime has
 * passed. hideTutorial stops the animation and dismisses both panels.
 */
using UnityEngine;
using System.Collections;

public class BoostTutorialPanel : MonoBehaviour {
	
	public TwoStateImage leftHand;
	public TwoStateImage rightHand;
	protected int currentLeftIndex;
	protected int currentRightIndex;
	/// <summary>
	/// Offsets in seconds from the start of a cycle at which the hand image flips. Each entry fires
	/// once per cycle, so the left hand flips at 0.5 s and back at 2.0 s.
	/// </summary>
	protected float[] leftHandStateSwitch = new float[]{0.5f,2.0f};
	protected float[] rightHandStateSwitch = new float[]{0.0f,2.0f};
	protected float cycleStartTime;
	public float cycleTime = 2.75f;
	
	public UIPanel panel;
	
	protected bool animating = false;
	protected bool shown = false;
	
	protected float boostOnTime = 0.5f;
	protected float boostOffTime = 2.0f;
	protected bool boostShown = false;
	public UIPanel boost;
	
	public void showTutorial(){
		panel.BringIn();
		shown = true;
		boost.gameObject.SetActive(false);
		// The boost panel was deactivated just above, so the first cycle begins with it hidden.
		StartCoroutine(scheduledStartMove(0.5f));
		
	}
	System.Collections.IEnumerator scheduledStartMove(float time) {
   	 	
		yield return new WaitForSeconds(time);
  		startCycle();
		animating = true;
	
	}
	
	public bool isShown(){
		return shown;
	}
	
	public void hideTutorial(){
		// Also cancels a pending scheduledStartMove, which would otherwise set animating back to
		// true after the panel is hidden.
		StopAllCoroutines();
		animating = false;
		shown = false;
		panel.Dismiss();
		boost.Dismiss();
		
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
		
		// boostShown limits BringIn and Dismiss to one call each per cycle. With the defaults, the
		// boost is visible from 0.5 s to 2.0 s of each 2.75 s cycle.
		if((Time.time - cycleStartTime) > boostOnTime && 
			(Time.time - cycleStartTime) < boostOffTime &&
			!boostShown) {
			boostShown = true;
			boost.BringIn();
		}
		
		if((Time.time - cycleStartTime) > boostOffTime &&
			boostShown){
			boostShown = false;
			boost.Dismiss();
		}
		
		// The restart resets both indices and re-enables both hands, so every cycle starts from
		// the same images.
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
