// Stand-in for the Photon server: a small relay on loopback, speaking JSON lines with stubs/Photon.
// Rooms by name with a player limit, players, the master client (the first left in a room), buffered
// events and relaying in order; rooms are seen only by clients of the same version. No matchmaking
// beyond names, no authentication, no regions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Relay {
	class Client {
		public int Id;
		public string Version, Name;
		public Room Room;
		public StreamWriter Out;
	}

	class Room {
		public string Name, Version;
		public int Max;
		public readonly List<Client> Players = new List<Client>();
		public readonly List<(Client From, string Line)> Buffer = new List<(Client, string)>();
	}

	readonly List<Client> clients = new List<Client>();
	readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
	int lastId;

	// The port is the game's, from PhotonServerSettings.json, unless one is given.
	public static void Main(string[] args) {
		var settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PhotonServerSettings.json")));
		var listener = Start(args.Length > 0 ? int.Parse(args[0]) : (int)settings["ServerPort"]);
		Console.WriteLine("Relay listening on " + listener.LocalEndpoint);
		Thread.Sleep(Timeout.Infinite);
	}

	public static TcpListener Start(int port) {
		var relay = new Relay();
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(() => {
			while (true) {
				var tcp = listener.AcceptTcpClient();
				new Thread(() => relay.Serve(tcp)) { IsBackground = true }.Start();
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	void Serve(TcpClient tcp) {
		var client = new Client { Out = new StreamWriter(tcp.GetStream()) { AutoFlush = true } };
		try {
			var reader = new StreamReader(tcp.GetStream());
			for (string line; (line = reader.ReadLine()) != null;)
				lock (this) Handle(client, JArray.Parse(line));
		} catch (IOException) {
		}
		lock (this) {
			clients.Remove(client);
			Leave(client);
		}
	}

	void Handle(Client c, JArray m) {
		switch ((string)m[0]) {
			case "hello":
				c.Id = ++lastId;
				c.Version = (string)m[1];
				clients.Add(c);
				Send(c, "id", c.Id);
				SendRooms();
				break;
			case "join":
				Join(c, (string)m[1], (int)m[2], (bool)m[3], (string)m[4]);
				break;
			case "leave":
				Leave(c);
				break;
			case "ev":
				var line = JsonConvert.SerializeObject(m.Skip(2));
				if ((bool)m[1]) c.Room.Buffer.Add((c, line));
				foreach (var p in c.Room.Players.Where(p => p != c)) Write(p, line);
				break;
		}
	}

	void Join(Client c, string name, int max, bool create, string nick) {
		rooms.TryGetValue(name, out var room);
		if (room == null && create) rooms[name] = room = new Room { Name = name, Version = c.Version, Max = max };
		if (room == null || room.Version != c.Version || room.Players.Count >= room.Max) {
			Send(c, "failed", name);
			return;
		}
		c.Name = nick;
		c.Room = room;
		foreach (var p in room.Players) Send(p, "enter", c.Id, c.Name);
		room.Players.Add(c);
		Send(c, "joined", name, room.Max, room.Players.Select(p => new object[] { p.Id, p.Name }));
		foreach (var e in room.Buffer) Write(c, e.Line);
		SendRooms();
	}

	void Leave(Client c) {
		var room = c.Room;
		if (room == null) return;
		c.Room = null;
		room.Players.Remove(c);
		room.Buffer.RemoveAll(e => e.From == c);
		if (room.Players.Count == 0) rooms.Remove(room.Name);
		foreach (var p in room.Players) Send(p, "left", c.Id);
		SendRooms();
	}

	// To everyone in the lobby, the rooms of their version.
	void SendRooms() {
		foreach (var c in clients.Where(c => c.Room == null))
			Send(c, "rooms", rooms.Values.Where(r => r.Version == c.Version).Select(r => new object[] { r.Name, r.Players.Count, r.Max }));
	}

	void Send(Client c, params object[] message) => Write(c, JsonConvert.SerializeObject(message));

	void Write(Client c, string line) {
		try {
			c.Out.WriteLine(line);
		} catch (IOException) {
		}
	}
}
