/*
 * Flips an object on and off on a timer while the game engine reports it should animate. The first
 * flip waits initialTimeout beyond additionalStartTimeout, and each later flip waits
 * switchTimeout. Subclasses decide what switching means.
 */
using UnityEngine;

public abstract class ObjectSwitcher : MonoBehaviour
{
	public float initialTimeout;
	public float additionalStartTimeout;
	public float switchTimeout = 1f;
	public bool currentlyActive;
	
	protected float lastSwitchTime;
	protected float currentTimeout;
	
	protected GameEngine gameEngine;
	
	protected bool closed;
	
	protected abstract void switchObject ( bool flag );
	
	private void Awake ()
	{
		// Setting the reference time ahead delays the first flip by additionalStartTimeout.
		lastSwitchTime = Time.time + additionalStartTimeout;
		
		currentTimeout = initialTimeout;
		
		if ( currentlyActive )
		{
			switchObject(true);
		}
	}
	
	private void Start ()
	{
		
		gameEngine = GameEngine.getInstance();
		
	}
	
	protected void handleSwitching ()
	{
		if ( Time.time - lastSwitchTime > currentTimeout )
		{
			currentlyActive = !currentlyActive;
			
			switchObject(currentlyActive);
			
			lastSwitchTime = Time.time;
			
			currentTimeout = switchTimeout;
		}
	}
	
	private void Update ()
	{
		// Switching pauses while the engine reports no animation.
		if ( gameEngine.shouldAnimate() )
		{
			handleSwitching();
		}
		else if ( !closed )
		{
			closed = true;
		}
	}
	
}
