/// <summary>
/// Mode of play: level chapters, an endless run or a multiplayer race.
/// </summary>
public enum GameType {
	CHAPTER, ENDLESS, MULTIPLAYER
}
