/*
 * Abstract contract for special obstacle emitters. Subclasses decide when to trigger from points,
 * mountain count or play time, and whether to act as a dynamic mountain or emit on their own.
 * startPreparation raises a preparing flag that subclasses clear, and the other hooks default to
 * doing nothing.
 */
using UnityEngine;

public abstract class SpecialObstacleEmiter : MonoBehaviour
{
	protected bool preparing;
	
	public abstract bool shouldUseObstacleEmitter ( int points, int mountainsGenerated, float playTime );
	
	public abstract bool useAsDynamicMountain ();
	
	public abstract DynamicMountain getDynamicMountainPrefab ();
	
	public abstract void emittObstacle ();
	
	public virtual void clear ()
	{
	}
	
	public virtual void startPreparation ()
	{
		preparing = true;
	}
	
	public bool isPreparing ()
	{
		return preparing;
	}
	
	public virtual bool shouldBeRemoved ()
	{
		return false;
	}
	
	public virtual void handleMountainGenerated ()
	{
	}
	
	public virtual void handleEmitter ()
	{
	}

}
