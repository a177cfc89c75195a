using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof (uLink.NetworkView))]
[RequireComponent(typeof(MarineCharacterMotor))]
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(MarineLastUpdate))]
public class Marine : uLink.MonoBehaviour
{
	// networking vars
	int lastReceivedTick;
	bool pendingOwnerAdjustment = false;
	float timeAccumulator = 0.0f;
	
	// Used for replays
	int ownerTick;
	Vector3 pendingAdjustmentPos = Vector3.zero;
	Vector3 pendingAdjustmentVel = Vector3.zero;
	bool isHelmetOpen;
	bool dead;
	
	// static variables for managing all local marines
	static bool registeredCustomBitStreamCodecs = false;
	static List<Marine> allMarines = new List<Marine>();
	/// <summary>
	/// This is set only through SetLocallyControlledMarine and cleared in RemoveMarine.
	/// </summary>
	public static Marine localMarine = null;
	
	// component references
	CharacterController characterController;
	MarineCharacterMotor motor;
	
	List<Move> ownerMoves = new List<Move>();
	
	// move state, if controlled by local input and replicated
	State previousState = new State();
	State currentState = new State();

	public float fixedTimestep = 0.05f;
	
	bool ownerInterpolation = true;
	
	float viewPitch = 0.0f;
	
	// Get the list of all registered marines
	public static IList<Marine> AllMarines
	{
		get
		{
			return allMarines.AsReadOnly();
		}
	}
	
	public static Marine LocalMarine
	{
		get
		{
			return localMarine;
		}
	}
	
	/// <summary>
	/// Gets the view pitch.
	/// </summary>
	/// <value>The view pitch.</value>
	public float ViewPitch
	{
		get
		{
			return viewPitch;
		}
	}
	
	// aliases
	public bool IsLocallyControlled
	{
		get
		{
			return controller && controller.IsLocallyControlled;
		}
	}
	
	// Look input processed by CameraController in LateUpdate
	Vector2 inputMouse = Vector2.zero;
	
	public Vector2 InputMouse
	{
		get
		{
			return inputMouse;
		}
	}
	
	public WeaponSMG weaponSMGprefab;
	
	[NonSerialized]
	WeaponSMG currentWeapon;
	
	public WeaponSMG Weapon
	{
		get
		{
			return currentWeapon;
		}
	}
	
	[NonSerialized]
	MarineController controller;
	
	public MarineController Controller
	{
		get
		{
			return controller;
		}
	}
	
	// Smoothed velocity for proxies and the local owner, raw state velocity otherwise
	public Vector3 SmoothedVelocity
	{
		get
		{
			if (IsProxySmoothing() || IsLocallyControlled)
			{
				return smoothVelocity;
			}
			
			return currentState.velocity;
		}
	}
	
	// Smoothed view pitch for proxies, raw view pitch otherwise
	public float SmoothedViewPitch
	{
		get
		{
			if (IsProxySmoothing())
			{
				return smoothPitch;
			}
			
			return viewPitch;
		}
	}
	
	public static void AddMarine(Marine marine)
	{
		if (marine != null)
		{
			allMarines.Add(marine);
		}
	}
	
	public static void RemoveMarine(Marine marine)
	{
		if (marine != null)
		{
			allMarines.Remove(marine);
			
			if (localMarine == marine)
			{
				localMarine = null;
			}
		}
	}
	
	public static Marine GetMarineFromViewID(uLink.NetworkViewID viewID)
	{
		uLink.NetworkView view = uLink.NetworkView.Find(viewID);
		
		if (view != null)
		{
			return view.GetComponent<Marine>();
		}
		
		return null;
	}
	
	public static Marine GetMarineFromNetPlayer(uLink.NetworkPlayer player)
	{
		foreach (Marine marine in allMarines)
		{
			if (marine.networkView && marine.networkView.owner == player)
			{
				return marine;
			}
		}
		
		return null;
	}
	
	// Only the first locally controlled marine is kept
	public static bool SetLocallyControlledMarine(Marine marine)
	{
		if (localMarine == null)
		{
			localMarine = marine;
			return true;
		}
		
		return false;
	}
	
	public enum SmoothingModel {
		Off,
		Standard,
		EPIC
	}
	
	static SmoothingModel smoothingModel = SmoothingModel.Standard;
	
	// Smoothing State
	Vector3 smoothPosition = new Vector3();
	Quaternion smoothRotation = new Quaternion();
	Vector3 smoothVelocity = new Vector3();
	float smoothPitch = 0.0f;
	
	Vector3 epicLastPosition = new Vector3();
	Vector3 epicLastVelocity = new Vector3();
	Vector3 epicLastInterpPos = new Vector3();
	
	double epicLastUpdateTime = -1.0f;
	double epicSlopTime = 0.5;
	
	FixedCircularBuffer<State> proxyStates = new FixedCircularBuffer<State>(proxyStateBufferSize);
	const int proxyStateBufferSize = 200; // create a bounded queue of estimated snapshot times
	public float maxExtrapolation = 0.2f;
	double proxyTime = 0.0;
	double extrapolationTime = 0.0;
	State extrapolationState = null;
	
	

	const int cMaxHitPoints = 3;
	int hitpoints = cMaxHitPoints;

	public float maxPosErrorSqr = 0.0009f; // .03
	public float maxVelErrorSqr = (0.09f * 0.09f);
	
	public event EventHelmetToggle eventHelmetToggle;
	public delegate void EventHelmetToggle(bool isOpen);
	
	bool sendMoves = true;
	
	bool netrelevancy = true;
	
	const float debugDrawDuration = 30.0f;
	
	[NonSerialized]
	bool debugDrawEnabled = true;
	
	Color debugUpdatePhysicsColor = Color.white;
	Color debugLastColor = Color.red;
	
	Vector3 debugLastFramePosition;
	
	#region State and Move Classes
	class PlayerInput
	{
		public bool forward;
	    public bool backward;
	    public bool left;
	    public bool right;
		
		public PlayerInput()
		{
		}
		
		public override bool Equals(object other)
		{
			if (other == null || !(other is PlayerInput))
			{
				return false;
			}
			
			return this == (PlayerInput)other;
		}
		
		public override int GetHashCode()
		{
			int hash = 27;
			hash = (13 * hash) + forward.GetHashCode();
	        hash = (13 * hash) + backward.GetHashCode();
	        hash = (13 * hash) + left.GetHashCode();
	        hash = (13 * hash) + right.GetHashCode();
			return hash;
		}
		
		public static void SerializePlayerInput(uLink.BitStream stream, object obj, params object[] codecOptions)
		{
			PlayerInput input = (PlayerInput)obj;
			
			byte bits = 0;
			
			if (input.forward)
				bits |= (byte)(1 << 0);
			
			if (input.backward)
				bits |= (byte)(1 << 1);
			
			if (input.left)
				bits |= (byte)(1 << 2);
			
			if (input.right)
				bits |= (byte)(1 << 3);
			
			stream.Write<byte>(bits);
		}
		
		public static object DeSerializePlayerInput(uLink.BitStream stream, params object[] codecOptions)
		{
			PlayerInput input = new PlayerInput();
			
			byte bits = stream.Read<byte>();
			
			input.forward = (bits & 1<<0) != 0;
			input.backward = (bits & 1<<1) != 0;
			input.left = (bits & 1<<2) != 0;
			input.right = (bits & 1<<3) != 0;
			
			return input;
		}
		
		public static bool operator==(PlayerInput lhs, PlayerInput rhs)
		{ 
			return (lhs.forward == rhs.forward &&
				lhs.backward == rhs.backward &&
				lhs.left == rhs.left &&
				lhs.right == rhs.right);
		}
		
		public static bool operator!=(PlayerInput lhs, PlayerInput rhs)
		{
			return !(lhs == rhs);
		}
	}
	
	class State
	{
		public int tick;
		public double timestamp;
		
		public Vector3 position;
		public Vector3 velocity;
		public float yaw;
		public float pitch;
		
		public State()
		{
		}
		
		public static void SerializeState(uLink.BitStream stream, object obj, params object[] codecOptions)
		{
			State state = (State)obj;
			
			stream.Write(state.position);
			stream.Write(state.velocity);
			stream.Write(state.yaw);
			stream.Write(state.pitch);
		}
		
		public static object DeSerializeState(uLink.BitStream stream, params object[] codecOptions)
		{
			State state = new State();
			
			state.position = stream.Read<Vector3>();
			state.velocity = stream.Read<Vector3>();
			state.yaw = stream.Read<float>();
			state.pitch = stream.Read<float>();
					
			return state;
		}
	}
	
	class Move : System.IComparable<Move>
	{
		public int tick;
		public float deltaTime; // Used for replaying movement
		
		public PlayerInput input;
		public State state;
		
		public Move(uLink.BitStream stream)
		{
			tick = stream.Read<int>();
			input = stream.Read<PlayerInput>();
			state = stream.Read<State>();
		}
		
		public Move(int t, float dt, PlayerInput _input, State _state)
		{
			tick = t;
			deltaTime = dt;
			input = _input;
			state = _state;
		}
		
		public Move(int t)
		{
			tick = t;
		}
		
		static public void SerializeMove(uLink.BitStream stream, object obj, params object[] codecOptions)
		{
			Move m = (Move)obj;
			
			stream.Write(m.tick);
			stream.Write(m.input);
			stream.Write(m.state);
		}
		
		static public object DeSerializeMove(uLink.BitStream stream, params object[] codecOptions)
		{
			return new Move(stream);
		}
		
		public int CompareTo(Move other)
		{
			return tick.CompareTo(other.tick);
		}
		
		public bool IsInputDifferent(Move other)
		{
			return (state.yaw != other.state.yaw ||
				state.pitch != other.state.pitch ||
				input != other.input);
		}
	}
	#endregion
	
	#region Initialization
	
	void Awake()
	{
		if (!registeredCustomBitStreamCodecs)
		{
			uLink.BitStreamCodec.Add<PlayerInput>(PlayerInput.DeSerializePlayerInput, PlayerInput.SerializePlayerInput);
			uLink.BitStreamCodec.Add<State>(State.DeSerializeState, State.SerializeState);
			uLink.BitStreamCodec.Add<Move>(Move.DeSerializeMove, Move.SerializeMove);
			
			registeredCustomBitStreamCodecs = true;
		}
		
		gameObject.layer = LayerMask.NameToLayer("Player");
		
		currentState.position = transform.position;
		currentState.velocity = Vector3.zero;
		
		characterController = GetComponent<CharacterController>();
		motor = GetComponent<MarineCharacterMotor>();
		
		// Add ourselves to the static list
		AddMarine(this);
		
		if (Debug.isDebugBuild == false)
		{
			debugDrawEnabled = false;
		}
	}
	
	void OnDestroy()
	{
		UnPossess();
		RemoveMarine(this);
	}

	
	public void AuthDestroyMarine()
	{
		if(GameManager.IsStandalone)
		{
			Destroy(this.gameObject);
		}
	}
	
	void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo info)
	{
		if (networkView.isMine)
		{
			currentState.position = transform.position;
			currentState.velocity = Vector3.zero;
			
			previousState.position = currentState.position;
			previousState.velocity = currentState.velocity;
		}
		// after network instantiate we want to hide proxies until they're possessed
		else if (GameManager.IsClient && networkView.isProxy)
		{
			// Proxies are moved far out of view until their first snapshot arrives.
			transform.position = new Vector3(10000.0f,10000.0f,10000.0f);
		}
	}
	
	void Start()
	{
		debugLastFramePosition = transform.position;
	}
	
	public bool AuthCanBePossessed(MarineController potentialController)
	{
		return true;
	}
	
	public void Possess(MarineController newController)
	{
		if (newController != null)
		{
			controller = newController;
			
			if (controller.IsLocallyControlled)
			{
				// set as the locally controlled marine when possessed
				SetLocallyControlledMarine(this);
				// Set the ownerTick behind so it'll step on the first frame
				timeAccumulator = fixedTimestep;
			}
		}
		
		SendMessage("EventMarineInitialized", this, SendMessageOptions.DontRequireReceiver);
		
		if (GameManager.IsAuthoritative)
		{
			AuthSpawnWeapon();
		}
	}
	
	void UnPossess()
	{
		if (controller)
		{
			controller.UnPossessed(this);
			controller = null;
		}
	}
	
	void AuthSpawnWeapon()
	{
		if (GameManager.IsAuthoritative && GameManager.IsStandalone)
		{
			GameObject go = Instantiate(weaponSMGprefab.gameObject) as GameObject;
			
			var weapon = go.GetComponent<WeaponSMG>();
			if (weapon != null)
			{
				weapon.SetOwner(this);
			}
		}
	}
	
	public bool EquipWeapon(WeaponSMG weapon)
	{
		if (currentWeapon != null)
		{
			return false;
		}
		
		currentWeapon = weapon;
		
		SendMessage("EventWeaponEquipped", SendMessageOptions.DontRequireReceiver);
		
		return true;
	}
	
	#endregion
	
	#region Hit Registration
	
	void EventTakeHitInfo(HitInfo info)
	{
		AuthTakeHitInfo(info);
	}
	
	void AuthTakeHitInfo(HitInfo info)
	{
		if (GameManager.IsAuthoritative)
		{
			// Already dead. Extra hits are ignored so death is only triggered once.
			if (hitpoints <= 0)
			{
				return;
			}
			
			hitpoints--;
			
			TookDamage();
			
			// check for death
			if (hitpoints == 0)
			{
				AuthDied(info.damagedBy);
			}
		}
	}
	
	[RPC]
	void RPC_ClientTookDamage()
	{
		if (GameManager.IsClient)
		{
			TookDamage();
		}
	}
	
	void TookDamage()
	{
		if (IsLocallyControlled)
		{
			// force state on player controller
			controller.OwnerTookDamage();
		}
		
		BroadcastMessage("EventMarineTookDamage", this, SendMessageOptions.DontRequireReceiver);
	}
	
	public bool IsAlive
	{
		get
		{
			return !dead;
		}
	}
	
	void AuthDied(MarineController killedBy)
	{
		if (GameManager.IsAuthoritative && !dead)
		{
			Died();
			GameManager.Instance.AuthMarineKilled(this, killedBy);
		}
	}
	
	[RPC]
	void RPC_ClientMarineDied()
	{
		if (GameManager.IsClient)
		{
			Died();
		}
	}
	
	void Died()
	{
		// The server and clients both reach this through different paths. The flag makes it run
		// only once.
		if (!dead)
		{
			dead = true;
			
			if (currentWeapon != null)
				currentWeapon.MarineDied();
			
			if (controller != null)
				controller.MarineDied(this);
			
			this.collider.enabled = false;
			
			BroadcastMessage("EventMarineDied", this, SendMessageOptions.DontRequireReceiver);
			
			// Destroy on the server
			if(GameManager.IsAuthoritative)
			{
				// The body stays for 5 seconds before the server removes it.
				Invoke("AuthDestroyMarine", 5.0f);
			}
		}
	}
	
	void Suicide()
	{
		if (dead)
			return;
		
		if(GameManager.IsClient)
		{
			// A client can only ask. The server decides on the death.
			this.networkView.RPC("RPC_ServerSuicide", uLink.RPCMode.Server);
		}
		else
		{
			AuthDied(controller);
		}
	}
	
	#endregion
	
	#region Networking
	
	void uLink_OnSerializeNetworkView(uLink.BitStream stream, uLink.NetworkMessageInfo info)
	{
		if (!stream.isWriting)
		{
			int tick = stream.Read<int>();
			
			// proxyStates.Get(0) is the newest snapshot. Ticks at or below it are out of order or
			// duplicates and are skipped before the rest of the payload is read, which leaves it
			// unread.
			if (proxyStates.Length > 0 && tick <= proxyStates.Get(0).tick) {
				return; // ignore old state
			}
			
			Vector3 position = stream.Read<Vector3>();
			Vector3 velocity = stream.Read<Vector3>();
			float yaw = stream.Read<float>();
			float pitch = stream.Read<float>();
			
			SaveProxyState(position, velocity, tick, pitch, yaw);
			
			// sender ping
			uLink.NetworkPlayer sender = info.sender;
			UpdateEPICSmoothing(sender.averagePing);
		}
	}
	
	void SaveProxyState(Vector3 pos, Vector3 vel, int tick, float pitch, float yaw)
	{
		State snapshot = new State();
		
		snapshot.tick = tick;
		// Snapshot time comes from the sender's tick times the timestep, so the timing of proxies
		// does not depend on when packets arrive.
		snapshot.timestamp = tick * fixedTimestep;
		snapshot.position = pos;
		snapshot.velocity = vel;
		snapshot.pitch = pitch;
		snapshot.yaw = yaw;
		
		// On the first snapshot the smoothing state starts at it, so nothing lerps in from the
		// hidden spawn position.
		if (proxyStates.Length == 0)
		{
			// Initialize with the first snap
			smoothPosition = pos;
			smoothVelocity = vel;
			smoothPitch = pitch;
			smoothRotation = Quaternion.Euler(transform.eulerAngles.x, yaw, transform.eulerAngles.z);
		}
		
		proxyStates.Push(snapshot);
	}
	
	void UpdateEPICSmoothing(float ping)
	{
		if (proxyStates.Length > 0)
		{
			State currentProxyState = proxyStates.Get(0);
			
			Vector3 curPos = currentProxyState.position;
			Vector3 curVel = currentProxyState.velocity;
			
			if (smoothingModel == SmoothingModel.EPIC)
			{
				// The ping is scaled and clamped to a window of 0.05 to 0.5. For example, a ping
				// of 200 gives 0.1.
				float interpRatio = Mathf.Clamp(ping * 0.0005f, 0.05f, 0.5f);
				
	            // create an interpolation duration that represents the amount of time to smooth between the old and new states
	            float interpDuration = interpRatio;
	            
				// Negative or zero change, use goal pos and vel immediately.
	            if (interpDuration < 0.0001f)
				{
					SetEPICPosVel(curPos, curVel);
				}
		        else
		        {
					// Smooth towards new pos and vel instead of jarring tick up
					if (proxyStates.Length == 1 && epicLastInterpPos == Vector3.zero)
					{
						epicLastInterpPos = curPos;
					}
					
		                // Lerp between pred position and server end pos to get intermediate velocity
		                float lerpDuration = interpRatio;
		                // The velocity is chosen to reach the extrapolated server position, curPos
		                // plus curVel times the duration, after interpDuration seconds starting
		                // from the last drawn position. Since both values are the same ratio, the
		                // division and the multiplication cancel in time.
		                SetEPICPosVel(epicLastInterpPos, (curPos + (curVel * lerpDuration) - epicLastInterpPos) * (1.0f/interpDuration));
		        }
			}
			else
			{
				SetEPICPosVel(curPos, curVel);
			}
		}
	}
	
	void SetEPICPosVel(Vector3 pos, Vector3 vel)
	{
		epicLastPosition = pos;
		epicLastVelocity = vel;
		epicLastUpdateTime = uLink.Network.time;
	}
	
	// Debug overlay showing the smoothing model and velocities
	void OnGUI()
	{
		if (Debug.isDebugBuild)
		{
			GUILayout.BeginArea(new Rect(Screen.width * 0.5f - 100, 40, 200, 100));
			GUILayout.Label(smoothingModel.ToString());
			
			if (IsProxySmoothing())
			{
				GUILayout.Label("Vel: " + smoothVelocity.magnitude.ToString("F2") + " " + currentState.velocity.magnitude.ToString("F2"));
			}
			
			GUILayout.EndArea();
			
			if (networkView.isMine)
			{
				GUILayout.Label("Vel: " + smoothVelocity.magnitude.ToString("F2"));
				GUILayout.Label("Raw Vel: " + currentState.velocity.magnitude.ToString("F2"));
                GUILayout.Label("Send Moves: " + sendMoves);
			}
		}
	}
	
	#endregion Networking
	
	// Update is called once per frame
	void Update()
	{
		if (Debug.isDebugBuild)
		{
			if (IsLocallyControlled && Input.GetKeyDown(KeyCode.F6))
			{
				sendMoves = !sendMoves;
			}
			
			if (Input.GetKeyDown(KeyCode.F7))
			{
				smoothingModel = SmoothingModel.Off;
			}
			
			if (Input.GetKeyDown(KeyCode.F8))
			{
				smoothingModel = SmoothingModel.Standard;
			}
			
			if (Input.GetKeyDown(KeyCode.F9))
			{
				smoothingModel = SmoothingModel.EPIC;
			}
		}
		
		if (IsLocallyControlled && IsAlive)
		{
			if (pendingOwnerAdjustment)
				UpdateOwnerAdjustment();
			
			// Weapons need to fire when you click (not in the replayable physics frame)
			if (currentWeapon != null && HasInput())
			{
				if (Input.GetMouseButtonDown(0))
					currentWeapon.OwnerStartFire();
		       
		       	if (Input.GetMouseButtonUp(0))
					currentWeapon.OwnerStopFire();
				
				// Reloading should also be controllable outside physics ticks
				if (Input.GetKeyDown(KeyCode.R) && currentWeapon.CanReload())
					currentWeapon.OwnerReload();
			}
			
			// WARNING: ownerTick can increment in the UpdateMove function due to physics frames
			UpdateOwnerMove();
			
			if (Input.GetKeyDown(KeyCode.K))
			{
				Suicide();
			}
			
			if (Input.GetKeyDown(KeyCode.H))
			{
				if (isHelmetOpen)
				{
					// The helmet state only flips when something listens, so a toggle with no
					// handler does nothing.
					if (eventHelmetToggle != null)
					{
						eventHelmetToggle(false);
						isHelmetOpen = false;
					}
				}
				else
				{
					if (eventHelmetToggle != null)
					{
						eventHelmetToggle(true);
						isHelmetOpen = true;
					}
				}
			}
		}
	}
	
	[RPC]
	void RPC_ClientSetRelevancy(bool relevant)
	{
		// Renderers are only toggled when relevancy actually changes.
		if (SetRelevancy(relevant))
		{
			// turn rendering on/off
			Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
			foreach ( Renderer childRenderer in renderers )
			{
				childRenderer.enabled = relevant;
			}
		}
	}
	
	bool SetRelevancy(bool relevancy)
	{
		if (relevancy == netrelevancy)
		{
			return false;
		}
		
		netrelevancy = relevancy;
		return true;
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void DebugSetUpdatePhysicsColor(Color color)
	{
		debugUpdatePhysicsColor = color;
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void DebugDrawLine(Vector3 start, Vector3 end, Color color, float duration = debugDrawDuration)
	{
		if (debugDrawEnabled)
		{
			Debug.DrawLine(start, end, color, duration);
		}
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void DebugDrawRay(Vector3 start, Vector3 dir, Color color, float duration = debugDrawDuration)
	{
		if (debugDrawEnabled)
		{
			Debug.DrawRay(start, dir, color, duration);
		}
	}
	
	#region Input
	void SetYaw(float yaw)
	{
		// Trying to avoid gimbal lock by not using Euler angle from the thing lololo
		transform.rotation = Quaternion.Euler(transform.eulerAngles.x, yaw, transform.eulerAngles.z);
	}
	
	void SetViewPitch(float pitch)
	{
		// The view pitch is always kept between -1 and 1.
		viewPitch = Mathf.Clamp(pitch, -1.0f, 1.0f);
	}
	
	bool HasInput()
	{
		return GameManager.Instance == null || GameManager.Instance.IsPlayingInGame();
	}
	
	void UpdateOwnerMove()
	{
		bool hasInput = HasInput();
		
		inputMouse = Vector2.zero;
		
		if (hasInput)
		{
			inputMouse.x = Input.GetAxis("Mouse X") * UserManager.MouseSensitivity.x;
			inputMouse.y = Input.GetAxis("Mouse Y") * UserManager.MouseSensitivity.y;
			
			// Flip the Y for inverted mouse settings
			if (UserManager.InvertMouse)
				inputMouse.y = -inputMouse.y;
		}
		
		// Process Input through weapon to modify the lookInput
		float pitch = inputMouse.y * 0.01f; // hack scale do to some weird unity scaling
		float yaw = inputMouse.x;
		
		if (currentWeapon != null)
			currentWeapon.ProcessViewRotation(ref yaw, ref pitch);
		
		// This looks a little weird, but it's so the view angle deltas don't respect the deltaTime
		// If I Rotate by deltaTime, the tick / frame deltas wiggle the camera
		// Slowing the camera down is like watching it at half-speed in slow motion, it's still smooth
		// This also allows you to hard turn accurately based on frame / mouse ratio.
		transform.Rotate(0.0f, yaw, 0.0f); // just use relative to world, not actual parent heading
		
		SetViewPitch(viewPitch + pitch);
		
		// Update the move, using a custom Time.dt
		// accumulate to time step
	    timeAccumulator += Time.deltaTime;
		
	    // The fixed-step simulation runs only once at least one whole timestep has built up. A
	    // slow frame can consume several ticks at once, and they are simulated and sent as a
	    // single move.
	    if (timeAccumulator >= fixedTimestep)
		{
			PlayerInput input = new PlayerInput();
			
			if (hasInput)
			{
				input.forward = Input.GetKey(KeyCode.W);
			    input.backward = Input.GetKey(KeyCode.S);
			    input.left = Input.GetKey(KeyCode.A);
			    input.right = Input.GetKey(KeyCode.D);
			}
			
		    // keep changing colors
		    if (debugDrawEnabled)
			{
				if (debugLastColor == Color.red)
				{
					debugLastColor = Color.cyan;
				}
				else
				{
					debugLastColor = Color.red;
				}
			}
			
			// update our time accumulator
			int ticks = 0;
		    // The remainder below one timestep stays in the accumulator for the next frame and is
		    // also used as the interpolation alpha. With a 0.05 timestep and 0.12 accumulated,
		    // this runs 2 ticks and leaves 0.02, so alpha is 0.4.
		    while (timeAccumulator >= fixedTimestep)
			{
				timeAccumulator -= fixedTimestep;
		        ownerTick++;
				ticks++;
			}
			
			// store the current state (for interpolation)
			previousState.position = currentState.position;
			previousState.velocity = currentState.velocity;
			
			UpdatePhysics(ticks, input);
			
			// send a move to the server
			if (GameManager.IsClient)
			{				
				// state is the resulting state from this move
				State state = new State();
				state.position = currentState.position;
				state.velocity = currentState.velocity;
				state.yaw = transform.eulerAngles.y;
				state.pitch = viewPitch;
				
				// create the move
				Move move = new Move(ownerTick, ticks * fixedTimestep, input, state);
				
				// save the move for replaying
				ownerMoves.Add(move);
				
				// send the move to the server
				if (sendMoves)
				{
					// Sent unreliably. A lost move is covered because the server's later ACK or
					// ADJ tick trims everything older.
					networkView.UnreliableRPC("MOV", uLink.RPCMode.Server, move);
				}
			}
		}
		
		// Owner interpolation
		if (ownerInterpolation)
		{
			// lerp between the states to smooth the visual movement
			float alpha = timeAccumulator / fixedTimestep;
		    // This shows a blend of the last two simulated states, so the view trails the
		    // simulation by up to one tick.
		    transform.position = Vector3.Lerp(previousState.position, currentState.position, alpha);
			smoothVelocity = Vector3.Lerp(previousState.velocity, currentState.velocity, alpha);
		}
	}
	#endregion
	
	#region Networking
	
	[RPC]
	void ACK(int tick) // AuthoritativeCorrectionComplete
	{
		if (GameManager.IsClient && networkView.isMine)
		{
			// Ignore acknowledgements once dead
			if (dead)
			{
				return;
			}
			
			// If we're already past this tick or matching it, ignore the ack
			if (tick <= lastReceivedTick) {
				return;
			}
			
			lastReceivedTick = tick; // store the last frame we reconciled
            
			// index of the move from the server
			int index = ownerMoves.BinarySearch(new Move(tick));
			
			if (index >= 0)
			{
				// remove up to and including the ack, since we don't care about it anymore
				ownerMoves.RemoveRange(0, index + 1);
			}
		}
	}
	
	[RPC]
	void ADJ(int tick, Vector3 adjustedPos, Vector3 adjustedVel) // Adjust
	{
		if (GameManager.IsClient && networkView.isMine)
		{
			// Ignore adjustments once dead
			if (dead)
			{
				return;
			}
			
			// If we're already past this tick or matching it, ignore the ack
			if (tick <= lastReceivedTick) {
				return;
			}
			
			lastReceivedTick = tick; // store the last frame we reconciled
            
			// Find the move and remove all others up to this one...
			int index = ownerMoves.BinarySearch(new Move(tick));
			
			if (index >= 0)
			{
				// find the correct server move.
				// we find the first matching move we simulated
				// and check if the client result is sufficiently
				// different from the server.
				
				Move move = ownerMoves[index];
				
				// positional error between position that this client simulated,
				// and the position that the server says this client should be
				// at
				Vector3 posError = adjustedPos - move.state.position;
				
				// velocity error between the simulated and the server velocity
				Vector3 velError = adjustedVel - move.state.velocity;
				
				// The thresholds are squared lengths: 0.0009 allows 0.03 units of position error
				// and 0.09*0.09 allows 0.09 units per second of velocity error. Anything within
				// both counts as a match and needs no replay.
				if (posError.sqrMagnitude > maxPosErrorSqr || velError.sqrMagnitude > maxVelErrorSqr)
				{
					pendingAdjustmentPos = adjustedPos;
					pendingAdjustmentVel = adjustedVel;
					
					pendingOwnerAdjustment = true;
				}
				else
				{
					// A later in-tolerance reply cancels an earlier correction that has not been
					// replayed yet.
					if (pendingOwnerAdjustment)
					{
						pendingOwnerAdjustment = false;
					}
				}
				
				// Don't resimulate here, wait for the next update
				
				// drop this move and all older ones so they aren't acknowledged again
				ownerMoves.RemoveRange(0, index + 1);
			}
		}
	}
	
	/// <summary>
	/// Rewinds to the server-corrected state from the last adjustment and replays every
	/// unacknowledged move on top of it. previousState takes the currently displayed position and
	/// smoothed velocity so owner interpolation blends from where the player was seen to the
	/// corrected result instead of snapping.
	/// </summary>
	void UpdateOwnerAdjustment()
	{
		previousState.position = transform.position;
		previousState.velocity = smoothVelocity;
		
		currentState.position = pendingAdjustmentPos;
		currentState.velocity = pendingAdjustmentVel;
		
		// save the current view so it can be restored after the replay
		float moveyaw = transform.eulerAngles.y;
	    float movePitch = viewPitch;
		int replayLastTick = lastReceivedTick;
		
		foreach (Move move in ownerMoves)
		{
			// Simulate movement for the ticks since the previous move
			int movesSinceLastAck = move.tick - replayLastTick;
			
			// Yaw and pitch are set to what they were when the move was recorded, since the motor
			// turns input direction into world space using the transform's rotation.
			SetYaw(move.state.yaw);
			SetViewPitch(move.state.pitch);
			
			// Update physics will update the currentState with a new position
			UpdatePhysics(movesSinceLastAck, move.input);
			
			// save the last simulated tick
			replayLastTick = move.tick;
			
			// save the new (corrected) position back to all following moves
			move.state.position = currentState.position;
			move.state.velocity = currentState.velocity;
		}
		
		// The live view is restored so the replay does not undo mouse look that happened after the
		// moves were recorded.
		SetYaw(moveyaw);
		SetViewPitch(movePitch);
		
		pendingOwnerAdjustment = false;
		
		// After the replay we should be ready to simulate this input as normal
	}
	#endregion
	
	/// <summary>
	/// Plays ticks fixed steps through the motor, starting from currentState, and writes the result
	/// back. With zero ticks the state is only copied through the motor unchanged. Used by both
	/// live updates and replays, so it must depend only on the state, input and orientation given
	/// here.
	/// </summary>
	void UpdatePhysics(int ticks, PlayerInput input)
	{
		// build a velocity vector in local space (based on key input)
		Vector3 localVelocity = Vector3.zero;

		if (input.forward)
		{
			localVelocity.z += 1.0f;
		}

		if (input.backward)
		{
			localVelocity.z -= 1.0f;
		}

		if (input.left)
		{
			localVelocity.x -= 1.0f;
		}
		
		if (input.right)
		{
			localVelocity.x += 1.0f;
		}

		// recreate the players state from the move
		transform.position = currentState.position;

		// player components (should) only depend on input, velocity, position, and orientation
		// non-player / remote components (may) only depend on position, orientation, and events
		motor.movement.velocity = currentState.velocity;
		motor.movement.frameVelocity = Vector3.zero;
	    // Normalized so diagonal input does not move faster than a single direction. With no keys
	    // held, normalizing a zero vector gives zero.
	    motor.inputMoveDirection = transform.TransformDirection(localVelocity).normalized;

		// simulate the move
		for (int i = 0; i < ticks; i++)
		{
			motor.UpdateFunction(fixedTimestep);
		}
		
	    // update the state from the player object
	    currentState.position = transform.position;
	    currentState.velocity = motor.movement.velocity;
	}
	
	#region Smoothing
	
	// True when this marine is a remote proxy whose movement is smoothed
	public bool IsProxySmoothing()
	{
		// A listen server also smooths the marines that other players own.
		return (GameManager.IsClient && networkView.isProxy) ||
			(GameManager.IsListenServer && !networkView.isMine);
	}
	
	bool IsExtrapolating()
	{
		return extrapolationState != null;
	}
	
	bool LastUpdateProxySmoothing()
	{
		if ( IsProxySmoothing() && ! dead && proxyStates.Length > 0 )
		{
			switch (smoothingModel)
			{
			case SmoothingModel.Off:
				{
					State newState = proxyStates.Get(0);
					
					smoothPosition = newState.position;
					smoothVelocity = newState.velocity;
					smoothPitch = newState.pitch;
					smoothRotation = transform.rotation = Quaternion.Euler(transform.eulerAngles.x, newState.yaw, transform.eulerAngles.z);
				}
				break;
			case SmoothingModel.Standard:
				{
					State newState = proxyStates.Get(0);
					// Render delay is the send interval times the UI ratio. For example, at a send
					// rate of 20 with a ratio of 2, it is 0.1 seconds behind the newest data.
					double interpTime = (1.0f / uLink.Network.sendRate) * GameUI.proxyInterpRatio;
					
					// A newer snapshot arrived, stop extrapolating
					if ( IsExtrapolating() && newState.timestamp >= (proxyTime + Time.deltaTime - interpTime + extrapolationTime) )
					{
						proxyTime += extrapolationTime;
						
						extrapolationTime = 0.0f;
						extrapolationState = null;
					}
					
					// move our current tracking time forwards
					double theoreticalTime = proxyTime + Time.deltaTime;
					
					// this is about InterpolationTime, if our time difference from ideal is different than expected
					if (Mathf.Abs((float)(theoreticalTime - newState.timestamp)) > 0.5)
					{
						// if we're too far away (more than 0.5 seconds) then jump to the target
						theoreticalTime = newState.timestamp;
					}
					else
					{
						// otherwise, catch up or slow down
		                theoreticalTime = Mathf.MoveTowards( (float)theoreticalTime , (float)(newState.timestamp), 0.1f * Time.deltaTime );
					}
					
					// we'll interpolate between old and new based on the theoretical time minus interpolation time
					double requestedTime = Mathf.Max( 0.0f, (float)(theoreticalTime - interpTime) );
					
					// check if we have a future snapshot to interpolate towards
					if (!IsExtrapolating() && newState.timestamp > requestedTime) // should be slightly ahead, for interpolation's sake
					{
						// The buffer goes from newest at index 0 to oldest. The search finds the
						// newest snapshot at or before the requested time and lerps toward the
						// next newer one. If none is old enough, the oldest is used.
						for (int i = 0; i < proxyStates.Length; i++)
						{
							if (proxyStates.Get(i).timestamp <= requestedTime || i == proxyStates.Length - 1)
							{
								// we found a matching state by time
								State cur = proxyStates.Get(i);
								State next = proxyStates.Get( Math.Max(0, i - 1) );
								
								double length = next.timestamp - cur.timestamp;
								
								// find percent to the next
								float percentToNext = 0.0f;
								// Guards against dividing by zero when cur and next are the same
								// snapshot.
								if (length > 0.0001)
								{
									percentToNext = (float) ((requestedTime - cur.timestamp) / length);
								}
								
								smoothPosition = Vector3.Lerp(cur.position, next.position, percentToNext);
								smoothVelocity = Vector3.Lerp(cur.velocity, next.velocity, percentToNext);
								
								proxyTime = theoreticalTime; // set every frame, otherwise it gets flappy
								break;
							}
						}
					}
					else // Extrapolation
					{
						if (extrapolationState == null)
						{
							extrapolationTime = proxyTime - interpTime - newState.timestamp;
							extrapolationState = newState;
							
							// set this at the start of extrapolation
							smoothVelocity = newState.velocity; // we're about to use this momentarily
							smoothPosition = newState.position;
						}
						
						// clamp to maxExtrapolation, we need to wait for the server to move us.
						extrapolationTime = Mathf.Min((float)extrapolationTime + Time.deltaTime, maxExtrapolation);
						
						if (extrapolationTime < maxExtrapolation)
						{
							Vector3 extVel = smoothVelocity;
							
							// Add gravity
							extVel.y = Mathf.Min(0.0f, extVel.y) - motor.movement.gravity * Time.deltaTime;
							extVel.y = Mathf.Max(extVel.y, -motor.movement.maxFallSpeed);
							
							// faster projection
							transform.position = smoothPosition;
							characterController.Move(extVel * Time.deltaTime);
							smoothPosition = transform.position;
							
							smoothVelocity = characterController.velocity;
						}
					}
					
					// A fixed 40 percent blend per frame, so how fast orientation follows depends
					// on the frame rate.
					smoothPitch = Mathf.Lerp(smoothPitch, newState.pitch, 0.4f);
					smoothRotation = transform.rotation = Quaternion.Slerp(smoothRotation, Quaternion.Euler(transform.eulerAngles.x, newState.yaw, transform.eulerAngles.z), 0.4f);
				}
				break;
			case SmoothingModel.EPIC:
				{
					// Project from the last received position and velocity while inside the slop time
					if (uLink.Network.time - epicLastUpdateTime < epicSlopTime)
					{
						epicLastInterpPos = epicLastPosition + epicLastVelocity *  (float)(uLink.Network.time - epicLastUpdateTime);
						
						smoothPosition = epicLastInterpPos;
						smoothVelocity = epicLastVelocity;
					}
					
					
					State newState = proxyStates.Get(0);
					
					smoothPitch = Mathf.Lerp(smoothPitch, newState.pitch, 0.4f);
					smoothRotation = transform.rotation = Quaternion.Slerp(smoothRotation, Quaternion.Euler(transform.eulerAngles.x, newState.yaw, transform.eulerAngles.z), 0.4f);
				}
				break;
			}
			
			return true;
		}
		return false;
	}

	public void LastUpdate()
	{
		if (LastUpdateProxySmoothing())
		{
			// update the visual container
			transform.position = smoothPosition;
		}

		if (debugDrawEnabled)
		{
			Vector3 moveDir = transform.position - debugLastFramePosition;
			if (moveDir.sqrMagnitude > 0.0001)
			{
				debugLastFramePosition = transform.position;
			}
		}
	}
	#endregion
}
