/*
 * Plays online races by feeding the host incoming room messages as hex and reading outgoing ones
 * from its Sent lines, then checks the countdown, placement, updates, finishing and leaving.
 * update builds the 16-byte opponent update: 1 and 'U', then x, y and a speed of 1 as floats, then
 * the state byte and the mountain index plus 1. race joins a quick race, confirms on both sides
 * and waits out the countdown. Recorder replaces the controller's listener to show which calls a
 * raw message produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using Xunit;

/// <summary>The online race through the Google Play Games stand-in, then the message rules.</summary>
public class OnlineTests
{
	const string connect = "click GameEngine playMultiplayer", quick = "click GameEngine quickRace", confirm = "click GameEngine confirmMultiplayer";
	/// <summary>
	/// The opponent's confirmation as it arrives; the local one sent by confirm is checked as the
	/// bytes 1 and 'C'.
	/// </summary>
	const string theirConfirm = "receive 0143";

	/// <summary>The opponent's update: position, speed 1, state, mountain index + 1.</summary>
	static string update(float x, float y, ChopperState state, int mountain)
	{
		// Mountain -1 becomes byte 0, so only indexes -1 to 254 fit in the byte. BitConverter
		// writes the floats in the machine's byte order.
		byte[] m = new byte[] { 1, (byte)'U' }.Concat(BitConverter.GetBytes(x)).Concat(BitConverter.GetBytes(y))
			.Concat(BitConverter.GetBytes(1f)).Concat(new byte[] { (byte)state, (byte)(mountain + 1) }).ToArray();
		return "receive " + Convert.ToHexString(m);
	}

	static List<byte[]> sent(string output)
	{
		// Each Sent line's hex is turned back into bytes, in output order.
		return Regex.Matches(output, @"Sent ([0-9A-F]+)").Select(m => Convert.FromHexString(m.Groups[1].Value)).ToList();
	}

	/// <summary>Signs in, confirms a quick race on both sides and waits for GO!.</summary>
	static void race(TestHost t)
	{
		// The 1.6 s wait reaches the opponent's question before confirming, and the 3.1 s wait
		// covers the countdown to GO!.
		t.run(connect, quick, "wait 1.6", confirm, theirConfirm, "wait 3.1");
		Assert.Equal(GameState.PLAYING, t.state);
	}

	static Chopper opponent(TestHost t) { return (Chopper)Host.get(t.engine, "opponentChopper"); }

	[Fact]
	public void signingInShowsTheRaceChoices()
	{
		using (TestHost t = new TestHost())
		{
			string o = t.run(connect, "screen");
			Assert.Contains("Signed in to multiplayer!", o);
			Assert.Contains("multiplayerPanel: multiplayerLabel \"CONNECTED\", multiplayerButtons", o);
			Assert.Equal(GameState.MULTIPLAYER_CONNECTION, t.state);
		}
	}

	/// <summary>
	/// In the findOpponent row the opponent confirms first. In the other two rows the local side
	/// confirms first and shows the waiting label until the opponent's confirmation arrives. Either
	/// way exactly one 'C' message is sent and the count goes 3, 2, 1, GO!. The local red chopper
	/// starts on the left at -5, and the blue opponent starts at 5 as a half-transparent ghost.
	/// </summary>
	[Theory]
	[InlineData("quickRace", false)]
	[InlineData("findOpponent", true)]
	[InlineData("openInbox", false)]
	public void eachWayToARoomLeadsThroughBothConfirmationsToTheCountedRace(string method, bool theirsFirst)
	{
		using (TestHost t = new TestHost())
		{
			t.run(connect, "click GameEngine " + method, "wait 1.4");
			Assert.Equal(GameState.MULTIPLAYER_CONNECTION, t.state);
			Assert.Contains("questionLabel \"  Opponent WANTS TO RACE\"", t.run("wait 0.2", "screen"));
			if (theirsFirst)
				t.run(theirConfirm);
			string o = t.run(confirm);
			Assert.Equal(new byte[] { 1, (byte)'C' }, sent(o).Single());
			if (!theirsFirst)
			{
				Assert.Equal("WAITING FOR OPPONENT...", t.engine.guiController.infoLabel.Text);
				t.run(theirConfirm);
			}
			Assert.Equal(GameState.COUNTING, t.state);
			Assert.IsType<OnlineTwoPlayerMultiplayer>(Host.get(t.engine, "currentLevel"));
			// Each wait runs in order and the label is read after it: at once, after 1.5 s, then
			// after each further second.
			string[] counts = new[] { "wait 0", "wait 1.5", "wait 1", "wait 1" }.Select(w => { t.run(w); return t.engine.guiController.countingLabel.Text; }).ToArray();
			Assert.Equal(new[] { "3", "2", "1", "GO!" }, counts);
			Assert.Equal(GameState.PLAYING, t.state);
			string screen = t.run("screen");
			Assert.Contains("chopper raceRed(Clone) (-5.00, -2.60) LANDED_RIGHT\n", screen);
			Assert.Contains("chopper raceBlue(Clone) (5.00, -2.60) LANDED_LEFT ghost", screen);
			Assert.Equal(0.5f, opponent(t).model.GetComponent<PackedSprite>().color.a);
		}
	}

	/// <summary>
	/// The local chopper sends 10 to 13 updates a second, each in update's 16-byte layout. An
	/// update at mountain -1 places the opponent within 0.05 of (2, 0.5) without scoring. Reaching
	/// mountain 0 gives them 1/1: they finish, stop moving and ignore the later position. Otherwise
	/// flying right and landing wins, sends mountain byte 1, and saves one multiplayer win.
	/// </summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void theFirstToTheTargetVictimFinishes(bool opponentFirst)
	{
		using (TestHost t = new TestHost())
		{
			race(t);
			List<byte[]> periodic = sent(t.run("wait 1"));
			Assert.InRange(periodic.Count, 10, 13);
			Assert.All(periodic, m => Assert.Equal(16, m.Length));
			t.run(update(2, 0.5f, ChopperState.FLY_LEFT, -1), "wait 1");
			Assert.True(Vector3.Distance(new Vector3(2, 0.5f, 0), opponent(t).transform.position) < 0.05f);
			Assert.Equal("OPPONENT 0/1", t.engine.guiController.resultsOpponentLabel.Text);
			if (opponentFirst)
			{
				t.run(update(0, -0.7f, ChopperState.FALL_LEFT, 0), update(-3, 0, ChopperState.FLY_LEFT, 0), "wait 1");
				Assert.Equal("OPPONENT 1/1", t.engine.guiController.resultsOpponentLabel.Text);
				Assert.Equal("OPPONENT FINISHED", t.engine.guiController.levelTitleHintLabel.Text);
				Assert.False(opponent(t).canMove());
				Assert.True(opponent(t).transform.position.x > 1.9f);
				Assert.Equal(GameState.PLAYING, t.state);
			}
			else
			{
				byte[] turn = sent(t.run("press RightArrow", "wait 0.02")).Last();
				// Byte 14 is where update puts the state, so the last update sent after the press
				// carries FLY_RIGHT.
				Assert.Equal((byte)ChopperState.FLY_RIGHT, turn[14]);
				string o = t.run("wait 1.78", "release RightArrow", "wait 1.6");
				Assert.Equal(GameState.WIN, t.state);
				// Byte 15 holds the mountain plus 1, so 1 means mountain 0.
				Assert.Equal(1, (int)sent(o).Last()[15]);
				Assert.Equal("YOU WIN!", t.engine.guiController.endMultiplayerTitleLabel.Text);
				Assert.Equal(1, PlayerPrefs.GetInt("multiplayerWins"));
			}
		}
	}

	/// <summary>
	/// Refusing sends one 'R' message, leaves the room, and returns to the waiting connection
	/// screen. Being refused shows OPPONENT REFUSED and leaves the room. The host's leave command
	/// during a race removes the opponent's chopper, and going back clears the level and every
	/// chopper. Matchmaking refused during a single-player level leaves that level playing.
	/// </summary>
	[Fact]
	public void refusingOrBeingRefusedOrLeavingEndsTheMatch()
	{
		using (TestHost t = new TestHost())
		{
			string o = t.run(connect, quick, "wait 1.6", "click GameEngine refuseMultiplayer", "wait 0.2");
			Assert.Equal(new byte[] { 1, (byte)'R' }, sent(o).Single());
			Assert.Contains("Left room confirmed", o);
			Assert.Equal(GameState.MULTIPLAYER_CONNECTION, t.state);
			Assert.Equal("WAITING FOR OPPONENT...", t.engine.guiController.multiplayerLabel.Text);

			// The received message is the opponent's refusal, sent in after the local
			// confirmation.
			o = t.run(quick, "wait 1.6", confirm, "receive 0152", "screen");
			Assert.Contains("infoPanel: infoLabel \"OPPONENT REFUSED\"", o);
			Assert.Contains("We have left the room.", o);

			race(t);
			t.run("leave");
			Assert.Null(opponent(t));
			Assert.Single(UnityEngine.Object.FindObjectsOfType<Chopper>());
			o = t.run("click GameEngine backFromMultiplayer", "wait 1");
			Assert.Contains("Left room confirmed", o);
			Assert.Equal(GameState.MAIN_MENU, t.state);
			Assert.Null(Host.get(t.engine, "currentLevel"));
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<Chopper>());

			t.run(TestHost.toLevel1);
			t.run("press RightArrow", "wait 0.3", "release RightArrow");
			t.during(() => t.engine.multiplayerController.startMatchMaking(true));
			t.run("wait 1.6", "click GameEngine refuseMultiplayer", "wait 0.2");
			Assert.Equal(GameState.PLAYING, t.state);
			Assert.NotNull(Host.get(t.engine, "currentLevel"));
		}
	}

	[Fact]
	public void anInvitationShowsTheSignsUntilTheInboxOpens()
	{
		using (TestHost t = new TestHost())
		{
			// An invitation turns the main menu signs on, and opening the inbox turns them off.
			GameObject signs = t.engine.guiController.mainMenuNotificationSigns;
			t.run("invite");
			Assert.True(signs.activeSelf);
			t.run("click GameEngine openInbox");
			Assert.False(signs.activeSelf);
		}
	}

	/// <summary>Records what the controller passes on from the room.</summary>
	class Recorder : MPUpdateListener
	{
		/// <summary>
		/// Calls are kept in arrival order. Numbers are formatted with the invariant culture, so
		/// 1.5 prints with a dot on any machine, and the finish entry leaves out the player id.
		/// </summary>
		public List<string> calls = new List<string>();
		public void UpdateReceived(string id, float x, float y, float speed, ChopperState state, int mountain) { calls.Add(FormattableString.Invariant($"U {id} {x} {y} {speed} {state} {mountain}")); }
		public void onConfirmationReceived() { calls.Add("C"); }
		public void onConfirmationRefused() { calls.Add("R"); }
		public void PlayerFinished(string id, float time) { calls.Add(FormattableString.Invariant($"F {time}")); }
		public void onWantPlayMultiplier(bool host) { }
		public void LeftRoomConfirmed() { }
		public void PlayerLeftRoom(string id) { }
		public void notifyInboxOpened() { }
		public void notifyInvitationReceived(bool accept) { }
	}

	/// <summary>
	/// The listener is swapped only once the room is reached, so from then on the recorder gets the
	/// room's calls in place of the game.
	/// </summary>
	static Recorder connected(TestHost t)
	{
		t.run(connect, quick, "wait 1.6");
		Recorder r = new Recorder();
		t.engine.multiplayerController.updateListener = r;
		return r;
	}

	/// <summary>
	/// Both sendMyUpdate messages are fed back in as received. Mountains -1 and 6 must survive the
	/// round trip, and the sender is reported as p_opponent.
	/// </summary>
	[Fact]
	public void anUpdateIsReadBackAsItWasWritten()
	{
		using (TestHost t = new TestHost())
		{
			Recorder r = connected(t);
			foreach (int mountain in new[] { -1, 6 })
			{
				string o = t.during(() => t.engine.multiplayerController.sendMyUpdate(-1.25f, 3.5f, 2.75f, ChopperState.FALL_RIGHT, mountain));
				t.run("receive " + Convert.ToHexString(sent(o).Single()));
			}
			Assert.Equal(new[] { "U p_opponent -1.25 3.5 2.75 FALL_RIGHT -1", "U p_opponent -1.25 3.5 2.75 FALL_RIGHT 6" }, r.calls);
		}
	}

	/// <summary>
	/// Each row feeds one raw message. A row with a call expects exactly that one entry, and a null
	/// row expects the recorder to stay empty.
	/// </summary>
	[Theory]
	[InlineData("0143", "C")]
	[InlineData("014300", null)]
	[InlineData("01460000C03F", "F 1.5")]
	[InlineData("01460000C03F00", null)]
	[InlineData("01550000803F0000803F0000803F0100", "U p_opponent 1 1 1 FLY_LEFT -1")]
	[InlineData("01550000803F0000803F0000803F01", null)]
	[InlineData("01580000803F0000803F0000803F0100", null)]
	public void aMessageReachesTheGameOnlyWithItsHeadersLength(string hex, string call)
	{
		using (TestHost t = new TestHost())
		{
			Recorder r = connected(t);
			t.run("receive " + hex);
			Assert.Equal(call == null ? new string[0] : new[] { call }, r.calls);
		}
	}

	/// <summary>
	/// The static local id is swapped for this test and restored in finally. With p_local this side
	/// hosts; with z_local the opponent hosts. The host id's hash seeds UnityEngine.Random, the
	/// host starts at x -5 and the other player at 5.
	/// </summary>
	[Theory]
	[InlineData("p_local", true)]
	[InlineData("z_local", false)]
	public void theLowerIdHostsAndStartsOnTheLeft(string localId, bool host)
	{
		string was = RealTimeClient.localId;
		RealTimeClient.localId = localId;
		try
		{
			using (TestHost t = new TestHost())
			{
				race(t);
				Assert.Equal(host, Host.get(t.engine, "hostingGame"));
				string hostId = host ? localId : RealTimeClient.opponentId;
				Assert.Equal(hostId, t.engine.multiplayerController.getHostId());
				Assert.Equal(hostId.GetHashCode(), UnityEngine.Random.seed);
				Assert.Equal(host ? -5 : 5, t.engine.currentChopper.transform.position.x);
				Assert.Equal(host ? 5 : -5, opponent(t).transform.position.x);
			}
		}
		finally
		{
			RealTimeClient.localId = was;
		}
	}
}
