// Replacement for the uLobby lobby client library: this process connects as a client to the lobby
// server stand-in (StandIns.LobbyServerStandIn) listening in process at that address, with no
// sockets. Connecting, the lobby's RPCs and a lost connection are delivered on a later frame
// (UnityEngine.Host.BeforeFrame); the lobby's RPCs reach the listeners' methods of that name by
// reflection.
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using StandIns;
using UnityEngine;

namespace uLobby
{
	public enum LobbyPeerType
	{
		Disconnected,
		Client,
		Server,
		Lobby
	}

	public enum LobbyConnectionError
	{
		NoError,
		AlreadyConnected,
		ConnectionFailed
	}

	public class LobbyPeer
	{
		public readonly LobbyPeerType type;
		public readonly IPEndPoint endpoint;
		// The lobby stand-in this peer is connected to, for a peer as the lobby sees it.
		internal readonly LobbyServerStandIn server;

		internal LobbyPeer(LobbyPeerType type, IPEndPoint endpoint, LobbyServerStandIn server)
		{
			this.type = type;
			this.endpoint = endpoint;
			this.server = server;
		}

		public override string ToString()
		{
			return type + " " + endpoint;
		}
	}

	public static class Lobby
	{
		public static event Action OnConnected;
		public static event Action<LobbyConnectionError> OnFailedToConnect;
		public static event Action OnDisconnected;
		public static event Action<LobbyPeer> OnPeerDisconnected;

		static LobbyPeerType type = LobbyPeerType.Disconnected;
		static LobbyServerStandIn server;
		static LobbyPeer self;			// this process as the lobby sees it
		static int attempt;				// the current connection attempt; older replies are dropped
		static bool connecting;
		static readonly List<object> listeners = new List<object>();
		static readonly List<Action> inbox = new List<Action>();

		public static LobbyPeerType peerType { get { return type; } }
		public static bool isConnected { get { return type != LobbyPeerType.Disconnected; } }
		public static bool isClient { get { return type == LobbyPeerType.Client; } }
		public static bool isServer { get { return type == LobbyPeerType.Server; } }
		public static bool isLobby { get { return type == LobbyPeerType.Lobby; } }

		/// <summary>The lobby this client is connected to; null while disconnected.</summary>
		public static LobbyPeer lobby { get; private set; }

		/// <summary>The peers this process is connected to: a client's only peer is the lobby.</summary>
		public static LobbyPeer[] GetPeers()
		{
			return lobby != null ? new[] { lobby } : new LobbyPeer[0];
		}

		public static void AddListener(object listener)
		{
			if (!listeners.Contains(listener))
				listeners.Add(listener);
		}

		public static void RemoveListener(object listener)
		{
			listeners.Remove(listener);
		}

		/// <summary>Returns at once; OnConnected or OnFailedToConnect follows on a later frame.</summary>
		public static LobbyConnectionError ConnectAsClient(string host, int port)
		{
			if (isConnected || connecting)
				return LobbyConnectionError.AlreadyConnected;
			connecting = true;
			int id = ++attempt;
			Post(() => {
				if (id != attempt)
					return;
				connecting = false;
				var found = LobbyServerStandIn.Find(host, port);
				if (found == null) {
					if (OnFailedToConnect != null)
						OnFailedToConnect(LobbyConnectionError.ConnectionFailed);
					return;
				}
				server = found;
				self = found.Accept();
				lobby = new LobbyPeer(LobbyPeerType.Lobby, found.endpoint, null);
				type = LobbyPeerType.Client;
				if (OnConnected != null)
					OnConnected();
			});
			return LobbyConnectionError.NoError;
		}

		/// <summary>Cancels a connection attempt, or closes the connection (OnDisconnected at once).</summary>
		public static void Disconnect()
		{
			if (connecting) {
				connecting = false;
				attempt++;
			}
			if (isConnected) {
				server.ClientLeft(self);
				Lost();
			}
		}

		/// <summary>Calls the lobby's RPC of that name; it runs on the lobby on the next frame.</summary>
		public static void RPC(string name, LobbyPeer target, params object[] args)
		{
			if (!isClient || target == null || target != lobby) {
				Debug.LogError("uLobby: RPC " + name + " not sent: not connected to that peer");
				return;
			}
			var to = server;
			var from = self;
			Post(() => to.Receive(from, name, args));
		}

		/// <summary>The lobby stand-in sends this client something: it arrives on the next frame,
		/// unless the connection it was meant for has ended.</summary>
		internal static void FromLobby(LobbyPeer client, Action message)
		{
			Post(() => {
				if (client == self && isConnected)
					message();
			});
		}

		/// <summary>The lobby calls a method on this client's listeners.</summary>
		internal static void InvokeListeners(string name, object[] args)
		{
			bool received = false;
			foreach (object listener in listeners.ToArray()) {
				var unityObject = listener as UnityEngine.Object;
				if (!ReferenceEquals(unityObject, null) && unityObject == null)
					continue;	// destroyed
				MethodInfo method = Find(listener.GetType(), name, args);
				if (method == null)
					continue;
				received = true;
				try {
					method.Invoke(listener, args);
				} catch (TargetInvocationException e) {
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
			if (!received)
				Debug.LogError("uLobby: no listener has a method " + name + " for the lobby's RPC");
		}

		static MethodInfo Find(Type type, string name, object[] args)
		{
			for (; type != null; type = type.BaseType) {
				foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (method.Name != name)
						continue;
					var parameters = method.GetParameters();
					if (parameters.Length != args.Length)
						continue;
					bool fits = true;
					for (int i = 0; i < args.Length; i++) {
						if (args[i] == null ? parameters[i].ParameterType.IsValueType : !parameters[i].ParameterType.IsInstanceOfType(args[i]))
							fits = false;
					}
					if (fits)
						return method;
				}
			}
			return null;
		}

		/// <summary>The game servers registered with the lobby this client is connected to.</summary>
		internal static IEnumerable<ServerInfo> Servers()
		{
			return isClient ? server.Servers() : new ServerInfo[0];
		}

		/// <summary>The lobby stand-in dropped this client, or stopped.</summary>
		internal static void Dropped(LobbyPeer client)
		{
			FromLobby(client, Lost);
		}

		static void Lost()
		{
			var old = lobby;
			type = LobbyPeerType.Disconnected;
			server = null;
			self = null;
			lobby = null;
			AccountManager.HostLoggedOut();
			if (OnPeerDisconnected != null)
				OnPeerDisconnected(old);
			if (OnDisconnected != null)
				OnDisconnected();
		}

		/// <summary>Stand-in's own: forgets the connection (leaving the lobby silently), the listeners,
		/// the queued messages, the logged-in account and every event handler (tests call it between cases).</summary>
		public static void HostReset()
		{
			if (isConnected)
				server.ClientLeft(self);
			type = LobbyPeerType.Disconnected;
			server = null;
			self = null;
			lobby = null;
			connecting = false;
			attempt++;
			listeners.Clear();
			inbox.Clear();
			OnConnected = null;
			OnFailedToConnect = null;
			OnDisconnected = null;
			OnPeerDisconnected = null;
			AccountManager.HostReset();
		}

		static void Post(Action message)
		{
			inbox.Add(message);
			Host.BeforeFrame -= Deliver;
			Host.BeforeFrame += Deliver;
		}

		static void Deliver()
		{
			// Messages posted meanwhile wait for the next frame; if one throws, the rest stay queued.
			for (int n = inbox.Count; n > 0; n--) {
				var message = inbox[0];
				inbox.RemoveAt(0);
				message();
			}
		}
	}
}
