/*
 * Rises at a speed that eases towards currentDestSpeed. When the next position would fall below
 * the tracked chopper, the object is first pulled towards the chopper's height, keeping its
 * initial x and z, and the upward step is then added in the same frame.
 */
using UnityEngine;

public class MovingWater : CameraMoving
{
	protected override void handleMove ()
	{
		currentMoveSpeed = Mathf.Lerp(currentMoveSpeed,currentDestSpeed,Time.deltaTime*speedChangeSpeed);
		
		Vector3 moveChange = Vector3.up*Time.deltaTime*currentMoveSpeed;
		
		Vector3 nextpos = transform.position + moveChange;
		
		if ( nextpos.y < this.trackedChopper.position.y )
		{
			transform.position = Vector3.Lerp(transform.position, new Vector3 ( initialPos.x, 
									this.trackedChopper.position.y, initialPos.z), Time.deltaTime*followSpeed );
		}
		
		
		transform.position += moveChange;
	}
}
