/*
 * Base for the victim proximity indicator, tracking only whether the light is shown; subclasses
 * add the visuals.
 */
using UnityEngine;


public abstract class LightObject : MonoBehaviour
{
    protected bool lightShown;

    public virtual void showLight()
    {
        this.lightShown = true;
    }

    public virtual void hideLight()
    {
        this.lightShown = false;
    }

    public bool isVisible()
    {
        return this.lightShown;
    }
}
