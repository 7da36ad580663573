/*
 * Base for objects that travel in a straight line in one of four directions until they pass their
 * destination by a margin. At that point they unregister from their DynamicSpawner, reset and
 * return to the pool. placeItem sets the direction, start and destination, and handleMove advances
 * the object and checks for removal. Subclasses supply the facing and both margins.
 */
using UnityEngine;

public abstract class MovingObject : MonoBehaviour
{
	
	public Direction currentDirection;
	protected Vector3 maxPos;
	protected float speed;
	public float initialSpeed = 1.5f;
	public bool moving;
	
	protected DynamicSpawner spawner;
	/// <summary>
	/// Unit step for the current direction, scaled by speed and frame time in handleMove.
	/// </summary>
	protected Vector3 currentMoveChange = new Vector3 ( 1,0,0);
	
	protected Transform destTransform;
	
	public abstract float getSpawnMargin (); 
	
	public abstract float getRemoveMargin ();
	
	public void setCurrentSpeed ( float val )
	{
		speed = val;
	}
	
	public void placeItem ( Vector3 initialPos, Direction dir, Transform maxP, DynamicSpawner spawn, bool modifInitialPos = true )
	{
		// Keeping the transform lets checkRemove reread its position every frame, so the
		// destination can move.
		destTransform = maxP;
		
		placeItem ( initialPos, dir, maxP.position, spawn, modifInitialPos );
		
		switchAudio();
	}
	
	public void placeItem ( Vector3 initialPos, Direction dir, Vector3 maxP, DynamicSpawner spawn, bool modifInitialPos = true )
	{
		currentDirection = dir;
	
		spawner = spawn;
	
		if ( dir == Direction.LEFT )
		{
			currentMoveChange = new Vector3(-1,0,0);
		}
		else if ( dir == Direction.RIGHT )
		{
			currentMoveChange = new Vector3(1,0,0);
		}
		else if ( dir == Direction.UP )
		{
			currentMoveChange = new Vector3(0,1,0);
		}
		else
		{
			currentMoveChange = new Vector3(0,-1,0);
		}
		
		setWatchInDir(currentDirection);
		
		maxPos = maxP;
		transform.position = initialPos;
		
		if ( modifInitialPos )
		{
			// The start is pushed back against the motion: an item moving LEFT with margin 2
			// starts 2 units to the right of initialPos.
			transform.position -= currentMoveChange*getSpawnMargin();
		}
	
		switchAudio();
	}
	
	protected void switchAudio ()
	{
		// The audio component follows the game manager's sound setting; without a manager it keeps
		// its current state.
		if ( audio != null )
		{
			GameManager gm = GameManager.getGameManager();
			
			if ( gm != null )
			{
				if ( gm.isPlayingSound() )
				{
					audio.enabled = true;
				}
				else
				{
					audio.enabled = false;
				}
			}
		}
	}
	
	protected virtual void clear ()
	{
		speed = initialSpeed;
		moving = false;
		spawner = null;
	}
	
	public void setMoving ( bool flag )
	{
		moving = flag;
	}
	
	public void remove ()
	{
		// Unregistering happens before clear nulls spawner, and this is what lets
		// DynamicSpawner.clear loop until its list is empty.
		if ( spawner != null )
		{
			spawner.remove(this);
		}
	
		clear();
		
		transform.parent = null;
		
		PoolManager.Despawn(gameObject);
	}
	
	public bool isMoving ()
	{
		return moving;
	}
	
	protected abstract void setWatchInDir ( Direction dir );
	
	protected void checkRemove ()
	{
		if ( destTransform != null )
		{
			maxPos = destTransform.position;
		}
		
		// Removal happens once the object passes the destination by the remove margin: moving
		// RIGHT towards x 10 with margin 3, it is removed when x exceeds 13.
		if ( currentDirection == Direction.LEFT )
		{
			if ( transform.position.x < (maxPos.x - getRemoveMargin()) )
			{
				remove();
			}
		}
		else if (currentDirection == Direction.RIGHT )
		{
			if ( transform.position.x > (maxPos.x + getRemoveMargin()) )
			{
				remove();
			}
		}
		else if ( currentDirection == Direction.UP )
		{
			if ( transform.position.y > (maxPos.y + getRemoveMargin()) )
			{
				remove();
			}
		}
		else if ( currentDirection == Direction.DOWN )
		{
			if ( transform.position.y < (maxPos.y - getRemoveMargin()) )
			{
				remove();
			}
		}
	}
	
	public void handleMove ()
	{
		if ( moving )
		{
			transform.position += currentMoveChange*speed*Time.deltaTime;
			checkRemove();
		}	
	} 
}
