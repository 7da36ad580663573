// Stand-in for EZGUI's PackedSprite (UI kit): a sprite's tint and size, with no drawing.
using UnityEngine;

public class PackedSprite : MonoBehaviour {
	public Color color = Color.white;
	public float width;
	public float height;

	public void SetColor(Color c) {
		color = c;
	}
}
