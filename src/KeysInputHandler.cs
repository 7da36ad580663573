/*
 * Reads two configurable keys, the arrow keys by default, as the left and right directions. Any
 * direction other than LEFT maps to rightKey.
 */
using UnityEngine;

public class KeysInputHandler : InputHandler
{
	
	public KeyCode leftKey = KeyCode.LeftArrow;
	public KeyCode rightKey = KeyCode.RightArrow;
	

	public override bool directionHold (Direction dir)
	{
		return dir == Direction.LEFT ? Input.GetKey(leftKey) : Input.GetKey(rightKey);
	}

	public override bool directionPressed (Direction dir)
	{
		return dir == Direction.LEFT ? Input.GetKeyDown(leftKey) : Input.GetKeyDown(rightKey);
	}

	public override bool directionReleased (Direction dir)
	{
		return dir == Direction.LEFT ? Input.GetKeyUp(leftKey) : Input.GetKeyUp(rightKey);
	}

}
