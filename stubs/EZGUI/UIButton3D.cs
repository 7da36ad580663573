// Stand-in for EZGUI's UIButton3D (UI kit): a button that calls its value-changed delegates when pressed.
using UnityEngine;

public class UIButton3D : MonoBehaviour, IUIObject {
	protected EZValueChangedDelegate changed;

	public void AddValueChangedDelegate(EZValueChangedDelegate del) {
		changed += del;
	}

	/// <summary>For the host only: a tap on the button.</summary>
	public void Press() {
		if (changed != null) {
			changed(this);
		}
	}
}
