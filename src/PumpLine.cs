/*
 * Keeps the object at its starting offset from relativeTransform. It always follows y, follows x
 * only when fixX is false, and holds z at its starting value.
 */
using UnityEngine;

public class PumpLine : MonoBehaviour {

	protected Vector3 initial;
	protected Vector3 initialLoc;
	public Transform relativeTransform;
	protected Vector3 posDelta;

	public bool fixX = true;
	// Use this for initialization
	void Start () {
		initial = transform.position;
		initialLoc = transform.localPosition;
		posDelta = transform.position - relativeTransform.position;
	}

	void Update () {
		Vector3 newPos = relativeTransform.position + posDelta;
		transform.position = new Vector3 (fixX?initial.x:newPos.x, newPos.y, initial.z);
	}
}
