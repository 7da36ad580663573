/// <summary>
/// Names the two player colours; RED comes first, with value 0.
/// </summary>
public enum PlayerColor {
	RED, BLUE
}
