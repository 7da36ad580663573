/*
 * Spins its transform about z at speed degrees per second times speedFactor while moving; Chopper
 * sets both the factor and moving state.
 */
using UnityEngine;

public class RotateRotor : MonoBehaviour {

	/// <summary>
	/// Two full turns per second at speed factor 1.
	/// </summary>
	public float speed = 360 * 2;
	public bool moving = true;
	protected float speedFactor = 1f;

	void Start () {
	}
	
	public void setSpeedFactor(float fact)
	{
		this.speedFactor = fact;
	}

	public void setMoving(bool flag)
	{
		this.moving = flag;
	}

	// Update is called once per frame
	void Update () {
		if(this.moving)
			this.transform.Rotate (new Vector3(0, 0, Time.deltaTime * speed * this.speedFactor));
	}
}
