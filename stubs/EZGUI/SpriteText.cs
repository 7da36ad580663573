// Stand-in for EZGUI's SpriteText (UI kit): a text label; the host prints its Text.
using UnityEngine;

public class SpriteText : MonoBehaviour {
	public string Text = string.Empty;
}
