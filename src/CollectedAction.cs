/*
 * Base for actions that fire when a score exactly equals pointsForAction; each subclass defines
 * what doneAction does to the level.
 */
using UnityEngine;

public abstract class CollectedAction : MonoBehaviour {
	
	public int pointsForAction;

	public void checkPerformAction(int score, ChopperLevel lev){
        if (score == pointsForAction)
        {
			doneAction(lev);
		}
	}

	protected abstract void doneAction(ChopperLevel lev);
}
