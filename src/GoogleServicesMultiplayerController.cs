/*
 * Implements the multiplayer controller on Google Play Games real-time multiplayer. The
 * quick-game, invitation-screen and inbox calls pass this object as the room listener. The
 * platform then calls OnRoomSetupProgress, OnRoomConnected, the peer callbacks and
 * OnRealTimeMessageReceived on it, and these hand off to the base class handlers and parser.
 * initMultiplayerEngine runs the base setup, then activates the platform and registers the
 * invitation delegate.
 */
using UnityEngine;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;

public class GoogleServicesMultiplayerController : GeneralMultiplayerController, RealTimeMultiplayerListener {

	public GoogleServicesMultiplayerController (){
	}

	protected override void findOpponent (){
		PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(minimumOpponents, maximumOpponents, gameVariation, this);
	}
	
	protected override void quickRace () {
		PlayGamesPlatform.Instance.RealTime.CreateQuickGame(minimumOpponents, maximumOpponents, gameVariation, this);
	}

	public override string getMyParticipantId()
	{
		return PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId;
	}


	protected override void initPlayersList (){
		currentPlayers.Clear();
		// The list is rebuilt from the connected participants on each call. currentPlayer changes
		// only when a participant's id equals this device's id; otherwise it keeps its previous
		// value.
		foreach (Participant participant in PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants()) {
			MultiplayerPlayer player = new MultiplayerPlayer(participant.DisplayName, participant.ParticipantId);
			currentPlayers.Add(player);
			if (player.playerId == getMyParticipantId()) {
				currentPlayer = player;
			}
		}
	}

	public void OnLeftRoom()
	{
		ShowMPStatus("We have left the room.");
		if (updateListener != null)
		{
			updateListener.LeftRoomConfirmed();
		}
	}

	public override void leaveRoom (){
		PlayGamesPlatform.Instance.RealTime.LeaveRoom();
	}

	public override void initMultiplayerEngine (MPUpdateListener updateL, ActionWithBool onSuccess, Action onFailure, ActionWithFloat onProgress){
		base.initMultiplayerEngine (updateL, onSuccess, onFailure, onProgress);
		Debug.Log ("Activating Google Play services");
		PlayGamesPlatform.Activate();
		// Only the auto-accept flag reaches the listener, not the invitation itself.
		// updateListener is read when an invitation arrives, not at registration.
		PlayGamesPlatform.Instance.RegisterInvitationDelegate((invitation, shouldAutoAccept) => updateListener.notifyInvitationReceived(shouldAutoAccept));
	}
	
	
	private void ShowMPStatus(string message)
	{
		Debug.Log(message);
	}

	protected override void sendRawMessageToPeers(byte[] message, bool reliable = false)
	{
		// The reliable flag passes straight through, so position updates go unreliably and confirm
		// or refuse messages go reliably.
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, message);
	}

	public override void performSignIn()
	{
		// The false second argument asks for interactive sign-in, while TrySilentSignIn passes
		// true. Both callbacks stored by signInToMultiplayer must be non-null.
		PlayGamesPlatform.Instance.Authenticate((bool success) => {
			if (success) {
				onSignInSuccess();
			} else {
				onSignInFailure();
			}
		}, false);
	}

	public override void signOut (){
		PlayGamesPlatform.Instance.SignOut();
	}

	public override bool IsAuthenticated (){
		return PlayGamesPlatform.Instance.IsAuthenticated();
	}

	public void TrySilentSignIn(){
		PlayGamesPlatform.Instance.Authenticate((bool success) => ShowMPStatus("Silent sign-in: " + success), true);
	}

	protected override void openInbox (){
		// The room accepted from the inbox reports back to this object; the listener is told the
		// inbox opened only after that call.
		PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(this);
		base.openInbox ();
	}

	public void OnRoomSetupProgress(float percent)
	{
		ShowMPStatus("We are " + percent + "% done with setup");
		// Requires the non-null progress callback passed to initMultiplayerEngine.
		connectionProgress(percent);
	}
	
	public void OnRoomConnected(bool success)
	{
		if(success)
		{
			ShowMPStatus("We are connected to the room! I would probably start our game now.");

			handleRoomConnected ();
		}
		else
		{
			handleRoomConnectionProblem ();
		}
		// Cleared after both outcomes, so a failed connection also ends the connecting state.
		connecting = false;
	}
	
	public void OnPeersConnected(string[] participantIds)
	{
		foreach (string participantId in participantIds)
		{
			ShowMPStatus("Player " + participantId + " has joined.");
		}
	}
	
	public void OnPeersDisconnected(string[] participantIds)
	{
		foreach (string participantId in participantIds)
		{
			ShowMPStatus("Player " + participantId + " has left.");
			if(updateListener != null){
				updateListener.PlayerLeftRoom(participantId);
			}
		}
	}
	
	public void OnRealTimeMessageReceived (bool isReliable, string senderId, byte[] data)
	{
		// The reliability flag is ignored; parsing depends only on the header and the length.
		processMessageReceived (senderId, data);
	}

}
