// Scene `menu`: the game. Levels MainMenu, Playground, Deathmatch and TeamDeathmatch; the prefabs of the
// managers, the controller, the marine and its weapon; the master server and a game server per multiplayer
// level, plus one listed host whose server is not running.
using UnityEngine;
using StandIns;
using NetworkView = uLink.NetworkView;

namespace Example
{
	/// <summary>
	/// Everything is made here in one pass: the skins, then the prefabs (which read gameSkin), then
	/// the servers, then the four level builders registered by name, and only then is MainMenu
	/// loaded.
	/// </summary>
	public static class MenuScene
	{
		/// <summary>
		/// Each name is used twice: as the key given to Host.RegisterLevel and
		/// Application.LoadLevel, and as the level argument given to the game servers and master
		/// entries, so renaming one changes both uses together.
		/// </summary>
		public const string MainMenu = "MainMenu", Playground = "Playground",
			Deathmatch = "Deathmatch", TeamDeathmatch = "TeamDeathmatch";
		/// <summary>
		/// MasterPort is both where uLink.MasterServer is pointed and where the master is started;
		/// DeathmatchPort and TeamDeathmatchPort each get a running game server, while OfflinePort
		/// is only listed with the master.
		/// </summary>
		public const int MasterPort = 23466, DeathmatchPort = 7101, TeamDeathmatchPort = 7102, OfflinePort = 7103;

		/// <summary>
		/// Set by MakeSkins and read later by GameUI, ChatGUI, the game modes and MakeWeapon;
		/// before MakeSkins runs both are null.
		/// </summary>
		static GUISkin gameSkin, watermarkSkin;
		/// <summary>
		/// Made once in MakePrefabs and handed to every level's GlobalManager by Common, so each
		/// level load reuses the same two prefab objects.
		/// </summary>
		static GameManager gameManagerPrefab;
		static ImpactEffectManager impactEffectManagerPrefab;

		/// <summary>Builds the scene and loads MainMenu.</summary>
		public static void Build()
		{
			// Skins must come before prefabs: MakeWeapon stores gameSkin on the weapon, and with
			// the order swapped it would store null.
			MakeSkins();
			// Prefabs are made before any level can load: Common copies the two manager prefabs
			// into each level, and BuildPlayground gives the lamp the metal material created here.
			MakePrefabs();
			StartServers();
			Host.RegisterLevel(MainMenu, BuildMainMenu);
			Host.RegisterLevel(Playground, BuildPlayground);
			// Both multiplayer levels share one builder; the flag picks the game mode component
			// and the respawn layout.
			Host.RegisterLevel(Deathmatch, () => BuildMultiplayerLevel(false));
			Host.RegisterLevel(TeamDeathmatch, () => BuildMultiplayerLevel(true));
			Application.LoadLevel(MainMenu);
		}

		static void StartServers()
		{
			// uLink's master server address is set to the same host and port that the local master
			// is started on two lines below.
			uLink.MasterServer.ipAddress = Scenes.LocalHost;
			uLink.MasterServer.port = MasterPort;
			MasterServerStandIn master = MasterServerStandIn.Start(Scenes.LocalHost, MasterPort);
			Scenes.StartGameServer(DeathmatchPort, Deathmatch, false);
			Scenes.StartGameServer(TeamDeathmatchPort, TeamDeathmatch, true);
			// Each entry names the level its server runs, so this Deathmatch entry matches the
			// server just started on DeathmatchPort with level Deathmatch.
			master.RegisterHost("Deathmatch", "Example Deathmatch", Deathmatch, 0, 16, Scenes.LocalHost, DeathmatchPort, 20);
			master.RegisterHost("Deathmatch", "Example Team Deathmatch", TeamDeathmatch, 0, 16, Scenes.LocalHost, TeamDeathmatchPort, 60);
			// All three entries share the game type "Deathmatch"; this one points at OfflinePort,
			// where no server was started, so the list holds a host that cannot be joined.
			master.RegisterHost("Deathmatch", "Offline Server", Deathmatch, 0, 8, Scenes.LocalHost, OfflinePort, 90);
		}

		// ---- art ----

		static void MakeSkins()
		{
			// The names become the skin's custom styles, so any style the UI, game modes, weapon
			// or chat look up by name has to be in this list to exist in the skin.
			gameSkin = Placeholders.Skin("GameSkin",
				// GameUI
				"Logo", "MenuBox", "MenuContainer", "MenuTopBarContainer", "MenuTopBarButton", "QuitButton",
				"MenuContentContainer", "SocialButton", "SocialToolTip", "PressSpaceBarLabel", "FPSCounter",
				"EnterNameHeadline", "EnterNameError", "StandardButton", "StandardButtonInactive",
				"MissionsHeaderLabel", "MissionsContainer", "MissionInfoThumbButton", "MissionInfoContainer",
				"MissionInfoNameLabel", "MissionInfoDescLabel", "ServersHeadlineContainer", "ServersHeadline",
				"ServersScrollViewContainer", "ServersInfoContainer", "ServersInfoLabel", "ServersInfoJoinButton",
				"SettingsScrollViewContainer", "SettingsHeaderLabel", "SettingsContainer", "SettingsSubHeaderLabel",
				"SettingsSubContainer", "SequenceButton", "MessageBoxContainer", "MessageBoxText",
				// game modes
				"ScoreboardBox", "ScoreboardNameLabel", "ScoreboardScoreLabel", "ScoreboardTopNameLabel",
				"ScoreboardTopScoreLabel", "TimeLabel", "ResultsBox", "ResultsHeaderContainer", "ResultsHeaderLabel",
				"ResultsPlayerContainer", "ResultsPlayerLabel", "ResultsTopPlayerLabel", "ScoreboardTeamBox",
				"ScoreboardTeamNameLabel", "ScoreboardTeamScoreLabel", "ScoreboardPlayerBox", "ResultsLabel",
				"ResultsHeaderTeamLabel", "ResultsHeaderScoreLabel", "ResultsPlayerBox", "ResultsPlayerScoreLabel",
				"TeamPlayerNameLabel",
				// weapon
				"WeaponInfoLabel",
				// chat (ChatGUI leaves its skin set for the GameUI controls drawn after it, so it shares this one)
				"ChatEntryNormalLabel", "ChatEntrySystemLabel", "ChatEntryGameLabel",
				"ChatEventNormalLabel", "ChatEventSystemLabel", "ChatEventGameLabel");
			// A second, separate skin, handed only to GameUI as watermarkSkin, with just the three
			// watermark label styles.
			watermarkSkin = Placeholders.Skin("WatermarkSkin",
				"WatermarkUpperLeftLabel", "WatermarkLowerLeftLabel", "WatermarkLowerRightLabel");
		}

		/// <summary>
		/// Each button gets two 32x32 textures named from the argument, e.g.
		/// Social("SocialTwitter") gives SocialTwitter and SocialTwitterHover.
		/// </summary>
		static GameUI.SocialButton Social(string name)
		{
			return new GameUI.SocialButton {
				normal = Placeholders.Texture(name, 32, 32),
				hover = Placeholders.Texture(name + "Hover", 32, 32),
			};
		}

		// ---- levels ----

		/// <summary>What every level has: the managers' creator, the consoles, a watch on the clock.</summary>
		static void Common()
		{
			// This GlobalManager is the only way the prefabs from MakePrefabs reach a level; it
			// gets the same two instances in every level.
			GlobalManager global = Scenes.Obj("GlobalManager").AddComponent<GlobalManager>();
			global.gameManagerPrefab = gameManagerPrefab;
			global.impactEffectManagerPrefab = impactEffectManagerPrefab;
			Scenes.Obj("SimpleConsole").AddComponent<SimpleConsole>();
			Scenes.Obj("DebugConsole").AddComponent<DebugConsole>();
			// ClockWatches feeds Time.time and Time.frameCount to DebugConsole watches each frame.
			Scenes.Obj("Watches").AddComponent<ClockWatches>();
		}

		static void BuildMainMenu()
		{
			Common();
			Scenes.MainCamera("MenuCamera", 0, 1, -10);
			Scenes.Obj("SteamManager").AddComponent<SteamManager>();

			// GameUI and ChatGUI share one object, which ChatGUI keeps across level loads.
			GameObject gui = Scenes.Obj("GUI");
			// The manual view IDs are kept distinct across the scene: 1 for the GUI object, 2 for
			// the game mode object, 3 for the GameManager prefab.
			gui.AddComponent<uLinkNetworkView>().SetManualViewID(1);
			GameUI ui = gui.AddComponent<GameUI>();
			ui.guiSkin = gameSkin;
			ui.watermarkSkin = watermarkSkin;
			ui.guiLargeLogoTexture = Placeholders.Texture("LogoLarge", 1024, 256);
			ui.guiMediumLogoTexture = Placeholders.Texture("LogoMedium", 768, 192);
			ui.guiSmallLogoTexture = Placeholders.Texture("LogoSmall", 512, 128);
			ui.guiMultiplayerTexture = Placeholders.Texture("Multiplayer", 256, 128);
			ui.guiPlaygroundTexture = Placeholders.Texture("PlaygroundHeader", 256, 128);
			// Both missions load the same Playground level; they differ only in thumbnail,
			// description and the presentation flag.
			ui.playgroundMissions = new[] {
				new GameUI.MissionInfo { scene = Playground, thumbnail = Placeholders.Texture("Playground", 256, 128),
					description = "Walk, shoot the lamp and the dummy, keep out of the rain.", presentation = false },
				new GameUI.MissionInfo { scene = Playground, thumbnail = Placeholders.Texture("PlaygroundPresentation", 256, 128),
					description = "The playground for a presentation: no help text.", presentation = true },
			};
			// Six social buttons, each built by Social with a texture pair named after the button.
			ui.btnSubscribe = Social("SocialSubscribe");
			ui.btnFacebook = Social("SocialFacebook");
			ui.btnTwitter = Social("SocialTwitter");
			ui.btnYouTube = Social("SocialYouTube");
			ui.btnSubmitFeedback = Social("SocialFeedback");
			ui.btnChangelog = Social("SocialChangelog");
			gui.AddComponent<ChatGUI>().skin = gameSkin;
		}

		static void Floor()
		{
			// The 60x1x60 box is centred 0.5 below the origin, so its top face is at y = 0; the
			// respawn points at y = 1 stand 1 above it.
			GameObject floor = Scenes.Obj("Floor", null, 0, -0.5f, 0);
			Scenes.Box(floor, 60, 1, 60);
		}

		static void Respawn(string name, int team, float x, float z)
		{
			// Every point is placed 1 above the floor's top, tagged Respawn and given a team: -1
			// for the free-for-all points, 0 or 1 for the two teams.
			GameObject go = Scenes.Obj(name, null, x, 1, z);
			go.tag = "Respawn";
			go.AddComponent<RespawnPoint>().teamIndex = team;
		}

		static void BuildPlayground()
		{
			Common();
			Floor();
			Scenes.MainCamera("SceneCamera", 0, 3, -12);
			// Both points face +z: the lamp straight ahead, the dummy a quarter turn to the right
			// (`mouse 45 0` at the default sensitivity of 2), the rain shelter behind.
			Respawn("Respawn1", -1, 0, 0);
			// The second point is 1 behind the first, so both share the same view of the lamp,
			// dummy and shelter.
			Respawn("Respawn2", -1, 0, -1);

			// The lamp stands 6 ahead of the respawn points at y 1.7, and its light child sits 0.3
			// above that, at 2.0.
			GameObject lamp = Scenes.Obj("Lamp", null, 0, 1.7f, 6);
			lamp.AddComponent<uLinkNetworkView>();
			GameObject bulb = Scenes.Obj("LampLight", lamp, 0, 0.3f, 0);
			Light light = bulb.AddComponent<Light>();
			light.intensity = 2;
			// ToggleLightDistance is given the same intensity, 2, as the Light on the same object.
			ToggleLightDistance toggle = bulb.AddComponent<ToggleLightDistance>();
			toggle.intensity = 2;
			toggle.distance = 25;
			GameObject hitBox = Scenes.Obj("LampHitBox", lamp);
			// The hit box gets the same metal instance that MakePrefabs assigned to the Metal
			// impact effect's material, so this lamp and that effect refer to one object.
			Scenes.Box(hitBox, 1, 1, 1).sharedMaterial = metal;
			LightHandler handler = lamp.AddComponent<LightHandler>();
			// The hit box's collider, added by Box just above, is the only entry in hitColliders.
			handler.hitColliders = new Collider[] { hitBox.GetComponent<Collider>() };
			handler.currentLightState = LightHandler.LightState.On;
			handler.hitPoints = 5; // a first hit (1 or 2 points) leaves 60 % or more: Impact
			handler.onLSD.sounds.sounds = new[] { Placeholders.Clip("LampHum", 4) };
			// Of the three states, only the damaged one loops; each gets its own sound and flicker
			// clips named from the given prefix.
			LampState(handler.impactLSD, "LampImpact", false);
			LampState(handler.damagedLSD, "LampDamaged", true);
			LampState(handler.killLSD, "LampKill", false);

			// The dummy stands 6 to the right of the points, at y 1, with a 0.8x2x2 box collider
			// centred on its origin.
			GameObject dummy = Scenes.Obj("Dummy", null, 6, 1, -0.5f);
			Scenes.Box(dummy, 0.8f, 2, 2);
			dummy.AddComponent<Animation>().AddClip(Placeholders.Animation("DummyIdle"), "DummyIdle");
			// With y = -1, the bones object sits at local -1 (world 0, the floor top) and
			// bones/Root at world 1, the dummy's own centre.
			Skeleton(dummy, -1);
			dummy.AddComponent<RagdollPrototype>().respawnTime = 10;

			GameObject rain = Scenes.Obj("RainManager");
			// RainListener sits on the same object as RainManager and logs every eventToggleRain.
			rain.AddComponent<RainManager>();
			rain.AddComponent<RainListener>();
			// The shelter is centred 7 behind the points; its 4x4x4 trigger box spans z from -9 to
			// -5 and carries the RainVolume.
			GameObject shelter = Scenes.Obj("Shelter", null, 0, 1, -7);
			Scenes.Box(shelter, 4, 4, 4, true);
			shelter.AddComponent<RainVolume>();
		}

		/// <summary>
		/// Every state gets the same min/max pairs (repeats 1 to 3, delay 0.1 to 0.5 s, animation
		/// speed 2 to 4). Only the clips differ: for "LampImpact" they are LampImpact (0.5 s) and
		/// LampImpactFlicker (0.3 s).
		/// </summary>
		static void LampState(LightHandler.LightStateDefinition state, string clip, bool loop)
		{
			state.animate = true;
			state.loop = loop;
			state.repeatsMin = 1;
			state.repeatsMax = 3;
			state.delayTimeMin = 0.1f;
			state.delayTimeMax = 0.5f;
			state.animSpeedMin = 2;
			state.animSpeedMax = 4;
			state.sounds.sounds = new[] { Placeholders.Clip(clip, 0.5f) };
			state.animSounds.sounds = new[] { Placeholders.Clip(clip + "Flicker", 0.3f) };
		}

		static void BuildMultiplayerLevel(bool teams)
		{
			Common();
			Floor();
			Scenes.MainCamera("SceneCamera", 0, 10, -20);
			GameObject mode = Scenes.Obj("GameMode");
			// The NetworkView here is uLink's, through the alias at the top; only one of the two
			// game mode components is then added, chosen by teams.
			mode.AddComponent<NetworkView>().SetManualViewID(2);
			if (teams) {
				GameModeTeamDeathmatch tdm = mode.AddComponent<GameModeTeamDeathmatch>();
				tdm.guiSkin = gameSkin;
				tdm.playerIconOverHead = Placeholders.Texture("PlayerIconOverHead", 16, 16);
				// Team 0 spawns near (-11, -10) and team 1 near (11, 10), diagonally opposite on
				// the 60x60 floor.
				Respawn("RespawnDelta1", 0, -10, -10);
				Respawn("RespawnDelta2", 0, -12, -10);
				Respawn("RespawnGamma1", 1, 10, 10);
				Respawn("RespawnGamma2", 1, 12, 10);
			}
			else {
				mode.AddComponent<GameModeDeathmatch>().guiSkin = gameSkin;
				// The four free-for-all points sit at the corners of a 20 by 20 square around the
				// floor's centre.
				Respawn("Respawn1", -1, -10, -10);
				Respawn("Respawn2", -1, 10, -10);
				Respawn("Respawn3", -1, 10, 10);
				Respawn("Respawn4", -1, -10, 10);
			}
		}

		// ---- prefabs ----

		static PhysicMaterial metal;

		static void MakePrefabs()
		{
			// metal is created first because Impact("Metal") below and the Playground lamp both
			// use this same instance.
			metal = new PhysicMaterial("Metal");

			// The controller prefab is registered with uLink under the name MarineController and
			// is also stored directly on the GameManager prefab.
			GameObject controllerGO = Scenes.Prefab("MarineController");
			MarineController controller = controllerGO.AddComponent<MarineController>();
			controller.guiDeathOverlay = Placeholders.Texture("DeathOverlay", 64, 64);
			controller.guiTookDamageOverlay = Placeholders.Texture("TookDamageOverlay", 64, 64);
			uLink.Network.RegisterPrefab("MarineController", controllerGO);

			// MakeWeapon runs before MakeMarine because the marine and its rendering both keep a
			// reference to the weapon prefab.
			Marine marine = MakeMarine(MakeWeapon());

			gameManagerPrefab = Scenes.Prefab("GameManager").AddComponent<GameManager>();
			gameManagerPrefab.GetComponent<NetworkView>().SetManualViewID(3);
			gameManagerPrefab.marinePrefab = marine;
			gameManagerPrefab.controllerPrefab = controller;
			// mainMenuLevel gets the same MainMenu name that Build registers with Host.
			gameManagerPrefab.mainMenuLevel = MainMenu;

			impactEffectManagerPrefab = Scenes.Prefab("ImpactEffectManager").AddComponent<ImpactEffectManager>();
			// The default effect is built like the Metal one; only the Metal entry gets a
			// material, the shared metal instance.
			impactEffectManagerPrefab.defaultEffect = Impact("Default");
			ImpactEffectManager.ImpactEffect metalEffect = Impact("Metal");
			metalEffect.material = metal;
			impactEffectManagerPrefab.effects = new[] { metalEffect };
		}

		/// <summary>
		/// For kind "Metal" this makes prefab ImpactMetal with a Sparks particle child, and prefab
		/// ImpactMetalAudio holding three 0.4 s clips, ImpactMetal1 to ImpactMetal3.
		/// </summary>
		static ImpactEffectManager.ImpactEffect Impact(string kind)
		{
			GameObject particles = Scenes.Prefab("Impact" + kind);
			Scenes.Prefab("Sparks", particles).AddComponent<ParticleSystem>();
			AudioEvent audio = Scenes.Prefab("Impact" + kind + "Audio").AddComponent<AudioEvent>();
			audio.clips = Placeholders.Clips("Impact" + kind, 0.4f, 3);
			return new ImpactEffectManager.ImpactEffect {
				particleEmitterPrefab = particles.AddComponent<CombinedParticleEmitters>(),
				audioEventPrefab = audio,
			};
		}

		/// <summary>The skeleton the game's code finds (camera bone, ragdoll bones, arms for the IK), under
		/// root/bones; rootY places bones/Root (the hips) 1 above the model's origin.</summary>
		static void Skeleton(GameObject root, float y)
		{
			// This spine prefix is shared by the neck, head, camera bone and both arm chains; Arm
			// builds the same prefix on its own, so the two must change together.
			const string spine = "bones/Root/SpineA/SpineB/SpineC";
			Scenes.Bone(root, "bones", 0, y, 0);
			// bones/Root is always 1 above bones, so its height over the model origin is y + 1: 1
			// for the marine models, 0 for the dummy.
			Scenes.Bone(root, "bones/Root", 0, 1, 0);
			Scenes.Bone(root, "bones/Root/LeftHip", -0.15f, -0.1f, 0);
			Scenes.Bone(root, "bones/Root/LeftHip/LeftKnee", 0, -0.45f, 0);
			Scenes.Bone(root, "bones/Root/RightHip", 0.15f, -0.1f, 0);
			Scenes.Bone(root, "bones/Root/RightHip/RightKnee", 0, -0.45f, 0);
			Scenes.Bone(root, "bones/Root/SpineA", 0, 0.1f, 0);
			Scenes.Bone(root, "bones/Root/SpineA/SpineB", 0, 0.15f, 0);
			Scenes.Bone(root, spine, 0, 0.15f, 0);
			Scenes.Bone(root, spine + "/Neck", 0, 0.15f, 0);
			Scenes.Bone(root, spine + "/Neck/Head", 0, 0.1f, 0);
			// The Cam bone sits 0.05 above the head and 0.1 in front of it.
			Scenes.Bone(root, spine + "/Neck/Head/Cam", 0, 0.05f, 0.1f);
			Scenes.Bone(root, spine + "/LeftClavicle", -0.1f, 0.1f, 0);
			Scenes.Bone(root, spine + "/LeftClavicle/LeftArm", -0.1f, 0, 0);
			Scenes.Bone(root, spine + "/LeftClavicle/LeftArm/LeftElbow", 0, -0.3f, 0);
			Scenes.Bone(root, spine + "/LeftClavicle/LeftArm/LeftElbow/LeftHand", 0, -0.25f, 0);
			Scenes.Bone(root, spine + "/RightClavicle", 0.1f, 0.1f, 0);
			Scenes.Bone(root, spine + "/RightClavicle/RightArm", 0.1f, 0, 0);
			// The right elbow is named RghtElbow here, and MakeMarine passes that same spelling to
			// Arm; the paths only resolve while the two match.
			Scenes.Bone(root, spine + "/RightClavicle/RightArm/RghtElbow", 0, -0.3f, 0);
			Scenes.Bone(root, spine + "/RightClavicle/RightArm/RghtElbow/RightHand", 0, -0.25f, 0);
		}

		static IKArmSolver Arm(string side, string elbow)
		{
			// For Arm("Left", "LeftElbow") the three paths end in LeftClavicle/LeftArm,
			// LeftArm/LeftElbow and LeftElbow/LeftHand, the bones that Skeleton makes.
			string arm = "bones/Root/SpineA/SpineB/SpineC/" + side + "Clavicle/" + side + "Arm";
			return new IKArmSolver {
				upperArmPath = arm,
				forearmPath = arm + "/" + elbow,
				handPath = arm + "/" + elbow + "/" + side + "Hand",
			};
		}

		static GameObject MarineModel(string name)
		{
			// The model is a PrefabRoot so the bones Skeleton adds under it are made as prefab
			// objects, not scene objects.
			GameObject model = Scenes.PrefabRoot(name);
			model.AddComponent<Animation>();
			Scenes.Prefab(name + "Mesh", model).AddComponent<SkinnedMeshRenderer>();
			Skeleton(model, 0);
			return model;
		}

		static Marine MakeMarine(WeaponSMG weapon)
		{
			GameObject go = Scenes.Prefab("Marine");
			Marine marine = go.AddComponent<Marine>();
			// The CharacterController is fetched, not added, and sized to height 2 and radius 0.4.
			CharacterController cc = go.GetComponent<CharacterController>();
			cc.height = 2;
			cc.radius = 0.4f;
			marine.weaponSMGprefab = weapon;

			GameObject camera = Scenes.Prefab("FirstPersonCamera");
			// The first-person camera prefab is tagged MainCamera and carries its own
			// AudioListener, as the scene cameras made by Scenes.MainCamera do.
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<AudioListener>();
			camera.AddComponent<Helmet>();
			Animation visor = Scenes.Prefab("Visor", camera).AddComponent<Animation>();
			visor.AddClip(Placeholders.Animation("open"), "open");
			visor.AddClip(Placeholders.Animation("close"), "close");

			GameObject audio = Scenes.Prefab("MarineAudio");
			audio.AddComponent<MarineAudio>();

			MarineRendering rendering = go.AddComponent<MarineRendering>();
			// One materials array instance is shared by the first- and third-person assets.
			Material[] materials = { Placeholders.Material("MarineArmor") };
			rendering.firstPersonAsset = new MarineRendering.CharacterAsset { modelPrefab = MarineModel("MarineModel1P"), assignMaterials = materials };
			rendering.thirdPersonAsset = new MarineRendering.CharacterAsset { modelPrefab = MarineModel("MarineModel3P"), assignMaterials = materials };
			rendering.weaponPrefab = weapon;
			rendering.firstPersonCameraPrefab = camera;
			rendering.marineAudioPrefab = audio;
			rendering.clipIdle = Placeholders.Animation("idle");
			rendering.clipWalkForward = Placeholders.Animation("walk_forward");
			rendering.clipWalkBackward = Placeholders.Animation("walk_backward");
			rendering.clipWalkStrafeLeft = Placeholders.Animation("walk_strafe_left");
			rendering.clipWalkStrafeRight = Placeholders.Animation("walk_strafe_right");
			rendering.clipAddLookUp = Placeholders.Animation("add_look_up");
			rendering.clipAddLookDown = Placeholders.Animation("add_look_down");
			rendering.clipAddLookLeft = Placeholders.Animation("add_look_left");
			rendering.clipAddLookRight = Placeholders.Animation("add_look_right");
			rendering.clipAddReload = Placeholders.Animation("add_reload");
			rendering.clipWeaponIdle = Placeholders.Animation("weapon_idle");
			rendering.clipWeaponWalk = Placeholders.Animation("weapon_walk");
			rendering.leftIKArmSolver = Arm("Left", "LeftElbow");
			rendering.rightIKArmSolver = Arm("Right", "RghtElbow");
			return marine;
		}

		static WeaponSMG MakeWeapon()
		{
			// The SMG model is a PrefabRoot so its bones are prefab objects; every attach point
			// hangs off bones/Root, which is 0.2 in front of the origin, so BulletExit at 0.45 is
			// 0.65 in front.
			GameObject model = Scenes.PrefabRoot("SMGModel");
			model.AddComponent<Animation>();
			Scenes.Prefab("SMGMesh", model).AddComponent<SkinnedMeshRenderer>();
			Scenes.Bone(model, "bones/Root", 0, 0, 0.2f);
			Scenes.Bone(model, "bones/Root/AttachLeftHand", 0, -0.05f, 0.25f);
			Scenes.Bone(model, "bones/Root/AttachRightHand", 0, -0.08f, 0);
			Scenes.Bone(model, "bones/Root/Scope", 0, 0.08f, 0.05f);
			Scenes.Bone(model, "bones/Root/IronSightFront", 0, 0.06f, 0.3f);
			Scenes.Bone(model, "bones/Root/IronSightBack", 0, 0.06f, 0);
			Scenes.Bone(model, "bones/Root/Buttstock", 0, 0, -0.2f);
			Scenes.Bone(model, "bones/Root/Mag", 0, -0.1f, 0.1f);
			Scenes.Bone(model, "bones/Root/BulletExit", 0, 0, 0.45f);
			Scenes.Bone(model, "bones/Root/Extension1", 0.03f, 0, 0.3f);

			GameObject muzzle = Scenes.Prefab("MuzzleFlash");
			Scenes.Prefab("Flash", muzzle).AddComponent<ParticleSystem>();
			CombinedFXEmitters muzzleFX = muzzle.AddComponent<CombinedFXEmitters>();

			WeaponSMGAudio audio = Scenes.Prefab("WeaponSMGAudio").AddComponent<WeaponSMGAudio>();
			audio.fireLoopClip = Placeholders.Clip("smg_fire_loop", 1);
			audio.fireOneShotClip = Placeholders.Clip("smg_fire_one", 0.1f);
			audio.endFireClip = Placeholders.Clip("smg_fire_end", 0.3f);
			audio.reloadClip = Placeholders.Clip("smg_reload", 2.2f);

			GameObject flashlight = Scenes.Prefab("Flashlight");
			flashlight.AddComponent<Light>().type = LightType.Spot;
			Scenes.Prefab("BounceLight", flashlight).AddComponent<Light>().intensity = 0.5f;
			GameObject laser = Scenes.Prefab("Laser");
			Scenes.Prefab("LaserMesh", laser).AddComponent<MeshRenderer>();
			Scenes.Prefab("LaserDot", laser).AddComponent<Light>();

			GameObject go = Scenes.Prefab("WeaponSMG");
			go.AddComponent<NetworkView>();
			WeaponSMG weapon = go.AddComponent<WeaponSMG>();
			weapon.weaponPrefab = model;
			weapon.weaponMaterials = new[] { Placeholders.Material("SMG") };
			weapon.scopePrefab = Scenes.Prefab("SMGScope");
			weapon.magPrefab = Scenes.Prefab("SMGMag");
			weapon.muzzleFlashFXPrefab = muzzleFX;
			weapon.weaponAudioPrefab = audio;
			weapon.guiSkin = gameSkin;
			weapon.hipAccuracy = new WeaponSMG.Accuracy();
			weapon.clipWeaponSwayUp = Placeholders.Animation("sway_up");
			weapon.clipWeaponSwayDown = Placeholders.Animation("sway_down");
			weapon.clipWeaponSwayLeft = Placeholders.Animation("sway_left");
			weapon.clipWeaponSwayRight = Placeholders.Animation("sway_right");
			weapon.clipWeaponReload = Placeholders.Animation("reload");
			WeaponLight weaponLight = go.AddComponent<WeaponLight>();
			// One flashlight prefab and one laser prefab fill both the first- and third-person
			// slots.
			weaponLight.flashLightPrefab1p = weaponLight.flashLightPrefab3p = flashlight;
			weaponLight.laserPrefab1p = weaponLight.laserPrefab3p = laser;
			return weapon;
		}
	}

	/// <summary>Prints RainManager's event (the example's listener; the game has none of its own).</summary>
	public class RainListener : MonoBehaviour
	{
		/// <summary>
		/// Paired with OnDisable, so a disabled or destroyed listener leaves the static event, and
		/// re-enabling does not add Print twice.
		/// </summary>
		void OnEnable()
		{
			RainManager.eventToggleRain += Print;
		}

		void OnDisable()
		{
			RainManager.eventToggleRain -= Print;
		}

		static void Print(bool raining)
		{
			Debug.Log("RainManager: rain " + (raining ? "on" : "off"));
		}
	}

	/// <summary>Watch vars for DebugConsole: the clock (nothing in the game registers one).</summary>
	public class ClockWatches : MonoBehaviour
	{
		WatchFloat time;
		WatchInt frames;

		void Awake()
		{
			// The watches are made once in Awake; Update only writes the current clock values into
			// them.
			time = new WatchFloat("Time.time");
			frames = new WatchInt("Time.frameCount");
		}

		void Update()
		{
			time.Value = Time.time;
			frames.Value = Time.frameCount;
		}
	}
}
