/*
 * One level button on the map. init stores the engine, type and id, labels the button with id + 1,
 * registers onPressed with the UIButton3D, and sets the locked state and stars. Pressing an
 * unlocked button asks the engine to open that level; pressing a locked one plays the locked
 * sound. animateStars and animateUnlocked hide the current visuals and reveal them again through
 * scheduled panel transitions.
 */
using UnityEngine;
using System.Collections;

public class SelectLevelButton : MonoBehaviour {

	protected GameEngine gameEngine;
	
	public int buttonId;
	public GameObject unlockedObject;
	public GameObject lockedObject;
	public UIButton3D button;
	
	protected LevelType type;
	
	protected bool unlocked;
	
	public SpriteText buttonLabel;
	public TwoStateImage[] stars;

	protected UIPanel pan;

	public void init(GameEngine en, LevelType t, int id, bool un, int stars){
		buttonId = id;
		buttonLabel.Text = "" + (id + 1);
		gameEngine = en;
		type = t;
		button.AddValueChangedDelegate(onPressed);
		updateUnlockedState(un, stars);

		pan = GetComponent<UIPanel>();
	}

	public void setUnlocked(){
		unlocked = true;
		unlockedObject.SetActive(true);
		lockedObject.SetActive(false);
	}

	public void animateStars(float time){
		float currentTime = time;
		float delta = 0.2f;

		// Only stars that are currently enabled are animated, each 0.2 s after the previous one:
		// two enabled stars at time 0.5 appear at 0.5 s and 0.7 s.
		for(int i=0; i <stars.Length; i++){
			if(stars[i].isEnabled()){
				stars[i].setEnabled(false);
				StartCoroutine(scheduledPanelShowHide(true, stars[i].enabledObject.GetComponent<UIPanel>(), currentTime));
				currentTime += delta;
			}
		}
	}

	public void animateUnlocked(float time){
		if(unlocked){
			// The lock is shown again and then dismissed after the delay, so the unlock plays as
			// the lock going away.
			lockedObject.SetActive(true);
			UIPanel unlockPanel = lockedObject.GetComponent<UIPanel>();
			StartCoroutine(scheduledPanelShowHide(false, unlockPanel, time));
		}
	}

	System.Collections.IEnumerator scheduledPanelShowHide(bool show, UIPanel pan, float time) {

		yield return new WaitForSeconds(time);
		if(show){
			if(!pan.gameObject.activeInHierarchy){
				pan.gameObject.SetActive(true);
			}
			pan.BringIn();
		}
		else{
			pan.Dismiss();
		}
	}

	public void updateUnlockedState(bool un, int starsL){
		
		unlocked = un;
		if(unlocked){
			unlockedObject.SetActive(true);
			lockedObject.SetActive(false);
			
			// Enables the first starsL stars. Values above stars.Length enable all of them; zero
			// or less enables none.
			for(int i=0; i< stars.Length; i++){
				
				if(i< starsL){
					stars[i].setEnabled(true);
				}
				else{
					stars[i].setEnabled(false);
				}
			}
		}
		else{
			unlockedObject.SetActive(false);
			lockedObject.SetActive(true);
			
		}
		
	}
	
	public void onPressed(IUIObject obj){
		pan.BringIn();
		if(unlocked){
			gameEngine.onLevelPressed(buttonId, type);
		}
		else{
			gameEngine.playLocked();
		}
	}
}
