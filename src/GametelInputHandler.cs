/*
 * Maps one player's left and right input to three keyboard keys plus three Gametel buttons per
 * side: A, H, J and buttons 2, 4, 5 for left, and D, L, K and buttons 3, 9, 10 for right. Each
 * check ORs all six sources, so any one of them counts.
 */
using UnityEngine;

public class GametelInputHandler :InputHandler
{
	
	/// <summary>
	/// Hold is true on every frame a key is down, Pressed only on the frame it goes down, and Up
	/// only on the frame it is released.
	/// </summary>
	protected bool leftHold(){	
		return Input.GetKey (KeyCode.A) || Input.GetKey(KeyCode.H) || Input.GetKey (KeyCode.J) || Gametel.GetKey(2) || Gametel.GetKey(4) || Gametel.GetKey(5);
	}

	protected bool leftPressed(){
		return Input.GetKeyDown (KeyCode.A) || Input.GetKeyDown(KeyCode.H) || Input.GetKeyDown(KeyCode.J) ||Gametel.GetKeyDown(2) || Gametel.GetKeyDown(4) || Gametel.GetKeyDown(5);
		}
	
	protected bool rightHold(){
		return Input.GetKey (KeyCode.D) || Input.GetKey(KeyCode.L) || Input.GetKey(KeyCode.K) || Gametel.GetKey(3) || Gametel.GetKey(9) || Gametel.GetKey(10);
		}

	protected bool rightPressed(){
		return Input.GetKeyDown (KeyCode.D) || Input.GetKeyDown(KeyCode.L) || Input.GetKeyDown(KeyCode.K) || Gametel.GetKeyDown(3) || Gametel.GetKeyDown(9) || Gametel.GetKeyDown(10);
		}

	protected bool leftUp(){
		return Input.GetKeyUp (KeyCode.A) || Input.GetKeyUp(KeyCode.H) || Input.GetKeyUp(KeyCode.J) || Gametel.GetKeyUp(2) || Gametel.GetKeyUp(4) || Gametel.GetKeyUp(5);
		}

	protected bool rightUp(){
		return Input.GetKeyUp (KeyCode.D) || Input.GetKeyUp(KeyCode.L) || Input.GetKeyUp(KeyCode.K) || Gametel.GetKeyUp(3) || Gametel.GetKeyUp(9) || Gametel.GetKeyUp(10);
		}

	/// <summary>
	/// Any value other than Direction.LEFT is treated as right.
	/// </summary>
	public override bool directionHold (Direction dir)
	{
		return dir == Direction.LEFT ? leftHold() : rightHold ();
	}

	public override bool directionPressed (Direction dir)
	{
		return dir == Direction.LEFT ? leftPressed() : rightPressed ();
	}

	public override bool directionReleased (Direction dir)
	{
		return dir == Direction.LEFT ? leftUp() : rightUp ();
	}

		
}
