/*
 * Represents one chopper slot in a selection screen. On Start it asks GameEngine whether
 * chopperIndex is unlocked and shows or hides the disabled overlay to match. buyChopper checks
 * with GameEngine whether the purchase is allowed, performs it, and plays the bought effect at a
 * small random offset, either at once or two seconds later when unlockedByFacebook is set. If the
 * purchase is not allowed, it plays the locked sound instead.
 */
using UnityEngine;
using System.Collections;

public class ChopperCircle : MonoBehaviour {
	
	public int chopperIndex;
	public GameObject circleActive;
	public GameObject circleDisabled;
	
	protected GameEngine gameEngine;
	
	public bool unlockedByFacebook;
	
	// Use this for initialization
	void Start () {
		gameEngine = GameEngine.getInstance();
		setActive(gameEngine.isChopperUnlocked(chopperIndex));
		pan = GetComponent<UIPanel>();
	}
	
	public void buyChopper(){
		showClick();
		
		if(gameEngine.canBuyChopper(chopperIndex)){
			// The offset is at most 0.3 units in x and y, with -0.1 in z, so the effect sits
			// slightly in front of the circle.
			Vector2 randVect = Random.insideUnitCircle * 0.3f;
			Vector3 randDelta = new Vector3(randVect.x, randVect.y, -0.1f);
			gameEngine.performBuyChopper(chopperIndex);
			if(!unlockedByFacebook){
				gameEngine.playBought(transform.position + randDelta);
				setActive(gameEngine.isChopperUnlocked(chopperIndex));
			}
			else{
				StartCoroutine(scheduledShow(2, transform.position + randDelta));
			}
			
		}
		else{
			gameEngine.playLocked();
		}
	}
	
	System.Collections.IEnumerator scheduledShow(float time, Vector3 pos) {
   	 	
		yield return new WaitForSeconds(time);
  		gameEngine.playBought(pos);
			
setActive(gameEngine.isChopperUnlocked(chopperIndex));
	}
	
	public void selectChopper(){
		gameEngine.playSelected();
		showClick();
		gameEngine.selectChopper(chopperIndex);
	}
	
	UIPanel pan;
	/// <summary>
	/// Flashes the panel for 0.05 s as click feedback. Nothing happens if the object has no
	/// UIPanel.
	/// </summary>
	protected void showClick(){
		if(pan != null){
			pan.BringIn();
			StartCoroutine(scheduledHide(pan, 0.05f));
		}
	}
	
	System.Collections.IEnumerator scheduledHide(UIPanel p, float time) {
   	 	
		yield return new WaitForSeconds(time);
  		p.Dismiss();
	}
	
	/// <summary>
	/// Only the disabled overlay is toggled, and only when its current state differs from the one
	/// requested.
	/// </summary>
	protected void setActive(bool flag){
		if(flag){
			if(circleDisabled.activeInHierarchy){
				circleDisabled.SetActive(false);
			}
		}
		else{
			if(!circleDisabled.activeInHierarchy){
				circleDisabled.SetActive(true);
			}
		}
	}
}
