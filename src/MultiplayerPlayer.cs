using UnityEngine;

public class MultiplayerPlayer {

	public string playerName;
	public string playerId;

	public MultiplayerPlayer (string name, string id){
		playerName = name;
		playerId = id;
	}

	/// <summary>
	/// Also true when the other player is null. playerId must not be null, or this throws.
	/// </summary>
	public bool isDifferent (MultiplayerPlayer playa){
		return !playerId.Equals (playa != null ? playa.playerId : null);
	}

	public bool isLower (MultiplayerPlayer playa){
		// Ordinal comparison, the same on every device. The player with the lower id acts as host.
		return string.CompareOrdinal (playerId, playa.playerId) < 0;
	}
}
