/*
 * Drives a collectible figure through two timed phases, both advanced from Update. setCollected
 * flies it toward a target while shrinking it to zero. handleDied spawns an explosion and makes it
 * sink and spin. Either phase ends in clear, which returns the object to the pool when it has a
 * mountain and destroys it otherwise. While neither phase runs, handleScale holds the scale
 * captured at Start or in init.
 */
using UnityEngine;

public class Victim : MonoBehaviour {

	public int points = 1;

	protected DynamicMountain mountain;
	protected bool alwaysTop = true;
	protected Landing customLanding;

	protected bool died;
	public GameObject explosionPrefab;
	
	protected bool collecting;
	protected float initialCollectingSpeed = 8f;
	protected float collectingSpeed = 5f;
	
	/// <summary>
	/// This counter is shared by both phases. It is a 0 to 1 interpolation parameter while
	/// collecting and elapsed seconds while sinking, and it resets to 0 when either phase starts.
	/// </summary>
	protected float startCollectingTime;
	protected Vector3 startPosition;
	protected Vector3 destPosition;
	protected Vector3 splashDelta = new Vector3 (0,-0.2f,0);

	protected Vector3 startScale;
	protected Vector3 destScale;
	
	protected Transform destTransform;

	public AudioClip splashClip;

	protected bool sinking;
	protected float sinkSpeed = 1f;
	protected float sinkRotateSpeed = 90;
	protected float sinkingTime = 5;
	protected float sign;

	protected Vector3 initialScale;
	
	
	public void init (DynamicMountain m){
		mountain = m;
		// Replaces the field default of 5, so collecting runs at speed 8 and takes about an eighth
		// of a second.
		collectingSpeed = initialCollectingSpeed;
		initialScale = transform.localScale;

	}
	// Use this for initialization
	void Start () {
		initialScale = transform.localScale;
	}
	
	public DynamicMountain getMountain (){
		return mountain;
	}
	
	public void handleDied (){
		died = true;
		GameObject toDestroy = Instantiate(explosionPrefab) as GameObject;
		toDestroy.transform.position = transform.position + splashDelta;

		if(audio != null && splashClip != null){
				audio.clip = splashClip;
				audio.Play();
			}
		// A random spin factor with a magnitude from 0.5 to 1.5 and a random sign; the second
		// Random.value is a separate draw.
		sign = (Random.value > 0.5f)?0.5f + Random.value:-0.5f - Random.value;
		startCollectingTime = 0;
			sinking = true;
	}
	
	public virtual void clear (){
		died = false;
		if (mountain != null) {
			mountain.handleVictimCleared (this);
			transform.parent = null;
			startCollectingTime = 0;
			// Pooled objects are reset to unit scale and no rotation before despawning.
			transform.localScale = new Vector3 (1, 1, 1);
			transform.rotation = Quaternion.identity;
			collecting = false;
			sinking = false;
			PoolManager.Despawn (gameObject);
		} else {
			Destroy (gameObject);
		}
		collectingSpeed = initialCollectingSpeed;
	}
	
	public virtual bool canBeCollected (Chopper chop){
		return !collecting;
	}
	
	protected void handleCollecting (){
		if (collecting) {
			if(destTransform != null){
				// The target is re-read each frame, so a moving collector is still reached. The
				// same 0.01 z offset is used here and in setCollected.
				destPosition = destTransform.position + new Vector3(0, 0, 0.01f);
			}
			startCollectingTime += Time.deltaTime * collectingSpeed;
			transform.position = Vector3.Lerp (startPosition, destPosition, startCollectingTime);
			transform.localScale = Vector3.Lerp (startScale, destScale, startCollectingTime);
			if (startCollectingTime >= 1) {
					collecting = false;
					clear ();
			}
		}
	}
	// Update is called once per frame
	void Update () {
		handleScale ();
		handleCollecting ();
		handleSinking ();
	}

	protected void handleScale (){
		if (!sinking && !collecting) {
						transform.localScale = initialScale;
				}
		}
	
	protected void handleSinking (){
		if (sinking) {
						startCollectingTime += Time.deltaTime;
						transform.position -= Vector3.up * Time.deltaTime * sinkSpeed;
						transform.Rotate (0, 0, Time.deltaTime * sinkRotateSpeed * sign);
						if (startCollectingTime >= sinkingTime) {
								sinking = false;
								clear ();
						}
		}
	}
	
	public virtual void setCollected (Chopper chop){
		setCollected (chop.transform);
	}
	
	protected void setCollected (Transform tr){
		destTransform = tr;

		collecting = true;
		// Keeps its own x and y but takes the target's z, so the interpolation runs at the
		// target's depth.
		startPosition = new Vector3 (transform.position.x, transform.position.y, tr.position.z);
		destPosition = destTransform.position + new Vector3(0, 0, 0.01f);
		startCollectingTime = 0;
		startScale = transform.localScale;
		
		// Detached so that a former parent's movement does not shift the world-space
		// interpolation.
		transform.parent = null;
		destScale = Vector3.zero;
	}
	
	public bool canBeCollected (){
		return !collecting && !sinking && gameObject.activeInHierarchy;
	}
	
	public Landing getCustomLanding (){
		return customLanding;
	}
	
	public bool hasCustomLanding (){
		return customLanding != null;
	}
}
