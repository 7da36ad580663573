/// <summary>
/// Level kind stored with the current level; NORMAL is its only value.
/// </summary>
public enum LevelType {
	NORMAL
}
