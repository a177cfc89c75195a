// The example's scenes: Build(name) makes one (its levels, prefabs, placeholder art and stand-in servers)
// and loads its first level. Shared helpers for the scene files.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

namespace Example
{
	public static class Scenes
	{
		public static readonly string[] Names = {
			"menu", "lobby", "sound-k", "sound-tp", "sound-displacement", "cycle", "watermark", "leaks"
		};

		public const string LocalHost = "127.0.0.1";

		// The servers the scene started, for the `drop` command.
		static readonly List<GameServerStandIn> gameServers = new List<GameServerStandIn>();
		static LobbyServerStandIn lobbyServer;

		/// <summary>Builds a scene and loads its first level. option: for "lobby", "silent" makes the lobby
		/// server leave logins unanswered (LobbyScene.Build); ignored by the others.</summary>
		public static void Build(string scene, string option = null)
		{
			gameServers.Clear();
			lobbyServer = null;
			prefabRoots.Clear();
			switch (scene) {
			case "menu": MenuScene.Build(); break;
			case "lobby": LobbyScene.Build(option == "silent"); break;
			case "sound-k": SoundScenes.BuildK(); break;
			case "sound-tp": SoundScenes.BuildTP(); break;
			case "sound-displacement": SoundScenes.BuildDisplacement(); break;
			case "cycle": SmallScenes.BuildCycle(); break;
			case "watermark": SmallScenes.BuildWatermark(); break;
			case "leaks": SmallScenes.BuildLeaks(); break;
			default: throw new ArgumentException("unknown scene '" + scene + "'; scenes: " + string.Join(", ", Names));
			}
		}

		/// <summary>The game and lobby server stand-ins drop this client; which: "game", "lobby" or null for both.</summary>
		public static void DropClients(string which = null)
		{
			if (which != "lobby")
				foreach (GameServerStandIn server in gameServers)
					server.DropClients();
			if (which != "game" && lobbyServer != null)
				lobbyServer.DropClients();
		}

		internal static GameServerStandIn StartGameServer(int port, string level, bool teamMode)
		{
			GameServerStandIn server = GameServerStandIn.Start(LocalHost, port, level, teamMode);
			gameServers.Add(server);
			return server;
		}

		internal static LobbyServerStandIn StartLobbyServer(int port)
		{
			lobbyServer = LobbyServerStandIn.Start(LocalHost, port);
			return lobbyServer;
		}

		// ---- objects ----

		/// <summary>A scene object, placed at a local position under parent (or in the world).</summary>
		public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
		{
			return Place(new GameObject(name), parent, x, y, z);
		}

		/// <summary>A prefab object (kept out of the scene), or a child of one.</summary>
		public static GameObject Prefab(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
		{
			return Place(Host.MakePrefab(name), parent, x, y, z);
		}

		static GameObject Place(GameObject go, GameObject parent, float x, float y, float z)
		{
			if (parent != null)
				go.transform.parent = parent.transform;
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		/// <summary>Makes the bone at path ("a/b/c", its parents made on the way) under root at a local offset.</summary>
		public static GameObject Bone(GameObject root, string path, float x, float y, float z)
		{
			bool prefab = IsPrefab(root);
			GameObject parent = root;
			string[] names = path.Split('/');
			for (int i = 0; i < names.Length; i++) {
				Transform t = parent.transform.Find(names[i]);
				if (t == null) {
					GameObject go = prefab ? Prefab(names[i], parent) : Obj(names[i], parent);
					t = go.transform;
				}
				if (i == names.Length - 1)
					t.localPosition = new Vector3(x, y, z);
				parent = t.gameObject;
			}
			return parent;
		}

		static readonly HashSet<GameObject> prefabRoots = new HashSet<GameObject>();

		static bool IsPrefab(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
				if (prefabRoots.Contains(t.gameObject))
					return true;
			return false;
		}

		/// <summary>A prefab root: children made by Bone under it are prefab objects too.</summary>
		public static GameObject PrefabRoot(string name)
		{
			GameObject go = Prefab(name);
			prefabRoots.Add(go);
			return go;
		}

		public static BoxCollider Box(GameObject go, float sx, float sy, float sz, bool trigger = false)
		{
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(sx, sy, sz);
			box.isTrigger = trigger;
			return box;
		}

		/// <summary>A camera tagged MainCamera with the audio listener.</summary>
		public static Camera MainCamera(string name, float x, float y, float z)
		{
			GameObject go = Obj(name, null, x, y, z);
			go.tag = "MainCamera";
			Camera cam = go.AddComponent<Camera>();
			go.AddComponent<AudioListener>();
			return cam;
		}

		/// <summary>An audio source prefab with low- and high-pass filters, as the sound prototypes copy.</summary>
		public static AudioSource FilteredSourcePrefab(string name, AudioClip clip, float maxDistance)
		{
			GameObject go = Prefab(name);
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.playOnAwake = false;
			source.maxDistance = maxDistance;
			go.AddComponent<AudioLowPassFilter>();
			go.AddComponent<AudioHighPassFilter>();
			return source;
		}
	}
}
