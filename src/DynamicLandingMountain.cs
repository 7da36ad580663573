/*
 * A mountain type carrying the landing that becomes an endless level's destination.
 */
using UnityEngine;

public class DynamicLandingMountain : DynamicMountain
{
    public Landing landing;

    public DynamicLandingMountain()
    {

    }
}
