// Stand-in for Google Play Games (sign-in, leaderboards, achievements): plain, no network; the local player signs in, reports are logged.
using System;
using UnityEngine;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames {
	public class PlayGamesPlatform {
		bool authenticated;
		internal InvitationReceivedDelegate invitationDelegate;

		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public static PlayGamesPlatform Activate() {
			Debug.Log("Google Play Games activated");
			return Instance;
		}

		public RealTimeClient RealTime { get; } = new RealTimeClient();

		/// <summary>
		/// Sign-in succeeds at once here, with no UI, while the real call contacts Google and can
		/// fail or be cancelled.
		/// </summary>
		public void Authenticate(Action<bool> callback, bool silent) {
			authenticated = true;
			Debug.Log("Signed in as " + RealTimeClient.localName);
			callback?.Invoke(true);
		}

		public bool IsAuthenticated() { return authenticated; }

		public void SignOut() {
			authenticated = false;
			Debug.Log("Signed out");
		}

		public void ReportScore(long score, string board, Action<bool> callback) {
			Debug.Log("ReportScore " + board + " " + score);
			callback?.Invoke(authenticated);
		}

		public void ReportProgress(string achievementId, double progress, Action<bool> callback) {
			Debug.Log("ReportProgress " + achievementId + " " + progress);
			callback?.Invoke(authenticated);
		}

		public void ShowLeaderboardUI(string boardId) { Debug.Log("ShowLeaderboardUI " + boardId); }

		public void ShowAchievementsUI() { Debug.Log("ShowAchievementsUI"); }

		public void RegisterInvitationDelegate(InvitationReceivedDelegate d) { invitationDelegate = d; }
	}
}
