/*
 * Bobs the object up and down around its starting local position, moving at flySpeed units per
 * second up to maxDelta above or below, then reversing.
 */
using UnityEngine;

public class MapChopper : MonoBehaviour {

	protected Vector3 maxLocalPos;
	protected Vector3 minLocalPos;
	public float maxDelta = 0.2f;
	public float flySpeed = 0.5f;
	protected bool flyUp = true;
	protected bool flying = true;

	// Use this for initialization
	void Start () {
		// The bounds are captured once at Start, so a later change of local position does not move
		// them.
		maxLocalPos = transform.localPosition + new Vector3(0, maxDelta,0);
		minLocalPos = transform.localPosition - new Vector3(0, maxDelta, 0);
	}
	
	// Update is called once per frame
	void Update () {
		if(flying){
			if(flyUp){
				Vector3 pos = transform.localPosition;
				if(pos.y < maxLocalPos.y){
					transform.localPosition += Vector3.up * Time.deltaTime * flySpeed;
				}
				else{
					flyUp = false;
				}
			}
			else{
				if(transform.localPosition.y > minLocalPos.y){
					transform.localPosition -= Vector3.up * Time.deltaTime * flySpeed;
				}
				else{
					flyUp = true;
				}
			}
		}
	}
}
