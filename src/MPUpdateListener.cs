/// <summary>Receives what the multiplayer controller hears from the room.</summary>
public interface MPUpdateListener {
	/// <summary>
	/// One update from participantId: position, speed, ChopperState and lastOpponentCollected.
	/// </summary>
	void UpdateReceived(string participantId, float posX, float posY, float speed, ChopperState state, int lastOpponentCollected);
	void onConfirmationReceived();
	void onConfirmationRefused();
	/// <summary>
	/// senderId reports finishing with finalTime.
	/// </summary>
	void PlayerFinished(string senderId, float finalTime);
	void onWantPlayMultiplier(bool host);
	void LeftRoomConfirmed();
	void PlayerLeftRoom(string participantId);
	void notifyInboxOpened();
	void notifyInvitationReceived(bool shouldAccept);
}
