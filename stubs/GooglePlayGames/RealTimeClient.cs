// Stand-in for Google Play Games real-time rooms: plain, no network; a room holds the local player and one opponent the host plays.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer {
	public interface RealTimeMultiplayerListener {
		void OnRoomSetupProgress(float percent);
		void OnRoomConnected(bool success);
		void OnLeftRoom();
		void OnPeersConnected(string[] ids);
		void OnPeersDisconnected(string[] ids);
		void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
	}

	public class Participant {
		public string ParticipantId;
		public string DisplayName;
	}

	public class Invitation { }

	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

	public class RealTimeClient {
		public static string localId = "p_local", opponentId = "p_opponent";
		internal const string localName = "You", opponentName = "Opponent";

		RealTimeMultiplayerListener listener;
		readonly List<Participant> connected = new List<Participant>();

		public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener l) { connect(l); }

		public void CreateWithInvitationScreen(uint min, uint max, uint variant, RealTimeMultiplayerListener l) { connect(l); }

		public void AcceptFromInbox(RealTimeMultiplayerListener l) { connect(l); }

		/// <summary>The room connects 1.5 s of game time later (a coroutine on the listener).</summary>
		void connect(RealTimeMultiplayerListener l) {
			// Here the listener must be a MonoBehaviour to run the delay, which the library does
			// not require.
			listener = l;
			((MonoBehaviour)l).StartCoroutine(connectLater(l));
		}

		IEnumerator connectLater(RealTimeMultiplayerListener l) {
			// The opponent always joins after this fixed wait, while real matchmaking waits on the
			// network and can give OnRoomConnected(false).
			yield return new WaitForSeconds(1.5f);
			if (listener != l) yield break;
			connected.Clear();
			connected.Add(GetSelf());
			connected.Add(new Participant { ParticipantId = opponentId, DisplayName = opponentName });
			l.OnRoomSetupProgress(20);
			l.OnPeersConnected(new string[] { opponentId });
			l.OnRoomConnected(true);
		}

		public void SendMessageToAll(bool reliable, byte[] data) {
			// Only logs the bytes as hex, so nothing reaches another device, unlike the real call.
			Debug.Log("Sent " + BitConverter.ToString(data).Replace("-", ""));
		}

		public void LeaveRoom() {
			connected.Clear();
			RealTimeMultiplayerListener l = listener;
			listener = null;
			l?.OnLeftRoom();
		}

		public List<Participant> GetConnectedParticipants() { return new List<Participant>(connected); }

		public Participant GetSelf() { return new Participant { ParticipantId = localId, DisplayName = localName }; }

		/// <summary>Host only: a message from the opponent.</summary>
		public void receive(byte[] data) {
			listener?.OnRealTimeMessageReceived(true, opponentId, data);
		}

		/// <summary>Host only: an invitation from the opponent.</summary>
		public void invite() {
			PlayGamesPlatform.Instance.invitationDelegate?.Invoke(new Invitation(), false);
		}

		/// <summary>Host only: the opponent leaves the room.</summary>
		public void opponentLeaves() {
			connected.RemoveAll(p => p.ParticipantId == opponentId);
			listener?.OnPeersDisconnected(new string[] { opponentId });
		}
	}
}
