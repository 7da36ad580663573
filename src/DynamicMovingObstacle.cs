/*
 * A mountain whose MovingObject is placed and set moving by startItem; init only defers to the
 * base.
 */
using UnityEngine;

public class DynamicMovingObstacle : DynamicMountain
{
    public MovingObject mobject;

    public DynamicMovingObstacle()
    {
        
    }

    public override void init(ChopperLevel l, MountainContainer cont)
    {
        base.init(l, cont);
    }

    public void startItem(Vector3 startPos, Direction dir, Vector3 destPos)
    {
        this.mobject.placeItem(startPos, dir, destPos, null, true);
        mobject.setMoving(true);
    }
}
