using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	/// <summary>
	/// The Playground mission of the `menu` scene, entered as a person does, and
	/// the rules of the gameplay classes it rests on.
	/// </summary>
	public class GameplayTests : IDisposable
	{
		// The player's settings live for the whole process: the ones these tests change go back after each.
		string name;
		Vector2 sensitivity;
		bool invert;

		// Escape past the intro, a name, OK, the Playground mission, and the level loaded.
		Session Playground()
		{
			var s = new Session("menu");
			name = UserManager.PlayerName;
			sensitivity = UserManager.MouseSensitivity;
			invert = UserManager.InvertMouse;
			s.Do("key Escape", "type Annie", "click OK", "click Playground", "wait 1");
			return s;
		}

		public void Dispose()
		{
			if (name != null) {
				UserManager.PlayerName = name;
				UserManager.MouseSensitivity = sensitivity;
				UserManager.InvertMouse = invert;
			}
		}

		// As Playground, then Space spawns the local marine.
		Session Spawned()
		{
			Session s = Playground();
			s.Do("key Space");
			return s;
		}

		static string Ammo(Session s)
		{
			string line = s.Gui.FirstOrDefault(c => c.EndsWith("style WeaponInfoLabel"));
			return line == null ? null : line.Split('"')[1];
		}

		static T Find<T>(string name) where T : Component
		{
			GameObject go = GameObject.Find(name);
			return go == null ? null : go.GetComponent<T>();
		}

		static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
		{
			Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + ", was " + actual);
		}

		[Fact]
		public void SpaceSpawnsAMarineWithItsWeaponAtARespawnPointInFirstPerson()
		{
			using (Session s = Playground()) {
				Assert.True(s.Shows("Press [SPACE] to spawn"));
				Assert.Null(GameObject.Find("Marine(Clone)"));

				s.Do("key Space");
				Marine marine = Find<Marine>("Marine(Clone)");
				Assert.NotNull(marine);
				Assert.Same(marine, Marine.LocalMarine);
				Assert.Same(marine, MarineController.LocalController.Marine);
				Assert.Contains(new[] { "Respawn1", "Respawn2" }, n => (GameObject.Find(n).transform.position - marine.transform.position).magnitude < 0.01f);
				Assert.False(s.Shows("Press [SPACE] to spawn"));
				Assert.Equal("30", Ammo(s));

				// The weapon is the marine's, held at the first-person camera's bone.
				WeaponSMG weapon = Find<WeaponSMG>("WeaponSMG(Clone)");
				Assert.Same(weapon, marine.Weapon);
				Assert.Same(marine, weapon.MarineOwner);
				Transform camera = Camera.main.transform;
				Assert.Equal("FirstPersonCamera(Clone)", camera.name);
				Assert.Null(GameObject.Find("SceneCamera"));
				Assert.Same(camera.parent, weapon.transform.parent);
				Assert.Same(marine.transform, camera.root);

				// The first-person model, not the third-person one, and its right hand on the grip (IK).
				Assert.NotNull(marine.transform.Find("MarineModel1P(Clone)"));
				Assert.Null(marine.transform.Find("MarineModel3P(Clone)"));
				Transform hand = marine.transform.Find("MarineModel1P(Clone)/bones/Root/SpineA/SpineB/SpineC/RightClavicle/RightArm/RghtElbow/RightHand");
				Near(weapon.GetRightHandAttachTransform().position, hand.position);
			}
		}

		[Fact]
		public void KeysAndMouseMoveAndTurnTheMarineWithSensitivityAndInvert()
		{
			using (Session s = Spawned()) {
				UserManager.MouseSensitivity = new Vector2(2, 2); // the default
				UserManager.InvertMouse = false;
				Marine marine = Marine.LocalMarine;
				Vector3 start = marine.transform.position;
				s.Do("hold W", "wait 1", "release W", "wait 0.5");
				Vector3 walked = marine.transform.position - start;
				Assert.InRange(walked.z, 4f, 5.2f); // 5 m/s after a short acceleration
				Assert.InRange(Mathf.Abs(walked.x) + Mathf.Abs(walked.y), 0f, 0.01f);

				// A quarter turn at the default sensitivity of 2, then D walks along -z.
				s.Do("mouse 45 0");
				Assert.Equal(90f, marine.transform.eulerAngles.y, 2);
				start = marine.transform.position;
				s.Do("hold D", "wait 0.5", "release D");
				Assert.True(marine.transform.position.z < start.z - 1.5f, "D walked from " + start + " to " + marine.transform.position);

				UserManager.MouseSensitivity = new Vector2(1, 1);
				s.Do("mouse 45 0", "mouse 0 10");
				Assert.Equal(135f, marine.transform.eulerAngles.y, 2);
				Assert.Equal(0.1f, marine.ViewPitch, 3);
				UserManager.InvertMouse = true;
				s.Do("mouse 0 10");
				Assert.Equal(0f, marine.ViewPitch, 3);
			}
		}

		[Fact]
		public void HoldingFireShootsEvery85MillisecondsUntilTheMagazineIsEmpty()
		{
			using (Session s = Spawned()) {
				var hits = new List<HitInfo>();
				GameObject.Find("LampHitBox").GetComponent<HitInfoBroadcaster>().TakeHitInfo += (sender, e) => hits.Add(e.hitInfo);
				ParticleSystem sparks = GameObject.Find("ImpactEffectManager(Clone)").transform.Find("ImpactMetal(Clone)/Sparks").GetComponent<ParticleSystem>();
				int mark = s.Lines.Count;

				// The first shot on the press, right after spawning: one round, one hit on the lamp.
				s.Do("hold Mouse0");
				Assert.Equal("29", Ammo(s));
				HitInfo hit = Assert.Single(hits);
				Assert.Same(MarineController.LocalController, hit.damagedBy);
				Near(new Vector3(0, 1.7f, 5.5f), hit.hit.point, 0.1f);
				Assert.Equal(10, sparks.particleCount);
				Near(hit.hit.point, sparks.transform.position);
				Assert.Single(s.Printed("[Audio] play smg_fire_loop", mark));
				Assert.Single(s.Printed("[Audio] play ImpactMetal", mark), l => l.Contains("at (0.0, 1.7, 5.5)"));

				// 0.9 s more: ten intervals of 0.085 s.
				s.Do("wait 0.9");
				Assert.Equal("19", Ammo(s));

				// Empty: it stops at 0 and ends the loop, though the button is still held.
				s.Do("wait 2");
				Assert.Equal("0", Ammo(s));
				Assert.Single(s.Printed("[Audio] play smg_fire_end", mark));
				int shots = s.Printed("[Audio] play smg_fire_one", mark).Count;
				Assert.Equal(30, shots);
				s.Do("wait 0.5", "release Mouse0");
				Assert.Equal(shots, s.Printed("[Audio] play smg_fire_one", mark).Count);
				Assert.Equal("0", Ammo(s));
			}
		}

		[Fact]
		public void ReloadShowsAStarFor2Point2SecondsThenAFullMagazine()
		{
			using (Session s = Spawned()) {
				// Harmless mistake: a full magazine does not reload.
				int mark = s.Lines.Count;
				s.Do("key R");
				Assert.Equal("30", Ammo(s));
				Assert.Empty(s.Printed("smg_reload", mark));

				s.Do("key Mouse0");
				Assert.Equal("29", Ammo(s));
				s.Do("key R");
				Assert.Equal("*", Ammo(s));
				Assert.Single(s.Printed("[Audio] play smg_reload", mark));
				s.Do("wait 2.1");
				Assert.Equal("*", Ammo(s));
				s.Do("wait 0.2");
				Assert.Equal("30", Ammo(s));
			}
		}

		[Fact]
		public void FTogglesTheFlashlightGTheLaserWhichHidesWhileAiming()
		{
			using (Session s = Spawned()) {
				Assert.Null(GameObject.Find("Flashlight(Clone)"));
				Assert.Null(GameObject.Find("Laser(Clone)"));
				s.Do("key F");
				Assert.NotNull(GameObject.Find("Flashlight(Clone)"));
				s.Do("key F");
				Assert.Null(GameObject.Find("Flashlight(Clone)"));

				s.Do("key G");
				Assert.NotNull(GameObject.Find("Laser(Clone)"));
				s.Do("hold Mouse1");
				Assert.Null(GameObject.Find("Laser(Clone)"));
				s.Do("release Mouse1");
				Assert.NotNull(GameObject.Find("Laser(Clone)"));
				s.Do("key G");
				Assert.Null(GameObject.Find("Laser(Clone)"));
			}
		}

		[Fact]
		public void HOpensAndClosesTheVisor()
		{
			using (Session s = Spawned()) {
				Animation visor = Find<Animation>("Visor");
				Assert.False(visor.isPlaying);
				s.Do("key H");
				Assert.True(visor.IsPlaying("open"));
				s.Do("key H");
				Assert.True(visor.IsPlaying("close"));
				Assert.False(visor.IsPlaying("open"));
			}
		}

		[Fact]
		public void AMarineHitThreeTimesDiesAsARagdollAndDropsItsWeapon()
		{
			using (Session s = Spawned()) {
				MarineController me = MarineController.LocalController;
				Marine mine = me.Marine;

				// A second player's marine, spawned by the game for a controller of its own, in the line of fire.
				GameManager game = GameManager.Instance;
				MarineController other = (MarineController)Object.Instantiate(game.controllerPrefab);
				other.AuthPossessMarine(game.AuthSpawnMarine(other));
				Marine target = other.Marine;
				target.transform.position = mine.transform.position + new Vector3(0, 0, 3);
				WeaponSMG dropped = target.Weapon;

				s.Do("hold Mouse0", "wait 0.1");
				Assert.Equal("28", Ammo(s));
				Assert.True(target.IsAlive);
				s.Do("wait 0.1", "release Mouse0");
				Assert.Equal("27", Ammo(s));
				Assert.False(target.IsAlive);
				Assert.False(target.collider.enabled);
				Assert.Equal(1, me.Kills);
				Assert.Contains(target.GetComponentsInChildren<Rigidbody>(), r => !r.isKinematic && r.useGravity);
				Assert.Null(dropped.transform.parent);
				Assert.Equal(LayerMask.NameToLayer("Debris"), dropped.gameObject.layer);
				Assert.NotNull(dropped.GetComponent<Rigidbody>());

				// Hits on my own marine (the message a weapon sends to what it hits): a damage flash on each.
				for (int i = 0; i < 2; i++) {
					RaycastHit hit;
					Assert.True(Physics.Raycast(mine.transform.position + new Vector3(3, 0, 0), -Vector3.right, out hit, 10));
					Assert.Same(mine.collider, hit.collider);
					hit.collider.SendMessage("EventTakeHitInfo", new HitInfo(hit, -Vector3.right, 0, 0, other));
					s.Do("wait 0.02");
					Assert.Contains("Box \"\"", s.Gui);
					s.Do("wait 0.4");
					Assert.DoesNotContain("Box \"\"", s.Gui);
				}

				// K kills it: the death overlay for 5 s, then the prompt to spawn again.
				s.Do("key K");
				Assert.False(mine.IsAlive);
				Assert.Contains("Box \"\"", s.Gui);
				Assert.Equal(1, me.Kills); // no kill for killing oneself
				s.Do("wait 4.8");
				Assert.Contains("Box \"\"", s.Gui);
				Assert.False(s.Shows("Press [SPACE] to spawn"));
				s.Do("wait 0.3");
				Assert.DoesNotContain("Box \"\"", s.Gui);
				Assert.True(s.Shows("Press [SPACE] to spawn"));
				s.Do("key Space");
				Assert.True(me.IsAlive);
				Assert.NotSame(mine, me.Marine);
			}
		}

		[Fact]
		public void ShotsMakeTheLampFlickerThenDamagedThenKillIt()
		{
			using (Session s = Spawned()) {
				LightHandler lamp = Find<LightHandler>("Lamp");
				Light light = Find<Light>("LampLight");
				Assert.Equal(LightHandler.LightState.On, lamp.CurrentLightState);
				Assert.Equal(Color.white, light.color);
				int mark = s.Lines.Count;

				// One repetition a state, as each state before it ended: each new state still plays its flicker.
				lamp.impactLSD.repeatsMax = lamp.damagedLSD.repeatsMax = lamp.killLSD.repeatsMax = 1;
				var states = new List<LightHandler.LightState>();
				// Single shots, each long enough apart for a Damaged lamp's flicker to start (0.1 to 0.5 s).
				for (int shot = 0; shot < 6 && lamp.hitPoints > 0; shot++) {
					int before = s.Lines.Count;
					LightHandler.LightState last = lamp.CurrentLightState;
					s.Do("key Mouse0");
					states.Add(lamp.CurrentLightState);
					s.Do("wait 0.6");
					if (states.Last() != last && states.Last() != LightHandler.LightState.kill)
						Assert.NotEmpty(s.Printed("Flicker", before));
				}
				Assert.Equal(LightHandler.LightState.Impact, states[0]);
				Assert.Contains(LightHandler.LightState.Damaged, states);
				Assert.Equal(LightHandler.LightState.kill, states.Last());
				Assert.NotEmpty(s.Printed("[Audio] play LampImpactFlicker", mark));
				Assert.NotEmpty(s.Printed("[Audio] play LampDamaged", mark));

				s.Do("wait 3");
				Assert.NotEmpty(s.Printed("[Audio] play LampKillFlicker", mark));
				Assert.Equal(LightHandler.LightState.Off, lamp.CurrentLightState);
				Assert.False(light.enabled);
			}
		}

		[Fact]
		public void AHitDummyFallsAsARagdollAndStandsAgainAfterItsRespawnTime()
		{
			using (Session s = Spawned()) {
				GameObject dummy = GameObject.Find("Dummy");
				float respawnTime = dummy.GetComponent<RagdollPrototype>().respawnTime;
				int mark = s.Lines.Count;
				s.Do("mouse 45 0", "key Mouse0");
				Assert.False(dummy.collider.enabled);
				Assert.NotEmpty(dummy.GetComponentsInChildren<Rigidbody>());
				// No physic material on the dummy: the default impact.
				Assert.Single(s.Printed("[Audio] play ImpactDefault", mark));

				s.Do("wait " + (respawnTime - 0.2f));
				Assert.False(dummy.collider.enabled);
				s.Do("wait 0.3");
				Assert.True(dummy.collider.enabled);
				Assert.Empty(dummy.GetComponentsInChildren<Rigidbody>());
			}
		}

		[Fact]
		public void WalkingIntoTheShelterTurnsRainOffAndOutTurnsItOn()
		{
			using (Session s = Spawned()) {
				s.Do("hold S", "wait 1.5", "release S");
				Assert.Equal(new[] { "[Log] RainManager: rain off" }, s.Printed("RainManager"));
				s.Do("hold W", "wait 1.5", "release W");
				Assert.Equal(new[] { "[Log] RainManager: rain off", "[Log] RainManager: rain on" }, s.Printed("RainManager"));
			}
		}

		[Fact]
		public void ConsoleShowsNewestFirstKeepsAThousandF12HidesItAndWatchVarsShow()
		{
			using (Session s = Playground()) {
				for (int i = 0; i < 1001; i++)
					SimpleConsole.AddMessage("message " + i);
				s.Do("wait 0.02");
				List<string> gui = s.Gui.ToList();
				int first = gui.FindIndex(c => c.StartsWith("Label \"Messages:\""));
				Assert.True(first >= 0);
				List<string> messages = gui.Where(c => c.Contains(": message ")).ToList();
				Assert.Equal(1000, messages.Count);
				Assert.Contains(": message 1000\"", gui[first + 1]);
				Assert.Contains(": message 1\"", messages.Last());

				// The clock's watch vars, with their value this frame.
				Assert.Contains("Label \"Time.frameCount: " + Time.frameCount + "\" style label", gui);

				s.Do("key F12");
				Assert.False(s.Shows("Messages:"));
				Assert.False(s.Shows(": message "));
				s.Do("key F12");
				Assert.True(s.Shows("Messages:"));
			}
		}

		// Rule of MarineCharacterMotor (walking moves on the ground): in the air gravity pulls down to
		// -maxFallSpeed while the air acceleration turns toward the input, then it lands on the floor.
		[Fact]
		public void MotorFallsAtMostAtMaxFallSpeedAndLandsOnTheFloor()
		{
			using (new Session("menu")) {
				GameObject floor = new GameObject("TestFloor");
				floor.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
				floor.transform.position = new Vector3(0, -0.5f, 0);
				GameObject body = new GameObject("Body");
				body.transform.position = new Vector3(0, 60, 0);
				MarineCharacterMotor motor = body.AddComponent<MarineCharacterMotor>();
				MarineCharacterMotor.Movement m = motor.movement;
				motor.inputMoveDirection = Vector3.forward;

				motor.UpdateFunction(0.05f);
				Near(new Vector3(0, -m.gravity * 0.05f, m.maxAirAcceleration * 0.05f), m.velocity, 0.001f);
				Near(new Vector3(0, 60, 0) + m.velocity * 0.05f, body.transform.position, 0.001f);

				for (int i = 1; i < 60; i++)
					motor.UpdateFunction(0.05f);
				Assert.Equal(-m.maxFallSpeed, m.velocity.y, 3);
				Assert.Equal(m.maxSpeed, m.velocity.z, 3);

				for (int i = 0; i < 60; i++)
					motor.UpdateFunction(0.05f);
				Assert.True(body.GetComponent<CharacterController>().isGrounded);
				Assert.Equal(1f, body.transform.position.y, 3);
				Assert.Equal(0f, m.velocity.y, 3);
			}
		}

		// Rule of FixedCircularBuffer (Marine's proxy states): the oldest drops when full, 0 is the newest.
		[Fact]
		public void CircularBufferDropsTheOldestAndGetsTheNewestFirst()
		{
			var buffer = new FixedCircularBuffer<int>(3);
			for (int i = 1; i <= 4; i++)
				buffer.Push(i);
			Assert.Equal(3, buffer.Length);
			Assert.Equal(new[] { 4, 3, 2 }, Enumerable.Range(0, 3).Select(buffer.Get));
			Assert.Throws<ArgumentOutOfRangeException>(() => buffer.Get(3));
		}

		// Rules of the impact effects (the dummy is a collider with no material): a material
		// missing from the table gets the default effect, and an AudioEvent without clips plays nothing.
		[Fact]
		public void UnknownMaterialsGetTheDefaultImpactAndAnAudioEventWithoutClipsPlaysNothing()
		{
			using (Session s = new Session("menu")) {
				ImpactEffectManager impacts = ImpactEffectManager.Instance;
				PhysicMaterial metal = impacts.effects[0].material;
				var wood = new PhysicMaterial("Wood");
				Assert.Equal("ImpactDefaultAudio(Clone)", impacts.GetAudioEvent(wood).name);
				Assert.Same(impacts.GetAudioEvent(null), impacts.GetAudioEvent(wood));
				Assert.Same(impacts.GetParticleEmitter(null), impacts.GetParticleEmitter(wood));
				Assert.NotSame(impacts.GetParticleEmitter(metal), impacts.GetParticleEmitter(wood));

				AudioEvent silent = new GameObject("Silent").AddComponent<AudioEvent>();
				int mark = s.Lines.Count;
				Assert.Null(silent.Play());
				silent.clips = null;
				Assert.Null(silent.Play());
				s.Do("wait 0.02");
				Assert.Empty(s.Printed("[Audio]", mark));
			}
		}

		// Rule of ToggleLightDistance (the playground lamp): its light is on near the main camera, off far.
		[Fact]
		public void TheLampLightShinesOnlyNearTheMainCamera()
		{
			using (Session s = Playground()) {
				Light light = Find<Light>("LampLight");
				Assert.True(light.enabled);
				s.Do("move SceneCamera 0 3 -30");
				Assert.False(light.enabled);
				s.Do("move SceneCamera 0 3 -12");
				Assert.True(light.enabled);
			}
		}
	}
}
