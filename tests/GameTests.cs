/*
 * Plays the game through the host's text commands and through the game's own objects, then checks
 * the scene text and state. Every test starts a fresh host with the local player named Ann.
 * SinglePlayer waits for round one, and TwoPlayers does the same after a second player, Bob, has
 * made a room on a fresh relay from a child process.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests {
	public GameTests() {
		Host.Start();
		Player.LocalPlayerName = "Ann";
	}

	void SinglePlayer() {
		Host.Run("call Canvas SinglePlayer");
		Play.Until(() => Play.Text("RoundNo") == "1");
	}

	// Bob makes the room and draws a tile; Ann joins it from the lobby list.
	Child TwoPlayers() {
		Play.StartRelay();
		// The waits give Bob's process time to connect and then to settle in the room before he
		// draws a tile; show prints his board for the check below.
		var bob = new Child(Play.TempPrefs(), "call Canvas Multiplayer", "type NameInput Bob", "type RoomName Table", "wait 60",
			"call LobbyManager JoinRoom \"\"", "wait 30", "click Boneyard", "show");
		Play.Until(() => bob.Shows("LocalBones \"1\""), bob);
		Host.Run("call Canvas Multiplayer");
		Play.Until(() => GameObject.Find("RoomView(Clone)") != null, bob);
		Host.Run("click RoomView(Clone)");
		Play.Until(() => Play.Text("RoundNo") == "1", bob);
		return bob;
	}

	[Fact]
	public void SinglePlayerStartsRoundOneOnceWithTheNamedLocalPlayer() {
		SinglePlayer();
		var show = Host.Run("show");
		Assert.Contains("LocalName \"Ann\"\n    LocalBones \"0\"\n    LocalPoints \"0\"", show);
		Assert.Contains("RoundNo \"1\"", show);
		Assert.DoesNotContain("WaitForPlayers", show);
		Assert.Equal(1, GameManager.Instance.RoundNumber);
	}

	[Fact]
	public void ClickingTheBoneyardDrawsATileUntilThePileIsEmpty() {
		SinglePlayer();
		Host.Run("click Boneyard");
		Assert.Equal((1, "1", 27), (PlayerBoneList.Instance.transform.childCount, Play.Text("LocalBones"), Boneyard.Instance.Count));
		// 27 tiles remain, so the last of these 28 clicks finds the pile empty and the hand stops
		// at 28.
		for (int i = 0; i < 28; i++) Host.Run("click Boneyard");
		Assert.Equal((28, "28"), (PlayerBoneList.Instance.transform.childCount, Play.Text("LocalBones")));
	}

	[Fact]
	public void ReturnedTilesGoBackToThePileAndTooManyReturnNone() {
		SinglePlayer();
		Player.Local.AddBones(3);
		// Four is more than the three held, so nothing goes back and the pile stays at 25.
		Player.Local.ReturnBones(4);
		Assert.Equal((25, "3"), (Boneyard.Instance.Count, Play.Text("LocalBones")));
		Host.Run("call Ann ReturnBones 2");
		Assert.Equal((27, "1"), (Boneyard.Instance.Count, Play.Text("LocalBones")));
		// Ending the round returns the last held tile, which makes the pile 28 again.
		Player.Local.OnEndRound();
		Assert.Equal((28, "0"), (Boneyard.Instance.Count, Play.Text("LocalBones")));
	}

	[Fact]
	public void RemainingPointsAreTheHandsPipsRoundedToTheNearestFive() {
		SinglePlayer();
		Assert.Equal("0\n", Host.Run("call Hand get_RemainingPointsInHand"));
		Player.Local.AddBones(28);
		Assert.Equal(168, PlayerBoneList.Instance.GetComponentsInChildren<Bone>().Sum(b => b.Points));
		// A full set has 168 pips, and rounding to the nearest five gives 170.
		Assert.Equal(170, PlayerBoneList.Instance.RemainingPointsInHand);
	}

	[Fact]
	public void ScoreAndTurnShowOnTheScoreboardAndTurnsChangeOnlyOnChange() {
		SinglePlayer();
		int changes = 0;
		Player.Local.Changed += () => changes++;
		Player.Local.Score = 15;
		Player.Local.IsMyTurn = true;
		Player.Local.IsMyTurn = true;
		var name = GameObject.Find("LocalName").GetComponent<Text>();
		// The repeated IsMyTurn = true raises no Changed, so the score change and one turn change
		// make 2.
		Assert.Equal((2, "15", Color.yellow), (changes, Play.Text("LocalPoints"), name.color));
		Player.Local.IsMyTurn = false;
		Assert.Equal(Color.white, name.color);
	}

	[Fact]
	public void TwoPlayersSeeEachOtherAndStartRoundOneOnce() {
		using var bob = TwoPlayers();
		var show = Host.Run("show");
		Assert.Contains("LocalName \"Ann\"", show);
		Assert.Contains("RemoteName \"Bob\"\n    RemoteBones \"1\"", show);
		Assert.DoesNotContain("WaitForPlayers", show);
		Assert.Equal(1, GameManager.Instance.RoundNumber);
		Player.Local.Score = 7;
		bob.Send("wait 30");
		bob.Send("show");
		Play.Until(() => bob.Shows("RemoteName \"Ann\"\n    RemoteBones \"0\"\n    RemotePoints \"7\""), bob);
		Assert.True(bob.Shows("RoundNo \"1\"") && !bob.Shows("RoundNo \"2\""));
	}

	[Fact]
	public void WhenTheOtherPlayerLeavesTheLobbyShowsItOnceAndListsRoomsAgain() {
		TwoPlayers().Dispose();
		Play.Until(() => Play.Text("RoomListText") == "No games were found.");
		Assert.False(PhotonNetwork.inRoom || LobbyManager.ShowPlayerDisconnectedDialog);
		// Single throws unless exactly one dialog exists, so this checks that the disconnect is
		// shown just once.
		Assert.Equal("Player Disconnected", Object.FindObjectsOfType<DialogWindow>().Single().Title);
	}
}
