// Stand-in for EZGUI's UIPanel (UI kit): BringIn shows the panel's object, Dismiss hides it, with no transitions.
using UnityEngine;

public class UIPanel : MonoBehaviour {
	public void BringIn() {
		gameObject.SetActive(true);
	}

	public void Dismiss() {
		gameObject.SetActive(false);
	}
}
