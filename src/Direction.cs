/// <summary>
/// Four movement directions, plus NONE for no direction.
/// </summary>
public enum Direction {
	LEFT, RIGHT, UP, DOWN, NONE
}
