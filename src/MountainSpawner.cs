/*
 * Returns a uniformly random x between the x positions of leftLoc and rightLoc.
 */
using UnityEngine;

public class MountainSpawner : MonoBehaviour {

	public Transform leftLoc;
	public Transform rightLoc;
	
	public float getRandomXPos (){
		return leftLoc.position.x + Random.value * (rightLoc.position.x - leftLoc.position.x);
	}
	
	

}
