// Stand-in for the game engine (not the engine itself): networking in one process. No packet leaves
// it and no game server or master server is rebuilt: this process is the server or a client, RPCs
// run here when their target is here, and rooms are those registered in this process.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum RPCMode { Server, All }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPCAttribute : Attribute { }

	public enum NetworkConnectionError { NoError }

	public enum MasterServerEvent { RegistrationSucceeded, HostListReceived }

	public struct NetworkPlayer
	{
		internal int id;
		/// <summary>
		/// Always the loopback address in this stub, whichever player it is, unlike Unity, which
		/// gives that player's own address.
		/// </summary>
		public string ipAddress { get { return System.Net.IPAddress.Loopback.ToString(); } }
		public int port { get { return Network.port; } }
		public override string ToString() { return id.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int id;
		public override string ToString() { return "NetworkViewID " + id; }
	}

	public class HostData
	{
		public string gameName, comment;
		public int connectedPlayers, playerLimit, port;
		public string[] ip;
		internal string gameType;
	}

	public static class Network
	{
		internal static int port, maxConnections;
		public static bool isServer { get; private set; }
		public static bool isClient { get; private set; }
		/// <summary>The server is player 0; a client here is player 1.</summary>
		public static NetworkPlayer player { get { return new NetworkPlayer { id = isClient ? 1 : 0 }; } }
		/// <summary>No peer reaches this process.</summary>
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static int sendRate { get; set; }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			isServer = true;
			isClient = false;
			maxConnections = connections;
			port = listenPort;
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(HostData host)
		{
			isClient = true;
			isServer = false;
			port = host.port;
			// Sent at once from inside Connect, whereas Unity sends OnConnectedToServer in a later
			// frame, once the server has accepted the connection.
			Host.Send("OnConnectedToServer");
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect() { isServer = isClient = false; }
		public static bool HavePublicAddress() { return false; }
		/// <summary>
		/// The group is ignored and the copy exists only in this process, whereas Unity also
		/// creates it on the connected peers.
		/// </summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) { return Object.Instantiate(prefab, position, rotation); }
		public static void Destroy(GameObject go) { Object.Destroy(go); }
	}

	public class NetworkView : Component
	{
		static int lastId;
		public NetworkViewID viewID = new NetworkViewID { id = ++lastId };

		/// <summary>Runs the [RPC] method on this object's scripts when the mode takes in this process.</summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (Started(name) && (mode == RPCMode.All || Network.isServer)) Call(name, args);
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (Started(name) && target.id == Network.player.id) Call(name, args);
		}

		static bool Started(string name)
		{
			if (Network.isServer || Network.isClient) return true;
			Debug.Log("Error: RPC " + name + " not sent: no server or client is running");
			return false;
		}

		void Call(string name, object[] args)
		{
			bool found = false;
			foreach (Component c in gameObject.components.ToArray())
			{
				MethodInfo m = c is MonoBehaviour ? Host.Method(c.GetType(), name) : null;
				if (m == null) continue;
				found = true;
				if (m.GetCustomAttribute<RPCAttribute>() == null) Debug.Log("Error: " + c.GetType().Name + "." + name + " is not marked [RPC]");
				else Host.Call((MonoBehaviour)c, name, args);
			}
			if (!found) Debug.Log("Error: no RPC " + name + " on " + gameObject.name);
		}

		internal override Component CloneComponent()
		{
			NetworkView copy = (NetworkView)base.CloneComponent();
			copy.viewID = new NetworkViewID { id = ++lastId };
			return copy;
		}
	}

	public static class MasterServer
	{
		static readonly List<HostData> rooms = new List<HostData>();
		static HostData ours;
		static HostData[] received = new HostData[0];
		public static int updateRate { get; set; }

		/// <summary>Registers or updates this process's room.</summary>
		public static void RegisterHost(string gameType, string gameName, string comment)
		{
			if (ours == null) rooms.Add(ours = new HostData());
			ours.gameType = gameType;
			ours.gameName = gameName;
			ours.comment = comment;
			ours.connectedPlayers = Network.connections.Length + 1;
			ours.playerLimit = Network.maxConnections + 1;
			ours.ip = new[] { Network.player.ipAddress };
			ours.port = Network.port;
			Host.Send("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded);
		}

		public static void UnregisterHost()
		{
			rooms.Remove(ours);
			ours = null;
		}

		public static void RequestHostList(string gameType)
		{
			received = rooms.FindAll(r => r.gameType == gameType).ToArray();
			Host.Send("OnMasterServerEvent", MasterServerEvent.HostListReceived);
		}

		public static HostData[] PollHostList() { return received; }
	}
}
