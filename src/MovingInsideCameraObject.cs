using UnityEngine;

/// <summary>
/// Moves by a fraction of how far relativeObject has moved; moveFactor 0.5 gives half the distance,
/// a parallax effect.
/// </summary>
public class MovingInsideCameraObject : MonoBehaviour
{
	protected Vector3 initialPosition;
	protected Vector3 initialRelativeObjectPosition;
	public Transform relativeObject;
	public float moveFactor = 0.5f;
	
	private void Start ()
	{
		initialPosition = transform.position;
	}
	
	public void setRelativeObject ( Transform tr )
	{
		// The reference position is taken here, so the offset starts at zero from this call.
		relativeObject = tr;
		initialRelativeObjectPosition = relativeObject.position;
	}
	
	private void Update ()
	{
		if ( relativeObject != null )
		{
			transform.position = (relativeObject.transform.position - initialRelativeObjectPosition)*moveFactor + initialPosition;
		}
	}
}
