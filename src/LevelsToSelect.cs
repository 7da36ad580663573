/*
 * Builds and drives a scrollable level map. addButton creates one SelectLevelButton per level,
 * normal levels first; handleNormalInited then records where the expert buttons begin, and
 * handleInitiationEnd sets the scroll limits from the last button. Buttons are indexed in creation
 * order, so a non-NORMAL level sits at its number plus firstExpertButtonIndex. setChopper parents
 * the chopper model under the map, places the flying marker beside the current level and, if the
 * destination differs, animates stars, the unlock and a delayed flight, then scrolls to the
 * current button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelsToSelect : ScrolledArea {

	public GameObject singleButtonPrefab;
	public Transform[] sides;
	protected int currentSideIndex;
	protected Vector3 currentPosition;

	protected Transform lastElement;

	protected Vector3 nextButtonDelta = new Vector3(0,1,0);
	protected float lastElementYMargin = 6.3f;
	
	public Transform mapChopperParent;
	protected GameObject currentChopper;
	
	public MoveLocal flyingObject;
	
	protected int backgroundMask;
	protected int listBackgroundLayer = 13;
	protected int firstExpertButtonIndex;


	public Transform[] levelsPositions;
	protected List<SelectLevelButton> buttons;

	protected Vector3 placeChopperDelta = new Vector3(-0.4f, 0.4f, -0.5f);
	protected Vector3 placeChopperDeltaLeft = new Vector3(0.4f, 0.4f, -0.5f);

	protected float animateTimeout = 0.5f;

	protected Vector3 prevPosition;

	protected override void init(){
		setScale();
		base.init();
		destPosition = scrolledObject.localPosition;
		// A mask with only bit 13 set: 1 << 13 = 8192.
		backgroundMask = 1 << listBackgroundLayer;
		currentPosition = sides[currentSideIndex].position;
		buttons = new List<SelectLevelButton>();
	}

	protected void setScale(){
		float aspect = (float)Screen.width / Screen.height;
		
		Debug.Log("Aspect: " + aspect);
		// Scale grows with the aspect ratio. For a 1920x1080 screen the aspect is about 1.778, so
		// the scale is about 3.16. X and y are scaled equally and z stays 1.
		float scale = 1.7777778f * aspect;
		
		Debug.Log("Scale set: " + scale);
		scrolledObject.localScale = new Vector3(scale, scale , 1);
	}

	public void setChopper(GameObject chopper, int currentLevel, int destLevel){
		flyingObject.setWatchLeft(false);
		
		currentChopper = chopper;
		currentChopper.transform.position = mapChopperParent.position;
		currentChopper.transform.parent = mapChopperParent;
		
		GameManager.SetLayerRecursively(currentChopper, GameEngine.UI_LAYER);
		
		bool leftMove = false;
		
		Vector3 delta = placeChopperDelta;
		
		//If next button is placed left from actual - need to flip chopper
		if(currentLevel < buttons.Count - 1){
			Vector3 nextLocalPos = buttons[currentLevel+1].transform.localPosition;
			if(nextLocalPos.x < buttons[currentLevel].transform.localPosition.x){
				leftMove = true;
				delta = placeChopperDeltaLeft;
			}
		}
		flyingObject.setWatchLeft(leftMove);
		
		// The marker is placed with the same offset it will later fly with, so it sits beside the
		// button on the side it faces.
		flyingObject.transform.localPosition = buttons[currentLevel].transform.localPosition + delta;
		
		// With animateTimeout at 0.5, the current level's stars animate from 0.5 s, the flight
		// starts at 0.5 s and the destination's unlock plays at 1.7 s.
		if(destLevel != currentLevel){
			buttons[currentLevel].animateStars(animateTimeout);
			buttons[destLevel].animateUnlocked(animateTimeout + 1.2f);
			StartCoroutine(scheduledFlyTo(animateTimeout, buttons[destLevel].transform.localPosition + delta));
		}
		// The view focuses on the current button, not the destination.
		focusOn(buttons[currentLevel].transform.localPosition);

	}
	public void animateTo(int destLevel){
		Vector3 destPos = buttons[destLevel].transform.localPosition;
		Debug.Log("DP: " + destPos);
		Vector3 delta = placeChopperDelta;
		// Uses the left offset when the destination lies left of the marker. The flight is skipped
		// when the marker is already within 0.2 units of the target, for example when called for
		// the level it already sits at.
		if(destPos.x < flyingObject.transform.localPosition.x){
			delta = placeChopperDeltaLeft;
		}
		destPos = destPos + delta;
		float distance = Vector3.Distance(destPos, flyingObject.transform.localPosition) ;
		Debug.Log("Distance " + distance + " " + destPos + " " + flyingObject.transform.localPosition);
		if( distance > 0.2f){
			flyingObject.flyTo(destPos);
		}
	}

	System.Collections.IEnumerator scheduledFlyTo(float time, Vector3 destPosition) {
   	 	
		yield return new WaitForSeconds(time);
  		flyingObject.flyTo(destPosition);
	}

	public void addButton(GameEngine gameEngine, int number, LevelType type, bool unlocked, int stars){
		GameObject button = (GameObject)Object.Instantiate(singleButtonPrefab);
		// The first levelsPositions.Length buttons take fixed anchors. Each later button goes 1.3
		// units above the previous one, so with 10 anchors, button 10 sits 1.3 units above button
		// 9.
		Vector3 pos = number < levelsPositions.Length ? levelsPositions[number].position : prevPosition + new Vector3(0,1.3f,0);
		button.transform.position = pos;
		prevPosition = pos;
		// The parent cycles through sides in turn, so with two sides the buttons alternate between
		// the two parents.
		button.transform.parent = sides[currentSideIndex].parent;
		currentPosition += nextButtonDelta;
		currentSideIndex = (currentSideIndex + 1 ) % sides.Length;
		
		SelectLevelButton levelButton = button.GetComponent<SelectLevelButton>();
		levelButton.init(gameEngine, type, number, unlocked, stars);
		buttons.Add(levelButton);

	}

	public void updateStarsForButton(int number, LevelType type, bool unlocked, int stars){
		// For example, with 20 normal buttons, expert level 3 maps to index 23.
		int index = type == LevelType.NORMAL ? number : number + firstExpertButtonIndex;
		buttons[index].updateUnlockedState(unlocked, stars);
	}

	public void enableNextLevel(int number, LevelType type){
		int index = type == LevelType.NORMAL ? number : number + firstExpertButtonIndex;
		// Nothing happens for the last button. Otherwise the next index may belong to the other
		// type: the last normal level unlocks the first expert button.
		if(index < buttons.Count - 1){
			buttons[index+1].setUnlocked();
		}
	}

	public void handleNormalInited(){

		// Must run after the last normal button is added and before any expert one, because the
		// count at this point becomes the offset for expert indices. With an empty list, the index
		// Count-1 below is out of range.
		firstExpertButtonIndex = buttons.Count;

		currentPosition =  new Vector3(scrolledObject.position.x, buttons[buttons.Count-1].transform.position.y, buttons[buttons.Count-1].transform.position.z)
			+ nextButtonDelta;
		currentPosition += 2 * nextButtonDelta;
	}

	public void handleInitiationEnd(){
		// maxLocalY is the current scroll position. minLocalY lets the list scroll down until the
		// last button sits 6.3 units above the scrolled object's origin: a last button 10 units up
		// gives minLocalY = maxLocalY - 3.7. If the last button is within 6.3 units, no scroll
		// range is left.
		lastElement = buttons[buttons.Count-1].transform;
		maxLocalY = scrolledObject.localPosition.y;
		
		Vector3 pos = lastElement.position;
		float maxY = pos.y - scrolledObject.position.y;
		if(maxY > lastElementYMargin){
			minLocalY = maxLocalY - (maxY - lastElementYMargin);
		}
		else{
			minLocalY = scrolledObject.localPosition.y;
		}
	}

}
