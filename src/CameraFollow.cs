using UnityEngine;

/// <summary>Moves the camera's y toward the followed point, between its start height and a max.</summary>
public class CameraFollow : MonoBehaviour {

	public float followSpeed = 5f;

	protected Vector3 defaultPos;
	protected float destY;

	void Start (){
		defaultPos = transform.position;
		destY = defaultPos.y;
	}

	public void follow (Vector3 target, float maxHeight){
		destY = Mathf.Clamp (target.y, defaultPos.y, maxHeight);
	}

	public void setFollowDefaultPosition (){
		destY = defaultPos.y;
		transform.position = defaultPos;
	}

	void Update (){
		Vector3 pos = transform.position;
		transform.position = new Vector3 (pos.x, Mathf.Lerp (pos.y, destY, Time.deltaTime * followSpeed), pos.z);
	}
}
