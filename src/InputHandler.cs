/*
 * Abstract per-player source of input for two directions. anythingPressed is true on any frame
 * where either direction was just pressed.
 */
using UnityEngine;

public abstract class InputHandler : MonoBehaviour {

	public int playerId;
	
	public abstract bool directionPressed(Direction dir);
	public abstract bool directionHold(Direction dir);
	public abstract bool directionReleased(Direction dir);
	
	public virtual bool anythingPressed(){
		return directionPressed(Direction.LEFT) || directionPressed(Direction.RIGHT);
	}

}
