/*
 * Holds the platform-independent part of a two-player real-time race: the sign-in and matchmaking
 * callbacks, the player list and a small binary message protocol. A subclass supplies the
 * transport through sendRawMessageToPeers and fills currentPlayers in initPlayersList. It also
 * calls the protected handle and process methods when its platform reports room events or incoming
 * data. initMultiplayerEngine must run first, because it creates the message buffer and the player
 * list and stores the callbacks. Each outgoing message is a version byte, a one-character header
 * and a payload, and processMessageReceived routes incoming data by header and exact length.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public abstract class GeneralMultiplayerController : MonoBehaviour {

	public MPUpdateListener updateListener;

	protected uint gameVariation;
	/// <summary>
	/// Every outgoing message reuses this one buffer. It is cleared and refilled on each send, so
	/// messages must be built one at a time.
	/// </summary>
	protected List<byte> _updateMessage;
	protected byte _protocolVersion = 0x01;

	// the length of the update message we send
	protected int _updateMessageLength = 16;
	// the length of the final score message we send at the end of a race
	protected int _finishMessageLength = 6;
	protected uint minimumOpponents = 1;
	protected uint maximumOpponents = 1;

	protected Action onSignInSuccess;
	protected Action onSignInFailure;

	protected ActionWithBool onMatchMakeSuccess;
	protected Action onMatchMakeFailure;

	protected ActionWithFloat connectionProgress;

	protected MultiplayerPlayer currentPlayer;

	protected List<MultiplayerPlayer> currentPlayers;
	protected float multiplayerConnectionMaxTimeout = 30;
	protected float connectionStartTime;
	protected bool connecting;

	protected virtual void openInbox (){
			updateListener.notifyInboxOpened();
	}

	/// <summary>
	/// Writing the version byte first keeps the header at index 1, which is where
	/// processMessageReceived reads it.
	/// </summary>
	protected void prepareNewMessage (){
		_updateMessage.Clear();
		_updateMessage.Add(_protocolVersion);
	}

	public virtual void initMultiplayerEngine (MPUpdateListener updateL, ActionWithBool onSuccess, Action onFailure, ActionWithFloat onProgress){
		_updateMessage = new List<byte>(_updateMessageLength);
		onMatchMakeFailure = onFailure;
		onMatchMakeSuccess = onSuccess;
		connectionProgress = onProgress;
		updateListener = updateL;
		currentPlayers = new List <MultiplayerPlayer>();
	}

	public void sendMyUpdate (float posX, float posY, float speed, ChopperState state, int prevCollectedMountain){
		// The index is shifted by one so that -1 fits in the unsigned byte as 0. Values from -1 to
		// 254 survive the round trip, and processUpdateMessage subtracts the one again.
		int mount = (prevCollectedMountain + 1);
		prepareNewMessage ();
		_updateMessage.Add ((byte)'U');
		_updateMessage.AddRange (System.BitConverter.GetBytes (posX));
		_updateMessage.AddRange (System.BitConverter.GetBytes (posY));
		_updateMessage.AddRange (System.BitConverter.GetBytes (speed));
		_updateMessage.Add ((byte)state);
		_updateMessage.Add ((byte)mount);
		
		// ToArray copies the buffer, so the array being sent is not changed when the buffer is
		// cleared for the next message. The result is 16 bytes: version, 'U', posX at offset 2,
		// posY at 6, speed at 10, state at 14 and mountain at 15.
		byte[] messageToSend = _updateMessage.ToArray ();
		sendRawMessageToPeers(messageToSend);
	}

	protected abstract void sendRawMessageToPeers(byte[] message, bool reliable = false);

	public abstract string getMyParticipantId();

	public void signInToMultiplayer (Action onSuccess, Action onFailure){
		onSignInSuccess = onSuccess;
		onSignInFailure = onFailure;
		performSignIn();
	}

	public abstract void performSignIn();

	public void startMatchFromInbox (){
		openInbox ();
	}

	/// <summary>
	/// Only a quick race marks the controller as connecting and records the start time; the
	/// invitation path leaves both unchanged.
	/// </summary>
	public void startMatchMaking (bool quick){
		if (quick) {
						quickRace ();
						connecting = true;
						connectionStartTime = Time.time;
				} else {
						findOpponent ();
				}
	}

	protected abstract void findOpponent ();
	protected abstract void quickRace ();

	public abstract void leaveRoom ();

	public abstract void signOut ();

	public abstract bool IsAuthenticated ();

	protected void processUpdateMessage (string senderId, byte[] data)
	{
		// parse out the values we wrote into the message:
		float recvPosX = BitConverter.ToSingle(data, 2);
		float recvPosY = BitConverter.ToSingle(data, 6);
		float recvSpeed = BitConverter.ToSingle(data, 10);
		byte recvState = data[14];
		byte recvMountain = data[15];
		// Undoes the +1 added by sendMyUpdate, so byte 0 becomes -1.
		int prevCollectedMountain = recvMountain - 1;
		
		if (updateListener != null)
		{
			updateListener.UpdateReceived(
				senderId,
				recvPosX,
				recvPosY,
				recvSpeed, (ChopperState)recvState, prevCollectedMountain);
		}
	}
	
	/// <summary>
	/// Requires at least two players in the list. It returns the id that sorts first in the current
	/// culture.
	/// </summary>
	public string getHostId (){
		if (currentPlayers [0].playerId.CompareTo (currentPlayers [1].playerId) == -1) {
			return currentPlayers[0].playerId;
		} else {
			return currentPlayers[1].playerId;
		}
	}
	
	public MultiplayerPlayer getOpponentData () {
		// Returns the first player whose id differs from this device's participant id, or null
		// when the list holds no such player, for example while it is still empty.
		for (int i = 0; i < currentPlayers.Count; i++) {
			if (currentPlayers [i].playerId != getMyParticipantId ()) {
				return currentPlayers[i];
			}
		}
		return null;
	}
	
	protected void processFinishMessage(string senderId, byte[] data)
	{
		// A finish message is 6 bytes: version, 'F', then the points as a 4-byte float at offset
		// 2.
		float points = BitConverter.ToSingle(data, 2);
		updateListener.PlayerFinished(senderId, points);
	}

	protected void handleRoomConnectionProblem (){
		onMatchMakeFailure();
	}

	protected void handleConnectionTimeout (){
	}

	void Update () {
		handleConnectionTimeout ();
	}

	protected void handleRoomConnected (){
		// The loop below dereferences currentPlayer, so initPlayersList must fill currentPlayers
		// and set currentPlayer first.
		initPlayersList ();
			bool isHosting = false;
			for(int i = 0; i < currentPlayers.Count; i++){
					// The local player hosts if its id sorts before another player's id in ordinal
					// order. With two distinct ids, exactly one side gets true.
					if(currentPlayer.isDifferent (currentPlayers[i]) && currentPlayer.isLower (currentPlayers[i])){
						isHosting = true;
						break;
					}
			}
		if (connecting) {
						connecting = false;
				}
		if(updateListener != null){
			updateListener.onWantPlayMultiplier(isHosting);
		}
	}

	protected abstract void initPlayersList();

	/// <summary>
	/// Confirm and refuse messages are 2 bytes long and sent reliably. The receiver accepts them
	/// only at exactly that length.
	/// </summary>
	public void sendConfirmMessage (){
		prepareNewMessage ();
		_updateMessage.Add ((byte)'C');
		byte[] messageToSend = _updateMessage.ToArray ();
		sendRawMessageToPeers(messageToSend, true);
	}

	public void sendRefuseMessage (){
		prepareNewMessage ();
		_updateMessage.Add ((byte)'R');
		byte[] messageToSend = _updateMessage.ToArray ();
		sendRawMessageToPeers(messageToSend, true);
	}

	protected void startMultiplierGame (bool isHost){
		onMatchMakeSuccess(isHost);
	}

	protected void processConfirmMessage (string senderId){
		Debug.Log ("Has confirmation");
		if(updateListener != null){
			updateListener.onConfirmationReceived();
		}
	}

	protected void processRefuseMessage (string senderId){
		Debug.Log ("Has refuse");

		if(updateListener != null){
			updateListener.onConfirmationRefused();

		}
	}

	protected void processMessageReceived (string senderId, byte[] data)
	{
		// The version byte is not checked.
		char header = (char)data[1];
		
		// A message is silently dropped unless both its header and its total length match. For
		// example, a 'U' message must be exactly 16 bytes.
		if (header == 'U' && data.Length == _updateMessageLength)
		{
			processUpdateMessage(senderId, data);
		}
		else if (header == 'C' && data.Length == 2){
			processConfirmMessage (senderId);
		} else if (header == 'R' && data.Length == 2)
		{
			processRefuseMessage(senderId);
		}
		else if (header == 'F' &&  data.Length == _finishMessageLength)
		{
			processFinishMessage(senderId, data);
		}
	}
}
