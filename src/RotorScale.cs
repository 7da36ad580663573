/*
 * Fakes a spinning rotor by repeatedly scaling one axis between minScale and maxScale. Update
 * advances scaleTime by speed * speedFactor per second and lerps from startScale to destScale;
 * each time it reaches 1 the target flips between min and max. Chopper drives setMoving and
 * setSpeedFactor, and animation needs the engine's shouldAnimate unless forced.
 */
using UnityEngine;

public class RotorScale : MonoBehaviour {

	public float speed = 5;
	public bool moving = true;

	protected Vector3 startScale;
	protected Vector3 destScale;
	protected float scaleTime;
	protected bool scaleDown = true;
	public float minScale = 0.05f; 
	public float maxScale = 1.2f;
	public bool horizontal = true;

	
	protected bool forcedMoving;
	protected GameEngine gameEngine;
	protected float speedFactor = 1f;

	// Use this for initialization
	void Start () {
		this.startScale = this.transform.localScale;
		this.destScale = this.horizontal ? new Vector3(this.minScale, 1f, 1f) : new Vector3(1f, this.minScale, 1f);

		this.gameEngine = GameEngine.getInstance ();
	}

	public void setMoving(bool flag, bool forced = false)
	{
		this.forcedMoving = forced;

		this.moving = flag;

		if (!this.moving)
		{
			// Stopping snaps the rotor to full maxScale so it looks still and extended.
			this.destScale = this.horizontal ? new Vector3(this.maxScale, 1f, 1f) : new Vector3(1f, this.maxScale, 1f);
			this.transform.localScale = this.destScale;
		}
	}

	public void setSpeedFactor(float fact)
	{
		this.speedFactor = fact;
	}

	// Update is called once per frame
	void Update () {
		// && binds tighter than ||, so forcedMoving animates even when not moving or when
		// shouldAnimate is false.
		if (this.moving && this.gameEngine.shouldAnimate() || this.forcedMoving)
		{
			// With speed 5 and factor 1 each half swing takes 0.2 s, about 12 frames at 60 frames
			// per second.
			this.scaleTime += Time.deltaTime * speed * this.speedFactor;
			this.transform.localScale = Vector3.Lerp(this.startScale, this.destScale, this.scaleTime);

			if (this.scaleTime >= 1f)
			{
				this.scaleTime = 0f;
				this.startScale = this.transform.localScale;
				if (this.scaleDown)
				{
					this.destScale = this.horizontal ? new Vector3(this.maxScale, 1f, 1f) : new Vector3(1f, this.maxScale, 1f);
				}
				else
				{
					this.destScale = this.horizontal ? new Vector3(this.minScale, 1f, 1f) : new Vector3(1f, this.minScale, 1f);
				}
				this.scaleDown = !this.scaleDown;
			}
		}
	}
}
