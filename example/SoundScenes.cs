// Scenes `sound-k`, `sound-tp` and `sound-displacement`: rooms in a row along x (trigger box volumes 10 wide,
// doorway nodes on the walls between them, listed by both rooms), an emitter and a character with a
// CharacterController for each of the three sound-path prototypes.
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Builders for the three sound-path test levels. Each public Build method registers its level
	/// builder with Host, then asks Unity to load that level.
	/// </summary>
	public static class SoundScenes
	{
		public const string LevelK = "SoundK", LevelTP = "SoundTP", LevelDisplacement = "SoundDisplacement";

		/// <summary>
		/// Rooms sit at x = 0, 10 and 20 and are 10 wide, so neighbours meet at x = 5 and x = 15,
		/// where the door nodes are placed. Passing trigger = false gives a solid box instead.
		/// </summary>
		static GameObject Room(string name, float x, bool trigger = true)
		{
			GameObject room = Scenes.Obj(name, null, x, 2, 0);
			Scenes.Box(room, 10, 4, 10, trigger);
			return room;
		}

		/// <summary>
		/// The AudioListener is on the character, so what is heard follows its position. The
		/// controller is 2 high with a radius of 0.4.
		/// </summary>
		static GameObject Character(float x)
		{
			GameObject go = Scenes.Obj("Character", null, x, 1, 0);
			CharacterController cc = go.AddComponent<CharacterController>();
			cc.height = 2;
			cc.radius = 0.4f;
			go.AddComponent<AudioListener>();
			return go;
		}

		// ---- sound-k: KPathManager, KVolume, KNode, KSound ----

		public static void BuildK()
		{
			Host.RegisterLevel(LevelK, BuildKLevel);
			Application.LoadLevel(LevelK);
		}

		static void BuildKLevel()
		{
			Scenes.MainCamera("SceneCamera", 10, 15, -15);
			KPathManager manager = Scenes.Obj("PathManager").AddComponent<KPathManager>();
			// Character(0) starts the listener in room A.
			CharacterController character = Character(0).GetComponent<CharacterController>();
			character.gameObject.AddComponent<KCharacterNeighbourNodes>();

			// DoorAB and DoorBC sit at z = 0 on the shared walls. The other nodes each lie inside
			// one room.
			KNode a = KNode("NodeA", manager, -2, 2), ab = KNode("DoorAB", manager, 5, 0), b = KNode("NodeB", manager, 10, 3),
				bc = KNode("DoorBC", manager, 15, 0), c = KNode("NodeC", manager, 20, -2);
			manager.nodes = new[] { a, ab, b, bc, c };
			// A door listed by both neighbouring volumes links the rooms: DoorAB is in RoomA and
			// RoomB, and DoorBC is in RoomB and RoomC.
			manager.volumes = new[] {
				KVolume("RoomA", 0, manager, character, a, ab),
				KVolume("RoomB", 10, manager, character, ab, b, bc),
				KVolume("RoomC", 20, manager, character, bc, c),
			};
			manager.character = character;

			// The emitter at x = 21 lies in room C, two rooms away from the character in room A.
			KSound emitter = Scenes.Obj("Emitter", null, 21, 1, 3).AddComponent<KSound>();
			emitter.audioSourcePrefab = Scenes.FilteredSourcePrefab("KSoundSource", Placeholders.Clip("k_beep", 1), 60);
		}

		static KNode KNode(string name, KPathManager manager, float x, float z)
		{
			KNode node = Scenes.Obj(name, null, x, 1, z).AddComponent<KNode>();
			node.pathMaster = manager;
			return node;
		}

		static KVolume KVolume(string name, float x, KPathManager manager, CharacterController character, params KNode[] nodes)
		{
			KVolume volume = Room(name, x).AddComponent<KVolume>();
			volume.pathMaster = manager;
			volume.character = character;
			volume.nodes = nodes;
			return volume;
		}

		// ---- sound-tp: TPPathManager, TPVolume, TPNode, TPSound, OcclusionObject ----

		public const int OccluderLayer = 8;

		public static void BuildTP()
		{
			Host.RegisterLevel(LevelTP, BuildTPLevel);
			Application.LoadLevel(LevelTP);
		}

		static void BuildTPLevel()
		{
			Scenes.MainCamera("SceneCamera", 5, 15, -15);
			TPPathManager manager = Scenes.Obj("PathManager").AddComponent<TPPathManager>();
			manager.useDelay = true;
			// 1 << 8 is 256, a mask with only layer 8 set. It matches the wall's layer below, so
			// that wall is the only object here on a masked layer.
			manager.ListenLayerBlock = 1 << OccluderLayer;
			GameObject character = Character(-3);
			// The character itself carries a TPNode, as does the emitter further down.
			character.AddComponent<TPNode>();
			manager.character = character.GetComponent<CharacterController>();

			TPNode a = TPNode("NodeA", -2, 3), ab = TPNode("DoorAB", 5, 0), b = TPNode("NodeB", 10, 3);
			// There are only two rooms here, and DoorAB is listed by both of them.
			manager.volumes = new[] { TPVolume("RoomA", 0, a, ab), TPVolume("RoomB", 10, ab, b) };

			// The wall between the character and the emitter in room A.
			GameObject wall = Scenes.Obj("Occluder", null, 0, 1.5f, 0);
			wall.layer = OccluderLayer;
			Scenes.Box(wall, 0.5f, 3, 4);
			wall.AddComponent<OcclusionObject>().occlusionValue = 2;

			// The emitter at x = 3 and the character at x = −3 are on either side of the wall at x
			// = 0.
			GameObject emitter = Scenes.Obj("Emitter", null, 3, 1, 0);
			emitter.AddComponent<TPNode>();
			TPSound sound = emitter.AddComponent<TPSound>();
			sound.audioSourcePrefab = Scenes.FilteredSourcePrefab("TPSoundSource", Placeholders.Clip("tp_knock", 1.5f), 60);
			sound.reverbSourcePrefab = Scenes.FilteredSourcePrefab("TPReverbSource", Placeholders.Clip("tp_knock_reverb", 2), 60);
		}

		// Nodes carry a box and a body, which the prototype drops into the rooms and then removes.
		static TPNode TPNode(string name, float x, float z)
		{
			GameObject go = Scenes.Obj(name, null, x, 1, z);
			Scenes.Box(go, 0.2f, 0.2f, 0.2f);
			go.AddComponent<Rigidbody>().isKinematic = true;
			return go.AddComponent<TPNode>();
		}

		// The rooms start solid (the prototype makes them triggers after 5 s) and list their nodes, as the
		// nodes falling into them would.
		static TPVolume TPVolume(string name, float x, params TPNode[] nodes)
		{
			TPVolume volume = Room(name, x, false).AddComponent<TPVolume>();
			// The nodes are appended to the volume's list, so any nodes already in it stay.
			volume.nodes.AddRange(nodes);
			return volume;
		}

		// ---- sound-displacement: DisplacementAStar, DisplacementVolume, DisplacementNode ----

		public static void BuildDisplacement()
		{
			Host.RegisterLevel(LevelDisplacement, BuildDisplacementLevel);
			Application.LoadLevel(LevelDisplacement);
		}

		static void BuildDisplacementLevel()
		{
			Scenes.MainCamera("SceneCamera", 10, 15, -15);
			// Character(20) puts the listener in room C, two rooms from the source node in room A.
			GameObject character = Character(20);
			// Marked as the listener; it is the path's destination below.
			DisplacementNode listener = Scenes.Obj("ListenerNode", character).AddComponent<DisplacementNode>();
			listener.isListener = true;
			CharacterController cc = character.GetComponent<CharacterController>();

			DisplacementNode source = DNode("SourceNode", 0, 2), ab = DNode("DoorAB", 5, 0), b = DNode("NodeB", 10, 3),
				bc = DNode("DoorBC", 15, 0), c = DNode("NodeC", 20, -2);

			GameObject ghost = Scenes.Obj("AudioGhost");
			AudioSource ghostSource = ghost.AddComponent<AudioSource>();
			ghostSource.clip = Placeholders.Clip("displacement_hum", 2);
			ghostSource.maxDistance = 60;
			// playOnAwake is off on both sources, so neither starts playing by itself when
			// created.
			ghostSource.playOnAwake = false;
			ghost.AddComponent<AudioLowPassFilter>();
			ghost.AddComponent<AudioHighPassFilter>();
			// The reverb source gets its own pair of filters, separate from the ghost's.
			GameObject reverbGO = Scenes.Obj("Reverb", ghost);
			AudioSource reverb = reverbGO.AddComponent<AudioSource>();
			reverb.clip = Placeholders.Clip("displacement_hum_reverb", 2.5f);
			reverb.maxDistance = 60;
			reverb.playOnAwake = false;
			reverbGO.AddComponent<AudioLowPassFilter>();
			reverbGO.AddComponent<AudioHighPassFilter>();

			DisplacementAStar aStar = Scenes.Obj("AStar").AddComponent<DisplacementAStar>();
			// The path runs from the source node in room A to the listener node on the character.
			aStar.startingNode = source;
			aStar.destinationNode = listener;
			aStar.audioGhost = ghost;
			aStar.reverb = reverb;
			aStar.findPath = true;
			aStar.character = cc;

			// RoomA, which holds the source node and DoorAB, is the only room given the path
			// finder.
			DVolume("RoomA", 0, cc, aStar, source, ab);
			DVolume("RoomB", 10, cc, null, ab, b, bc);
			DVolume("RoomC", 20, cc, null, bc, c);
		}

		static DisplacementNode DNode(string name, float x, float z)
		{
			return Scenes.Obj(name, null, x, 1, z).AddComponent<DisplacementNode>();
		}

		// Only the source room knows the path finder: entering it stops the path finding.
		static void DVolume(string name, float x, CharacterController character, DisplacementAStar aStar, params DisplacementNode[] nodes)
		{
			DisplacementVolume volume = Room(name, x).AddComponent<DisplacementVolume>();
			volume.character = character;
			volume.aStar = aStar;
			// Derived from aStar: true for RoomA, and false for RoomB and RoomC, which get null.
			volume.isSourceVolume = aStar != null;
			volume.nodes.AddRange(nodes);
		}
	}
}
