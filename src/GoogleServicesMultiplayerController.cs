using UnityEngine;
using System;

/// <summary>
/// Implements the multiplayer controller on Google Play room callbacks.
/// </summary>
public class GoogleServicesMultiplayerController : GeneralMultiplayerController {

	public GoogleServicesMultiplayerController (){
	}

	protected override void findOpponent (){
	}
	
	protected override void quickRace () {
	}

	public override string getMyParticipantId()
	{
		return string.Empty;
	}


	protected override void initPlayersList (){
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
	}

	public override void initMultiplayerEngine (MPUpdateListener updateL, ActionWithBool onSuccess, Action onFailure, ActionWithFloat onProgress){
		base.initMultiplayerEngine (updateL, onSuccess, onFailure, onProgress);
		bool active = true;
		Debug.Log ("Activating Google Play services");
		if (active) {
		}
	}
	
	
	private void ShowMPStatus(string message)
	{
		Debug.Log(message);
	}

	protected override void sendRawMessageToPeers(byte[] message, bool reliable = false)
	{
	}

	public override void performSignIn()
	{
	}

	public override void signOut (){
	}

	public override bool IsAuthenticated (){
		return false;
	}

	public void TrySilentSignIn(){
	}

	protected override void openInbox (){

		base.openInbox ();
	}

	public void OnRoomSetupProgress(float percent)
	{
		ShowMPStatus("We are " + percent + "% done with setup");
		// connectionProgress is set only by initMultiplayerEngine, so it must be called before any
		// progress callback arrives.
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
		// Clears connecting on failure as well, since handleRoomConnected runs only on success.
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
		// The isReliable flag is ignored, so reliable and unreliable messages are handled the same
		// way.
		processMessageReceived (senderId, data);
	}

}
