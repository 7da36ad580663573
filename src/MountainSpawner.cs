using UnityEngine;

public class MountainSpawner : MonoBehaviour {

	public Transform leftLoc;
	public Transform rightLoc;
	
	/// <summary>
	/// Returns a uniformly random X between leftLoc and rightLoc.
	/// </summary>
	public float getRandomXPos (){
		Vector3 location = leftLoc.position;
		return location.x + Random.value * (rightLoc.position.x - leftLoc.position.x);
	}
	
	

}
