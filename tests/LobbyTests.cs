/*
 * Checks the multiplayer lobby against a relay on a free port, started anew for each test, with
 * the local player named Ann. Peer acts as a second client, Bob, and speaks the relay's
 * line-by-line JSON. It greets with a version, joins or creates a two-player room, and returns
 * once the relay replies joined, with its connection kept open in peers.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class LobbyTests {
	static readonly List<TcpClient> peers = new List<TcpClient>();
	/// <summary>
	/// Field initializers run before the constructor body, so the relay is up and PHOTON_PORT is
	/// set before Host.Start.
	/// </summary>
	readonly int port = Play.StartRelay();

	public LobbyTests() {
		Host.Start();
		Player.LocalPlayerName = "Ann";
	}

	// Another client, speaking the relay's protocol, that joins or creates a room.
	void Peer(string version, string room) {
		var tcp = new TcpClient("127.0.0.1", port);
		var writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
		writer.WriteLine($"[\"hello\",\"{version}\"]\n[\"join\",\"{room}\",2,true,\"Bob\"]");
		var reader = new StreamReader(tcp.GetStream());
		while (!reader.ReadLine().StartsWith("[\"joined\"")) { }
		peers.Add(tcp);
	}

	[Fact]
	public void LobbyListsTheRoomsWithSpaceOfItsVersion() {
		Peer("0.9", "Other");
		Peer("1.0", "Table");
		Host.Run("call Canvas Multiplayer");
		Play.Until(() => GameObject.Find("RoomView(Clone)") != null);
		// The 0.9 room is left out, so only Table is listed, with one of its two places taken.
		Assert.Contains("RoomList\n    RoomView(Clone)\n      Name \"Table\"\n      PlayerCount \"1 / 2\"\n  RoomListText\n", Host.Run("show"));
		Peer("1.0", "Table");
		// A second peer fills Table, and a full room drops off the list.
		Play.Until(() => Play.Text("RoomListText") == "No games were found.");
	}

	[Fact]
	public void WithoutAServerTheLobbySaysSoAndConnectTriesAgain() {
		// A server that takes the connection and never answers keeps the lobby connecting.
		var silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		var port = ((IPEndPoint)silent.LocalEndpoint).Port;
		System.Environment.SetEnvironmentVariable("PHOTON_PORT", port.ToString());
		Host.Run("call Canvas Multiplayer");
		Host.Run("wait 5");
		// With no answer, the lobby keeps its spinner up and offers no Connect button.
		Assert.True(GameObject.Find("Spinner") != null && GameObject.Find("Connect") == null);
		silent.Stop();
		Host.Run("key Escape");
		Host.Run("call Canvas Multiplayer");
		Play.Until(() => Play.Text("RoomListText") == "Unable to connect to server.");
		Assert.True(GameObject.Find("Spinner") == null && GameObject.Find("Connect") != null);
		// PHOTON_PORT still names this port, so a relay started here lets Connect succeed.
		Relay.Start(port);
		Host.Run("call LobbyManager Connect");
		Play.Until(() => Play.Text("RoomListText") == "No games were found.");
	}

	[Fact]
	public void JoinRoomCreatesTheTypedOrThePlayersRoomForTwoAndLoadsTheGame() {
		// An empty room name gives the player's name plus 's Game Room, and Host.Start gives each
		// case a fresh host.
		foreach (var (typed, room) in new[] { ("", "Ann's Game Room"), ("Table", "Table") }) {
			Host.Start();
			Host.Run("call Canvas Multiplayer");
			Host.Run("type RoomName " + typed);
			Play.Until(() => PhotonNetwork.connectedAndReady);
			Host.Run("call LobbyManager JoinRoom \"\"");
			Play.Until(() => GameObject.Find("Boneyard") != null);
			Assert.Equal((room, 2), (PhotonNetwork.room.name, PhotonNetwork.room.maxPlayers));
		}
	}

	[Fact]
	public void JoinRoomWithoutAPlayerNameShowsADialogAndJoinsNothing() {
		Player.LocalPlayerName = "";
		Peer("1.0", "Table");
		Host.Run("call Canvas Multiplayer");
		Play.Until(() => GameObject.Find("RoomView(Clone)") != null);
		Host.Run("click RoomView(Clone)");
		Host.Run("wait 20");
		Assert.Contains("Title \"No Player Name\"", Host.Run("show"));
		Assert.False(PhotonNetwork.inRoom);
	}

	[Fact]
	public void EscapeGoesBackToTheMenuWhichDisconnects() {
		Host.Run("call Canvas Multiplayer");
		Play.Until(() => PhotonNetwork.connectedAndReady);
		Host.Run("key Escape");
		Assert.True(GameObject.Find("Menu") != null && !PhotonNetwork.connected);
	}
}
