/*
 * Copies relativeTransform's world position onto this object every frame and logs the object's
 * name each frame.
 */
using UnityEngine;

public class PlaceObject : MonoBehaviour
{
    public Transform relativeTransform;

    private void Start()
    {
        
    }

    private void Update()
    {
        Debug.Log(this.gameObject.name);
        this.transform.position = relativeTransform.position;
    }
}
