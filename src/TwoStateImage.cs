/*
 * Shows one of two child objects, enabled or disabled, and tracks the choice in the enabled field.
 * show brings in the UIPanel if there is one.
 */
using UnityEngine;

public class TwoStateImage : MonoBehaviour {

	public GameObject enabledObject;
	public GameObject disabledObject;
	
	public bool enabled;
	protected UIPanel pan;
	
	// Use this for initialization
	void Start () {
		pan = GetComponent<UIPanel>();
	}
	
	public void show(){
		if(pan != null){
			pan.BringIn();
		}
	}
	
	public void switchImage(){
		setEnabled(!enabled);
	}
	
	public bool isEnabled(){
		// Reads the object's hierarchy state, which can differ from the enabled field when a
		// parent is inactive.
		return enabledObject.activeInHierarchy;
	}
	
	public void setEnabled(bool flag){
		enabled = flag;
		if(flag){
			enabledObject.SetActive(true);
			disabledObject.SetActive(false);
		}
		else{
			enabledObject.SetActive(false);
			disabledObject.SetActive(true);
		}
	}
}
