/*
 * Negates the assigned rotor's speed each time doneAction runs, reversing its spin.
 */
using UnityEngine;

public class RotorChangeDirectionAction : CollectedAction {

	public RotateRotor rotor;

	protected override void doneAction(ChopperLevel lev){
		rotor.speed = -rotor.speed;
	}
}
