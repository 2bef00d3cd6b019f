// Stand-in for the Photon PUN classic client: what the game's scripts call, speaking JSON lines over
// TCP with the relay in stubs/PhotonServer. It compiles with the game, as PUN's sources do in Unity.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ExitGames.Client.Photon {
}

namespace Photon {
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		public PhotonView photonView => GetComponent<PhotonView>();
	}

	public class PunBehaviour : MonoBehaviour {
		public virtual void OnConnectedToPhoton() { }
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
		public virtual void OnReceivedRoomListUpdate() { }
	}
}

public enum PhotonTargets { All, AllBuffered }

public enum DisconnectCause { ExceptionOnConnect }

public class PunRPC : Attribute { }

public class PhotonStream { }

public struct PhotonMessageInfo { }

public class ServerSettings : ScriptableObject {
	public string ServerAddress;
	public int ServerPort;
}

public class PhotonPlayer {
	public int ID;
	public string name;
}

public class RoomInfo {
	public string name;
	public int maxPlayers;
	public int playerCount;
}

public class Room : RoomInfo {
	// The master client is the first of them.
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
}

public class RoomOptions {
	public byte MaxPlayers;
}

public class TypedLobby {
	public static readonly TypedLobby Default = new TypedLobby();

	public LobbyType Type;
}

public class PhotonView : UnityEngine.MonoBehaviour {
	public int viewID;
	public PhotonPlayer owner;

	public bool isMine => owner != null && owner.ID == PhotonNetwork.player.ID;

	public void RPC(string methodName, PhotonTargets target, params object[] parameters) =>
		PhotonNetwork.RPC(this, methodName, target, parameters);
}

class PhotonHandler : UnityEngine.MonoBehaviour {
	// Network messages and callbacks run here, on the engine's frames.
	private void Update() {
		while (PhotonNetwork.queue.TryDequeue(out var action)) action();
	}
}

public static class PhotonNetwork {
	internal static ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
	internal static readonly PhotonPlayer player = new PhotonPlayer { ID = 1 };
	static TcpClient connection;
	static StreamWriter writer;
	static RoomInfo[] roomList = new RoomInfo[0];
	static int lastViewID;

	public static bool autoJoinLobby;
	public static bool automaticallySyncScene;
	public static PhotonLogLevel logLevel;
	public static bool offlineMode;

	static PhotonNetwork() {
		UnityEngine.Object.DontDestroyOnLoad(new GameObject("PhotonMono").AddComponent<PhotonHandler>().gameObject);
		// The master's scene is a buffered event, so a later joiner loads it before the rest.
		SceneManager.sceneLoaded += (scene, mode) => {
			if (automaticallySyncScene && isMasterClient) Send("ev", true, "scene", scene.name);
		};
	}

	public static bool connected => offlineMode || writer != null;
	public static bool connectedAndReady => connected && !connecting;
	public static bool connecting { get; private set; }
	public static bool inRoom => room != null;
	public static bool isMasterClient => inRoom && room.players[0].ID == player.ID;
	public static Room room { get; private set; }

	public static string playerName {
		get => player.name;
		set => player.name = value;
	}

	public static bool ConnectUsingSettings(string gameVersion) {
		var settings = Resources.Load<ServerSettings>("PhotonServerSettings");
		// PHOTON_PORT moves the port, for a relay that tests start beside the default one.
		var port = Environment.GetEnvironmentVariable("PHOTON_PORT");
		var q = queue;
		connecting = true;
		new Thread(() => {
			var tcp = new TcpClient();
			try {
				tcp.Connect(settings.ServerAddress, port == null ? settings.ServerPort : int.Parse(port));
			} catch (SocketException) {
				q.Enqueue(() => {
					connecting = false;
					Call(b => b.OnFailedToConnectToPhoton(DisconnectCause.ExceptionOnConnect));
				});
				return;
			}
			q.Enqueue(() => {
				connection = tcp;
				writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
				Send("hello", gameVersion);
			});
			try {
				var reader = new StreamReader(tcp.GetStream());
				for (string line; (line = reader.ReadLine()) != null;) {
					var message = JArray.Parse(line);
					q.Enqueue(() => Handle(message));
				}
			} catch (Exception) {
				// Disconnect closed the socket.
			}
		}) { IsBackground = true }.Start();
		return true;
	}

	// Only offline rooms are made here; online ones come from JoinOrCreateRoom.
	public static bool CreateRoom(string roomName) {
		room = new Room { name = roomName };
		room.players.Add(player);
		queue.Enqueue(() => Call(b => b.OnJoinedRoom()));
		return true;
	}

	/// <summary>
	/// No OnDisconnectedFromPhoton callback is raised here, unlike PUN.
	/// </summary>
	public static void Disconnect() {
		connection?.Close();
		connection = null;
		writer = null;
		room = null;
		connecting = false;
		offlineMode = false;
		queue = new ConcurrentQueue<Action>();
	}

	public static RoomInfo[] GetRoomList() => roomList;

	/// <summary>
	/// Position, rotation and group are ignored here, unlike PUN, which places the object at the
	/// given position and rotation.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) {
		int viewID = player.ID * 1000 + ++lastViewID;
		Send("ev", true, "inst", prefabName, viewID, player.ID);
		return Spawn(prefabName, viewID, player.ID);
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
		Send("join", roomName, roomOptions.MaxPlayers, true, player.name);
		// The lobby argument is ignored here, unlike PUN, which makes or finds the room in that
		// lobby.
		return true;
	}

	public static bool JoinRoom(string roomName) {
		Send("join", roomName, 0, false, player.name);
		return true;
	}

	/// <summary>
	/// No OnLeftRoom callback follows here, unlike PUN, which calls it once the room is left.
	/// </summary>
	public static void LeaveRoom() {
		Send("leave");
		room = null;
	}

	// All and AllBuffered run here at once and reach the others through the relay.
	internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters) {
		Send("ev", target == PhotonTargets.AllBuffered, "rpc", view.viewID, methodName, parameters);
		Invoke(view, methodName, parameters);
	}

	static void Call(Action<Photon.PunBehaviour> callback) {
		foreach (var b in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>()) callback(b);
	}

	static void Handle(JArray m) {
		switch ((string)m[0]) {
			case "id":
				player.ID = (int)m[1];
				connecting = false;
				Call(b => b.OnConnectedToPhoton());
				break;
			case "rooms":
				roomList = m[1].Select(r => new RoomInfo { name = (string)r[0], playerCount = (int)r[1], maxPlayers = (int)r[2] }).ToArray();
				Call(b => b.OnReceivedRoomListUpdate());
				break;
			case "joined":
				room = new Room { name = (string)m[1], maxPlayers = (int)m[2] };
				room.players.AddRange(m[3].Select(p => new PhotonPlayer { ID = (int)p[0], name = (string)p[1] }));
				Call(b => b.OnJoinedRoom());
				break;
			case "failed":
				// A failed join only logs here, while PUN calls OnPhotonJoinRoomFailed or
				// OnPhotonCreateRoomFailed on the behaviours.
				Debug.LogError("Unable to join the room " + m[1]);
				break;
			case "enter":
				// A player entering raises no callback here, unlike PUN's OnPhotonPlayerConnected.
				room.players.Add(new PhotonPlayer { ID = (int)m[1], name = (string)m[2] });
				break;
			case "left":
				var other = room.players.Find(p => p.ID == (int)m[1]);
				room.players.Remove(other);
				Call(b => b.OnPhotonPlayerDisconnected(other));
				break;
			case "scene":
				if (automaticallySyncScene) SceneManager.LoadScene((string)m[1]);
				break;
			case "inst":
				Spawn((string)m[1], (int)m[2], (int)m[3]);
				break;
			case "rpc":
				var view = UnityEngine.Object.FindObjectsOfType<PhotonView>().First(v => v.viewID == (int)m[1]);
				Invoke(view, (string)m[2], m[3].ToObject<object[]>());
				break;
		}
	}

	static GameObject Spawn(string prefabName, int viewID, int ownerID) {
		// Made inactive first, so that Awake already sees the view's ID and owner.
		var prefab = Resources.Load<GameObject>(prefabName);
		prefab.SetActive(false);
		var go = UnityEngine.Object.Instantiate(prefab);
		prefab.SetActive(true);
		var view = go.GetComponent<PhotonView>();
		view.viewID = viewID;
		view.owner = room.players.Find(p => p.ID == ownerID);
		go.SetActive(true);
		return go;
	}

	static void Invoke(PhotonView view, string methodName, object[] parameters) {
		foreach (var c in view.GetComponents<UnityEngine.MonoBehaviour>()) {
			var method = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null && method.IsDefined(typeof(PunRPC)))
				method.Invoke(c, method.GetParameters().Select((p, i) => Convert.ChangeType(parameters[i], p.ParameterType)).ToArray());
		}
	}

	static void Send(params object[] message) => writer?.WriteLine(JsonConvert.SerializeObject(message));
}
