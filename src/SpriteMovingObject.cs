/*
 * A moving object drawn as a sprite. It faces its direction by mirroring the model's x scale, and
 * uses the sprite's width, or its height when not horizontal, as both the spawn and the removal
 * margin.
 */
using UnityEngine;

public class SpriteMovingObject : MovingObject
{
	
	public Transform model;
	public PackedSprite sprite;
	public bool horizontal = true;

	protected override void setWatchInDir (Direction dir)
	{
		if ( dir == Direction.LEFT )
		{
			// Scale 1 faces LEFT; every other direction mirrors the model.
			model.localScale = new Vector3(1,1,1);
		}
		else
		{
			model.localScale = new Vector3(-1,1,1);
		}
	}
	
	public override float getRemoveMargin ()
	{
		return horizontal ? Mathf.Abs (sprite.width) : Mathf.Abs(sprite.height);
	}
	
	public override float getSpawnMargin ()
	{
		return getRemoveMargin();
	}
	
	protected override void clear ()
	{
		base.clear ();
	}
}
