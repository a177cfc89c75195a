using UnityEngine;

/// <summary>
/// Fixed-step movement for a marine. It never moves by itself: Marine sets movement.velocity and
/// inputMoveDirection, calls UpdateFunction once per tick and reads the velocity back, so replays
/// give the same result as the live simulation.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class MarineCharacterMotor : MonoBehaviour
{
	[System.Serializable]
	public class Movement
	{
		// Top horizontal speed for a full input direction
		public float maxSpeed = 5.0f;
		
		// How fast the horizontal velocity reaches the wanted one, on the ground and in the air
		public float maxGroundAcceleration = 30.0f;
		public float maxAirAcceleration = 10.0f;
		
		public float gravity = 10.0f;
		public float maxFallSpeed = 20.0f;
		
		// The velocity the last step reached
		[System.NonSerialized]
		public Vector3 velocity;
		
		// Extra velocity added for one step only (e.g. a moving platform); not kept
		[System.NonSerialized]
		public Vector3 frameVelocity;
	}
	
	public Movement movement = new Movement();
	
	// World direction to walk in, length 0 to 1
	[System.NonSerialized]
	public Vector3 inputMoveDirection = Vector3.zero;
	
	CharacterController controller;
	
	void Awake()
	{
		controller = GetComponent<CharacterController>();
	}
	
	/// <summary>
	/// One fixed step of deltaTime seconds.
	/// </summary>
	public void UpdateFunction(float deltaTime)
	{
		if (deltaTime <= 0.0f)
		{
			return;
		}
		
		if (controller == null)
		{
			controller = GetComponent<CharacterController>();
		}
		
		bool grounded = controller.isGrounded;
		Vector3 velocity = movement.velocity;
		
		// Horizontal: accelerate toward the wanted velocity
		Vector3 wanted = inputMoveDirection * movement.maxSpeed;
		wanted.y = 0.0f;
		Vector3 horizontal = new Vector3(velocity.x, 0.0f, velocity.z);
		float acceleration = grounded ? movement.maxGroundAcceleration : movement.maxAirAcceleration;
		horizontal = Vector3.MoveTowards(horizontal, wanted, acceleration * deltaTime);
		
		// Vertical: gravity pulls, never upward speed kept on the ground, capped at the fall speed.
		// On the ground the pull only presses the controller onto the floor.
		float vertical = velocity.y;
		if (grounded)
		{
			vertical = Mathf.Min(0.0f, vertical);
		}
		vertical = Mathf.Max(vertical - movement.gravity * deltaTime, -movement.maxFallSpeed);
		
		velocity = new Vector3(horizontal.x, vertical, horizontal.z);
		
		// Move, then keep the velocity actually reached (walls and floors stop parts of it)
		Vector3 lastPosition = transform.position;
		controller.Move((velocity + movement.frameVelocity) * deltaTime);
		movement.velocity = (transform.position - lastPosition) / deltaTime - movement.frameVelocity;
	}
}
