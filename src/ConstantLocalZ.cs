/*
 * Keeps this object's local z fixed at its starting value every frame while x and y change freely.
 */
using UnityEngine;

public class ConstantLocalZ : MonoBehaviour
{
    protected float localZ;

    private void Start()
    {
        localZ = this.transform.localPosition.z;
    }

    private void Update()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, localZ);
    }
}
