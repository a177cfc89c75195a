/*
 * Builds a physics ragdoll on a character's bone hierarchy. It adds a Rigidbody and a collider to
 * eleven bone transforms, found by slash-separated paths under a given GameObject, and a
 * CharacterJoint to every one of them except the root. CreateRagdollComponents is the entry point
 * and calls the per-bone creators in a fixed order, so each bone's parent Rigidbody already exists
 * when that bone's joint looks it up and connects to it. A creator skips any bone that already
 * carries a component of its kind, logging a warning and returning null. Otherwise it stores the
 * new component in a typed field and appends it to one of three shared lists. Sizes, masses and
 * angle limits are fixed literals per bone.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Exposes one typed field per created component, so callers can reach a specific bone's body,
/// collider or joint. Three lists also collect every component in creation order. Only the creators
/// below write them, and reusing one factory on several characters overwrites the fields while the
/// lists keep growing.
/// </summary>
public class RagdollFactoryGenerated 
{
	/// <summary>
	/// The root bone gets a body and a box collider but never a joint. It is the free base that
	/// both hips and the lower spine connect to.
	/// </summary>
	public Rigidbody 	root_Rigidbody;
	public BoxCollider 	root_BoxCollider;

	/// <summary>
	/// Each limb field stays null until its creator succeeds. A creator that hits its guard leaves
	/// whatever value the field already held.
	/// </summary>
	public CapsuleCollider 	leftHip_CapsuleCollider;
	public Rigidbody 	leftHip_Rigidbody;
	public CharacterJoint 	leftHip_CharacterJoint;

	public CapsuleCollider 	leftKnee_CapsuleCollider;
	public Rigidbody 	leftKnee_Rigidbody;
	public CharacterJoint 	leftKnee_CharacterJoint;

	public CapsuleCollider 	rightHip_CapsuleCollider;
	public Rigidbody 	rightHip_Rigidbody;
	public CharacterJoint 	rightHip_CharacterJoint;

	public CapsuleCollider 	rightKnee_CapsuleCollider;
	public Rigidbody 	rightKnee_Rigidbody;
	public CharacterJoint 	rightKnee_CharacterJoint;

	/// <summary>
	/// SpineB uses a box like the root. The intermediate spine bones on its path get no components
	/// at all.
	/// </summary>
	public BoxCollider 	spineB_BoxCollider;
	public Rigidbody 	spineB_Rigidbody;
	public CharacterJoint 	spineB_CharacterJoint;

	public CapsuleCollider 	leftArm_CapsuleCollider;
	public Rigidbody 	leftArm_Rigidbody;
	public CharacterJoint 	leftArm_CharacterJoint;

	public CapsuleCollider 	leftElbow_CapsuleCollider;
	public Rigidbody 	leftElbow_Rigidbody;
	public CharacterJoint 	leftElbow_CharacterJoint;

	/// <summary>
	/// The head is the only bone that uses a sphere rather than a capsule or box.
	/// </summary>
	public SphereCollider  	head_SphereCollider;
	public Rigidbody 	head_Rigidbody;
	public CharacterJoint 	head_CharacterJoint;

	public CapsuleCollider 	rightArm_CapsuleCollider;
	public Rigidbody 	rightArm_Rigidbody;
	public CharacterJoint 	rightArm_CharacterJoint;

	/// <summary>
	/// Lower right arm segment; its joint connects to the RightArm body rather than to the spine.
	/// </summary>
	public CapsuleCollider 	rghtElbow_CapsuleCollider;
	public Rigidbody 	rghtElbow_Rigidbody;
	public CharacterJoint 	rghtElbow_CharacterJoint;

	/// <summary>
	/// As a field initializer, this load runs once per factory instance at construction time,
	/// before any creator can be called.
	/// </summary>
	internal PhysicMaterial physicMaterial = (PhysicMaterial)Resources.LoadAssetAtPath("RuntimeMaterials/Physic/PlayerPhysicMaterial", typeof(PhysicMaterial));

	/// <summary>
	/// The three lists are append-only registries. A bone skipped by a guard adds nothing, so after
	/// one run on a bare hierarchy they hold 11 colliders, 11 rigidbodies and 10 joints.
	/// </summary>
	public List<Collider> allColliders = new List<Collider>();
	public List<Rigidbody> allRigidbodies = new List<Rigidbody>();
	public List<CharacterJoint> allCharacterJoints = new List<CharacterJoint>();

	/// <summary>
	/// Holds the same path that CreateRagdollComponents passes for the root bone. The creators
	/// below use their own string literals for paths and parent lookups rather than reading this
	/// field.
	/// </summary>
	public string rootBoneName = "bones/Root";
	
	/// <summary>
	/// Nothing happens here beyond the field initializers: the physic material load and the three
	/// empty lists.
	/// </summary>
	public RagdollFactoryGenerated ()
	{
	}

	/// <summary>
	/// Builds the whole ragdoll on one character in a single pass. The order of calls matters: each
	/// joint reads its parent bone's Rigidbody at the moment it is created, so a parent body added
	/// later would leave the joint with a null connectedBody. Return values are ignored, and
	/// results are read through the fields and lists. Running it a second time on the same
	/// character adds nothing, because every creator finds its existing component and returns null.
	/// Every path given here must exist under gameObject.
	/// </summary>
	public virtual void CreateRagdollComponents(GameObject gameObject)
	{
		// The root body is created before anything else because the two hip joints and the SpineB
		// joint all connect to it.
		CreateRigidbody_Root(gameObject, "Root", "bones/Root");
		CreateCollider_Root(gameObject, "Root", "bones/Root");
		// Each limb follows the order collider, body, joint. The joint then finds the root body
		// created two steps earlier.
		CreateCollider_LeftHip(gameObject, "LeftHip", "bones/Root/LeftHip");
		CreateRigidbody_LeftHip(gameObject, "LeftHip", "bones/Root/LeftHip");
		CreateCharacterJoint_LeftHip(gameObject, "LeftHip", "bones/Root/LeftHip");
		// The knee joint connects to the LeftHip body, which was created on the line before the
		// hip joint.
		CreateCollider_LeftKnee(gameObject, "LeftKnee", "bones/Root/LeftHip/LeftKnee");
		CreateRigidbody_LeftKnee(gameObject, "LeftKnee", "bones/Root/LeftHip/LeftKnee");
		CreateCharacterJoint_LeftKnee(gameObject, "LeftKnee", "bones/Root/LeftHip/LeftKnee");
		// The right leg mirrors the left: it also connects to the root, and its knee connects to
		// RightHip.
		CreateCollider_RightHip(gameObject, "RightHip", "bones/Root/RightHip");
		CreateRigidbody_RightHip(gameObject, "RightHip", "bones/Root/RightHip");
		CreateCharacterJoint_RightHip(gameObject, "RightHip", "bones/Root/RightHip");
		CreateCollider_RightKnee(gameObject, "RightKnee", "bones/Root/RightHip/RightKnee");
		CreateRigidbody_RightKnee(gameObject, "RightKnee", "bones/Root/RightHip/RightKnee");
		CreateCharacterJoint_RightKnee(gameObject, "RightKnee", "bones/Root/RightHip/RightKnee");
		// The path runs through SpineA, which gets no components here. The SpineB joint therefore
		// spans directly from the root body to SpineB.
		CreateCollider_SpineB(gameObject, "SpineB", "bones/Root/SpineA/SpineB");
		CreateRigidbody_SpineB(gameObject, "SpineB", "bones/Root/SpineA/SpineB");
		CreateCharacterJoint_SpineB(gameObject, "SpineB", "bones/Root/SpineA/SpineB");
		// The arm joint connects to the SpineB body created above. SpineC and LeftClavicle on the
		// path stay without bodies.
		CreateCollider_LeftArm(gameObject, "LeftArm", "bones/Root/SpineA/SpineB/SpineC/LeftClavicle/LeftArm");
		CreateRigidbody_LeftArm(gameObject, "LeftArm", "bones/Root/SpineA/SpineB/SpineC/LeftClavicle/LeftArm");
		CreateCharacterJoint_LeftArm(gameObject, "LeftArm", "bones/Root/SpineA/SpineB/SpineC/LeftClavicle/LeftArm");
		// Must follow the LeftArm body call, because the elbow joint connects to that body.
		CreateCollider_LeftElbow(gameObject, "LeftElbow", "bones/Root/SpineA/SpineB/SpineC/LeftClavicle/LeftArm/LeftElbow");
		CreateRigidbody_LeftElbow(gameObject, "LeftElbow", "bones/Root/SpineA/SpineB/SpineC/LeftClavicle/LeftArm/LeftElbow");
		CreateCharacterJoint_LeftElbow(gameObject, "LeftElbow", "bones/Root/SpineA/SpineB/SpineC/LeftClavicle/LeftArm/LeftElbow");
		// The head joint also connects to SpineB; SpineC and Neck get no bodies between them.
		CreateCollider_Head(gameObject, "Head", "bones/Root/SpineA/SpineB/SpineC/Neck/Head");
		CreateRigidbody_Head(gameObject, "Head", "bones/Root/SpineA/SpineB/SpineC/Neck/Head");
		CreateCharacterJoint_Head(gameObject, "Head", "bones/Root/SpineA/SpineB/SpineC/Neck/Head");
		// The right arm, like the left, hangs directly from the SpineB body.
		CreateCollider_RightArm(gameObject, "RightArm", "bones/Root/SpineA/SpineB/SpineC/RightClavicle/RightArm");
		CreateRigidbody_RightArm(gameObject, "RightArm", "bones/Root/SpineA/SpineB/SpineC/RightClavicle/RightArm");
		CreateCharacterJoint_RightArm(gameObject, "RightArm", "bones/Root/SpineA/SpineB/SpineC/RightClavicle/RightArm");
		// Must follow the RightArm body call, for the same reason as the left elbow.
		CreateCollider_RghtElbow(gameObject, "RghtElbow", "bones/Root/SpineA/SpineB/SpineC/RightClavicle/RightArm/RghtElbow");
		CreateRigidbody_RghtElbow(gameObject, "RghtElbow", "bones/Root/SpineA/SpineB/SpineC/RightClavicle/RightArm/RghtElbow");
		CreateCharacterJoint_RghtElbow(gameObject, "RghtElbow", "bones/Root/SpineA/SpineB/SpineC/RightClavicle/RightArm/RghtElbow");
	}


	
	/// <summary>
	/// Adds and configures the root body, returning it, or returns null if the bone already has a
	/// Rigidbody. Like every creator here, it resolves the bone from path relative to gameObject.
	/// </summary>
	internal virtual Rigidbody CreateRigidbody_Root(GameObject gameObject, string name, string path)
	{
		// FindChild walks the slash-separated path below gameObject and returns null when any step
		// is absent. The next line then throws a NullReferenceException, so the bone must exist
		// before this call.
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Rigidbody rigidbody = tempGameObject.GetComponent<Rigidbody>();
		// An existing body is left untouched. root_Rigidbody and allRigidbodies are not updated in
		// that case, so a repeated run changes nothing for this bone.
		if(rigidbody != null)
		{
			Debug.LogWarning("Existing rigidbody " + rigidbody.name + " found");
			return null;
		}
		// The field is assigned before configuration, so it references the same component that is
		// returned and listed.
		rigidbody = tempGameObject.AddComponent<Rigidbody>();
		root_Rigidbody = rigidbody;
		// With isKinematic false and gravity on, the body is driven by physics from the next
		// simulation step rather than by animation.
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		// Masses across all eleven bodies total 20: root and SpineB 3.125 each (6.25), the four
		// leg bodies 1.875 each (7.5), and the two arms, two elbows and head 1.25 each (6.25).
		rigidbody.mass = 3.125f;
		rigidbody.drag = 0.0f;
		rigidbody.angularDrag = 0.05f;
		rigidbody.interpolation = RigidbodyInterpolation.None;
		rigidbody.detectCollisions = true;
		// No position or rotation axis is frozen; the joints alone limit motion.
		rigidbody.constraints = RigidbodyConstraints.None;
		allRigidbodies.Add(rigidbody);
		return rigidbody;
	}
	
	/// <summary>
	/// Adds a box collider to the root bone and returns it, or returns null if the bone already has
	/// any collider.
	/// </summary>
	internal virtual Collider CreateCollider_Root(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Collider collider;
		// GetComponent<Collider> matches every collider subclass, so an existing capsule or sphere
		// also blocks the box. The warning then prints the concrete type it found.
		collider = tempGameObject.GetComponent<Collider>();
		if(collider != null)
		{
			Debug.LogWarning("Existing collider " + collider.name + " found of type " + collider.GetType());
			return null;
		}
		root_BoxCollider = tempGameObject.AddComponent<BoxCollider>();
		collider = root_BoxCollider;
		// Sizes and centre are in the bone's local space. With centre y 0.1197932 and half height
		// 0.1608791, the box spans y from about -0.0411 to 0.2807, reaching slightly below the
		// bone origin.
		root_BoxCollider.size = new Vector3(0.3595739f, 0.3217582f, 0.2527378f);
		root_BoxCollider.center = new Vector3(7.450581E-08f, 0.1197932f, 0.025993f);
		collider.isTrigger = false;
		// A null material makes the collider use the physics default material.
		collider.material = null;
		allColliders.Add(collider);
		return collider;
	}
	
	/// <summary>
	/// Adds a capsule to the left hip bone and returns it, or returns null if the bone already has
	/// a collider.
	/// </summary>
	internal virtual Collider CreateCollider_LeftHip(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Collider collider;
		collider = tempGameObject.GetComponent<Collider>();
		if(collider != null)
		{
			Debug.LogWarning("Existing collider " + collider.name + " found of type " + collider.GetType());
			return null;
		}
		leftHip_CapsuleCollider = tempGameObject.AddComponent<CapsuleCollider>();
		collider = leftHip_CapsuleCollider;
		// Direction 1 aligns the capsule with local Y, and a centre at half the height places it
		// from the bone origin up to y = 0.44501. The radius is 0.3 of the height: 0.3 × 0.44501 =
		// 0.133503.
		leftHip_CapsuleCollider.height = 0.44501f;
		leftHip_CapsuleCollider.center = new Vector3(0, 0.222505f, 0);
		leftHip_CapsuleCollider.radius = 0.133503f;
		leftHip_CapsuleCollider.direction = 1;
		collider.isTrigger = false;
		collider.material = null;
		allColliders.Add(collider);
		return collider;
	}
	
	/// <summary>
	/// Adds the left hip body with mass 1.875, the same value as both knees. It returns null if the
	/// bone already has a Rigidbody.
	/// </summary>
	internal virtual Rigidbody CreateRigidbody_LeftHip(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		// Same guard as the root body: an existing Rigidbody stops the method before the field or
		// list is touched.
		Rigidbody rigidbody = tempGameObject.GetComponent<Rigidbody>();
		if(rigidbody != null)
		{
			Debug.LogWarning("Existing rigidbody " + rigidbody.name + " found");
			return null;
		}
		rigidbody = tempGameObject.AddComponent<Rigidbody>();
		leftHip_Rigidbody = rigidbody;
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		rigidbody.mass = 1.875f;
		rigidbody.drag = 0.0f;
		rigidbody.angularDrag = 0.05f;
		rigidbody.interpolation = RigidbodyInterpolation.None;
		rigidbody.detectCollisions = true;
		rigidbody.constraints = RigidbodyConstraints.None;
		allRigidbodies.Add(rigidbody);
		return rigidbody;
	}
	
	/// <summary>
	/// Adds a joint to the left hip and connects it to the root body, or returns null if a
	/// CharacterJoint is already present. For the connection to be made, the root Rigidbody must be
	/// created before this call.
	/// </summary>
	internal virtual CharacterJoint CreateCharacterJoint_LeftHip(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		// Only a CharacterJoint blocks creation. Other joint types on the bone are not checked.
		CharacterJoint characterJoint = tempGameObject.GetComponent<CharacterJoint>();
		if(characterJoint != null)
		{
			Debug.LogWarning("Existing joint " + characterJoint.name + " found");
			return null;
		}
		characterJoint = tempGameObject.AddComponent<CharacterJoint>();
		leftHip_CharacterJoint = characterJoint;
		// Infinite break force and torque mean the joint never breaks under load.
		characterJoint.breakForce = float.PositiveInfinity;
		characterJoint.breakTorque = float.PositiveInfinity;
		// A zero anchor puts the pivot at the bone origin, which is also where the capsule begins.
		characterJoint.anchor = new Vector3(0, 0, 0);
		// Twist turns about the local negative X axis. Swing1 turns about Z, and swing2 about the
		// axis perpendicular to both.
		characterJoint.axis = new Vector3(-1, 0, 0);
		characterJoint.swingAxis = new Vector3(0, 0, 1);
		// SoftJointLimit is a struct, so the property returns a copy. The copy has to be edited
		// and written back, or the change would be lost; the same pattern repeats for every limit.
		SoftJointLimit lowTwistLimit = characterJoint.lowTwistLimit;
		// The twist range runs from -20 to 70 degrees, a 90 degree span. Zero spring, damper and
		// bounciness make every limit a hard stop without rebound.
		lowTwistLimit.limit = -20f;
		lowTwistLimit.spring = 0;
		lowTwistLimit.damper = 0;
		lowTwistLimit.bounciness = 0;
		characterJoint.lowTwistLimit = lowTwistLimit;
		SoftJointLimit highTwistLimit = characterJoint.highTwistLimit;
		highTwistLimit.limit = 70f;
		highTwistLimit.spring = 0;
		highTwistLimit.damper = 0;
		highTwistLimit.bounciness = 0;
		characterJoint.highTwistLimit = highTwistLimit;
		SoftJointLimit swing1Limit = characterJoint.swing1Limit;
		// Swing1 allows up to 30 degrees about the swing axis. Swing2 is set to 0, so no rotation
		// is allowed about the third axis.
		swing1Limit.limit = 30f;
		swing1Limit.spring = 0;
		swing1Limit.damper = 0;
		swing1Limit.bounciness = 0;
		characterJoint.swing1Limit = swing1Limit;
		SoftJointLimit swing2Limit = characterJoint.swing2Limit;
		swing2Limit.limit = 0f;
		swing2Limit.spring = 0;
		swing2Limit.damper = 0;
		swing2Limit.bounciness = 0;
		characterJoint.swing2Limit = swing2Limit;
		// The parent path is a literal, not derived from the path argument. An override that moves
		// the bone must also change this lookup.
		Transform parentGameObjectTransform = gameObject.transform.FindChild("bones/Root");
		// This branch handles only a missing parent transform. A parent that exists without a
		// Rigidbody also yields a null connectedBody through the rigidbody property, and such a
		// joint is attached to a fixed point in world space.
		if(parentGameObjectTransform == null)
		{
			Debug.LogWarning("parentGameObject for " + tempGameObject.name + " not found! Maybe initalisation is not yet done.");
			characterJoint.connectedBody = null;
		}
		else
		{
			characterJoint.connectedBody = parentGameObjectTransform.gameObject.rigidbody;
		}
		// The joint is listed whether or not a parent body was found.
		allCharacterJoints.Add(characterJoint);
		return characterJoint;
	}
	
	/// <summary>
	/// Adds a capsule to the left knee bone and returns it, or returns null if the bone already has
	/// a collider.
	/// </summary>
	internal virtual Collider CreateCollider_LeftKnee(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Collider collider;
		collider = tempGameObject.GetComponent<Collider>();
		if(collider != null)
		{
			Debug.LogWarning("Existing collider " + collider.name + " found of type " + collider.GetType());
			return null;
		}
		leftKnee_CapsuleCollider = tempGameObject.AddComponent<CapsuleCollider>();
		collider = leftKnee_CapsuleCollider;
		// The radius is a quarter of the height (0.4956001 / 4 = 0.1239), and the centre at half
		// the height puts the capsule's base on the bone origin.
		leftKnee_CapsuleCollider.height = 0.4956001F;
		leftKnee_CapsuleCollider.center = new Vector3(0, 0.2478F, 0);
		leftKnee_CapsuleCollider.radius = 0.1239F;
		leftKnee_CapsuleCollider.direction = 1;
		collider.isTrigger = false;
		collider.material = null;
		allColliders.Add(collider);
		return collider;
	}
	
	/// <summary>
	/// Adds the left knee body with mass 1.875, matching the hips. It returns null if a Rigidbody
	/// is already there.
	/// </summary>
	internal virtual Rigidbody CreateRigidbody_LeftKnee(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Rigidbody rigidbody = tempGameObject.GetComponent<Rigidbody>();
		if(rigidbody != null)
		{
			Debug.LogWarning("Existing rigidbody " + rigidbody.name + " found");
			return null;
		}
		rigidbody = tempGameObject.AddComponent<Rigidbody>();
		leftKnee_Rigidbody = rigidbody;
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		rigidbody.mass = 1.875f;
		rigidbody.drag = 0.0f;
		rigidbody.angularDrag = 0.05f;
		rigidbody.interpolation = RigidbodyInterpolation.None;
		rigidbody.detectCollisions = true;
		rigidbody.constraints = RigidbodyConstraints.None;
		allRigidbodies.Add(rigidbody);
		return rigidbody;
	}
	
	/// <summary>
	/// Adds the left knee joint, connected to the left hip body, or returns null if a
	/// CharacterJoint already exists.
	/// </summary>
	internal virtual CharacterJoint CreateCharacterJoint_LeftKnee(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		CharacterJoint characterJoint = tempGameObject.GetComponent<CharacterJoint>();
		if(characterJoint != null)
		{
			Debug.LogWarning("Existing joint " + characterJoint.name + " found");
			return null;
		}
		characterJoint = tempGameObject.AddComponent<CharacterJoint>();
		leftKnee_CharacterJoint = characterJoint;
		characterJoint.breakForce = float.PositiveInfinity;
		characterJoint.breakTorque = float.PositiveInfinity;
		characterJoint.anchor = new Vector3(0, 0, 0);
		characterJoint.axis = new Vector3(-1, 0, 0);
		characterJoint.swingAxis = new Vector3(0, 0, 1);
		SoftJointLimit lowTwistLimit = characterJoint.lowTwistLimit;
		// Twist is limited to -80 through 0 degrees, and both swing limits below are 0. The knee
		// therefore only bends about one axis, over 80 degrees.
		lowTwistLimit.limit = -80f;
		lowTwistLimit.spring = 0;
		lowTwistLimit.damper = 0;
		lowTwistLimit.bounciness = 0;
		characterJoint.lowTwistLimit = lowTwistLimit;
		SoftJointLimit highTwistLimit = characterJoint.highTwistLimit;
		highTwistLimit.limit = 0f;
		highTwistLimit.spring = 0;
		highTwistLimit.damper = 0;
		highTwistLimit.bounciness = 0;
		characterJoint.highTwistLimit = highTwistLimit;
		SoftJointLimit swing1Limit = characterJoint.swing1Limit;
		swing1Limit.limit = 0f;
		swing1Limit.spring = 0;
		swing1Limit.damper = 0;
		swing1Limit.bounciness = 0;
		characterJoint.swing1Limit = swing1Limit;
		SoftJointLimit swing2Limit = characterJoint.swing2Limit;
		swing2Limit.limit = 0f;
		swing2Limit.spring = 0;
		swing2Limit.damper = 0;
		swing2Limit.bounciness = 0;
		characterJoint.swing2Limit = swing2Limit;
		// The parent is LeftHip, whose body CreateRagdollComponents creates just before this
		// joint.
		Transform parentGameObjectTransform = gameObject.transform.FindChild("bones/Root/LeftHip");
		if(parentGameObjectTransform == null)
		{
			Debug.LogWarning("parentGameObject for " + tempGameObject.name + " not found! Maybe initalisation is not yet done.");
			characterJoint.connectedBody = null;
		}
		else
		{
			characterJoint.connectedBody = parentGameObjectTransform.gameObject.rigidbody;
		}
		allCharacterJoints.Add(characterJoint);
		return characterJoint;
	}
	
	/// <summary>
	/// Adds a capsule to the right hip bone and returns it, or returns null if the bone already has
	/// a collider.
	/// </summary>
	internal virtual Collider CreateCollider_RightHip(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Collider collider;
		collider = tempGameObject.GetComponent<Collider>();
		if(collider != null)
		{
			Debug.LogWarning("Existing collider " + collider.name + " found of type " + collider.GetType());
			return null;
		}
		rightHip_CapsuleCollider = tempGameObject.AddComponent<CapsuleCollider>();
		collider = rightHip_CapsuleCollider;
		// This follows the left hip's proportions with slightly different figures. The radius is
		// 0.3 of the height (0.3 × 0.4450125 ≈ 0.1335037), and the centre is at half the height
		// (0.2225062).
		rightHip_CapsuleCollider.height = 0.4450125f;
		rightHip_CapsuleCollider.center = new Vector3(0, 0.2225062f, 0);
		rightHip_CapsuleCollider.radius = 0.1335037f;
		rightHip_CapsuleCollider.direction = 1;
		collider.isTrigger = false;
		collider.material = null;
		allColliders.Add(collider);
		return collider;
	}
	
	/// <summary>
	/// Adds the right hip body with mass 1.875. It returns null if the bone already has a
	/// Rigidbody.
	/// </summary>
	internal virtual Rigidbody CreateRigidbody_RightHip(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Rigidbody rigidbody = tempGameObject.GetComponent<Rigidbody>();
		if(rigidbody != null)
		{
			Debug.LogWarning("Existing rigidbody " + rigidbody.name + " found");
			return null;
		}
		rigidbody = tempGameObject.AddComponent<Rigidbody>();
		rightHip_Rigidbody = rigidbody;
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		rigidbody.mass = 1.875f;
		rigidbody.drag = 0.0f;
		rigidbody.angularDrag = 0.05f;
		rigidbody.interpolation = RigidbodyInterpolation.None;
		rigidbody.detectCollisions = true;
		rigidbody.constraints = RigidbodyConstraints.None;
		allRigidbodies.Add(rigidbody);
		return rigidbody;
	}
	
	/// <summary>
	/// Adds the right hip joint and connects it to the root body, or returns null if a
	/// CharacterJoint exists.
	/// </summary>
	internal virtual CharacterJoint CreateCharacterJoint_RightHip(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		CharacterJoint characterJoint = tempGameObject.GetComponent<CharacterJoint>();
		if(characterJoint != null)
		{
			Debug.LogWarning("Existing joint " + characterJoint.name + " found");
			return null;
		}
		characterJoint = tempGameObject.AddComponent<CharacterJoint>();
		rightHip_CharacterJoint = characterJoint;
		characterJoint.breakForce = float.PositiveInfinity;
		characterJoint.breakTorque = float.PositiveInfinity;
		characterJoint.anchor = new Vector3(0, 0, 0);
		// The twist axis is the same (-1, 0, 0) as on the left hip and is not mirrored. The limits
		// below also copy the left hip's -20 to 70 twist and 30 degree swing, so a change to one
		// leg must be made to the other by hand.
		characterJoint.axis = new Vector3(-1, 0, 0);
		characterJoint.swingAxis = new Vector3(0, 0, 1);
		SoftJointLimit lowTwistLimit = characterJoint.lowTwistLimit;
		lowTwistLimit.limit = -20f;
		lowTwistLimit.spring = 0;
		lowTwistLimit.damper = 0;
		lowTwistLimit.bounciness = 0;
		characterJoint.lowTwistLimit = lowTwistLimit;
		SoftJointLimit highTwistLimit = characterJoint.highTwistLimit;
		highTwistLimit.limit = 70f;
		highTwistLimit.spring = 0;
		highTwistLimit.damper = 0;
		highTwistLimit.bounciness = 0;
		characterJoint.highTwistLimit = highTwistLimit;
		SoftJointLimit swing1Limit = characterJoint.swing1Limit;
		swing1Limit.limit = 30f;
		swing1Limit.spring = 0;
		swing1Limit.damper = 0;
		swing1Limit.bounciness = 0;
		characterJoint.swing1Limit = swing1Limit;
		SoftJointLimit swing2Limit = characterJoint.swing2Limit;
		swing2Limit.limit = 0f;
		swing2Limit.spring = 0;
		swing2Limit.damper = 0;
		swing2Limit.bounciness = 0;
		characterJoint.swing2Limit = swing2Limit;
		// Like the left hip, it connects to the root body by a literal path.
		Transform parentGameObjectTransform = gameObject.transform.FindChild("bones/Root");
		if(parentGameObjectTransform == null)
		{
			Debug.LogWarning("parentGameObject for " + tempGameObject.name + " not found! Maybe initalisation is not yet done.");
			characterJoint.connectedBody = null;
		}
		else
		{
			characterJoint.connectedBody = parentGameObjectTransform.gameObject.rigidbody;
		}
		allCharacterJoints.Add(characterJoint);
		return characterJoint;
	}
	
	/// <summary>
	/// Adds a capsule to the right knee bone and returns it, or returns null if the bone already
	/// has a collider.
	/// </summary>
	internal virtual Collider CreateCollider_RightKnee(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Collider collider;
		collider = tempGameObject.GetComponent<Collider>();
		if(collider != null)
		{
			Debug.LogWarning("Existing collider " + collider.name + " found of type " + collider.GetType());
			return null;
		}
		rightKnee_CapsuleCollider = tempGameObject.AddComponent<CapsuleCollider>();
		collider = rightKnee_CapsuleCollider;
		// The radius is a quarter of the height (0.4955697 / 4 ≈ 0.1238924), and the centre is at
		// half the height.
		rightKnee_CapsuleCollider.height = 0.4955697f;
		rightKnee_CapsuleCollider.center = new Vector3(0, 0.2477848f, 0);
		rightKnee_CapsuleCollider.radius = 0.1238924f;
		rightKnee_CapsuleCollider.direction = 1;
		collider.isTrigger = false;
		collider.material = null;
		allColliders.Add(collider);
		return collider;
	}
	
	/// <summary>
	/// Adds the right knee body with mass 1.875. It returns null if the bone already has a
	/// Rigidbody.
	/// </summary>
	internal virtual Rigidbody CreateRigidbody_RightKnee(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Rigidbody rigidbody = tempGameObject.GetComponent<Rigidbody>();
		if(rigidbody != null)
		{
			Debug.LogWarning("Existing rigidbody " + rigidbody.name + " found");
			return null;
		}
		rigidbody = tempGameObject.AddComponent<Rigidbody>();
		rightKnee_Rigidbody = rigidbody;
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		rigidbody.mass = 1.875f;
		rigidbody.drag = 0.0f;
		rigidbody.angularDrag = 0.05f;
		rigidbody.interpolation = RigidbodyInterpolation.None;
		rigidbody.detectCollisions = true;
		rigidbody.constraints = RigidbodyConstraints.None;
		allRigidbodies.Add(rigidbody);
		return rigidbody;
	}
	
	/// <summary>
	/// Adds the right knee joint, connected to the right hip body, or returns null if a
	/// CharacterJoint exists.
	/// </summary>
	internal virtual CharacterJoint CreateCharacterJoint_RightKnee(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		CharacterJoint characterJoint = tempGameObject.GetComponent<CharacterJoint>();
		if(characterJoint != null)
		{
			Debug.LogWarning("Existing joint " + characterJoint.name + " found");
			return null;
		}
		characterJoint = tempGameObject.AddComponent<CharacterJoint>();
		rightKnee_CharacterJoint = characterJoint;
		characterJoint.breakForce = float.PositiveInfinity;
		characterJoint.breakTorque = float.PositiveInfinity;
		characterJoint.anchor = new Vector3(0, 0, 0);
		characterJoint.axis = new Vector3(-1, 0, 0);
		characterJoint.swingAxis = new Vector3(0, 0, 1);
		SoftJointLimit lowTwistLimit = characterJoint.lowTwistLimit;
		// This is the same 80 degree single-axis bend as the left knee: twist -80 to 0 with no
		// swing.
		lowTwistLimit.limit = -80f;
		lowTwistLimit.spring = 0;
		lowTwistLimit.damper = 0;
		lowTwistLimit.bounciness = 0;
		characterJoint.lowTwistLimit = lowTwistLimit;
		SoftJointLimit highTwistLimit = characterJoint.highTwistLimit;
		highTwistLimit.limit = 0f;
		highTwistLimit.spring = 0;
		highTwistLimit.damper = 0;
		highTwistLimit.bounciness = 0;
		characterJoint.highTwistLimit = highTwistLimit;
		SoftJointLimit swing1Limit = characterJoint.swing1Limit;
		swing1Limit.limit = 0f;
		swing1Limit.spring = 0;
		swing1Limit.damper = 0;
		swing1Limit.bounciness = 0;
		characterJoint.swing1Limit = swing1Limit;
		SoftJointLimit swing2Limit = characterJoint.swing2Limit;
		swing2Limit.limit = 0f;
		swing2Limit.spring = 0;
		swing2Limit.damper = 0;
		swing2Limit.bounciness = 0;
		characterJoint.swing2Limit = swing2Limit;
		// It depends on CreateRigidbody_RightHip having already run; otherwise connectedBody ends
		// up null.
		Transform parentGameObjectTransform = gameObject.transform.FindChild("bones/Root/RightHip");
		if(parentGameObjectTransform == null)
		{
			Debug.LogWarning("parentGameObject for " + tempGameObject.name + " not found! Maybe initalisation is not yet done.");
			characterJoint.connectedBody = null;
		}
		else
		{
			characterJoint.connectedBody = parentGameObjectTransform.gameObject.rigidbody;
		}
		allCharacterJoints.Add(characterJoint);
		return characterJoint;
	}
	
	/// <summary>
	/// Adds a box collider to SpineB and returns it, or returns null if the bone already has a
	/// collider.
	/// </summary>
	internal virtual Collider CreateCollider_SpineB(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Collider collider;
		collider = tempGameObject.GetComponent<Collider>();
		if(collider != null)
		{
			Debug.LogWarning("Existing collider " + collider.name + " found of type " + collider.GetType());
			return null;
		}
		spineB_BoxCollider = tempGameObject.AddComponent<BoxCollider>();
		collider = spineB_BoxCollider;
		// The centre y of 0.09206864 is half the 0.1841374 height, so the box sits on the bone
		// origin. Its width of 0.3595739 equals the root box's width.
		spineB_BoxCollider.size = new Vector3(0.3595739f, 0.1841374f, 0.2526612f);
		spineB_BoxCollider.center = new Vector3(1.341105E-07f, 0.09206864f, 0.0323775f);
		collider.isTrigger = false;
		collider.material = null;
		allColliders.Add(collider);
		return collider;
	}
	
	/// <summary>
	/// Adds the SpineB body with mass 3.125, the heaviest value along with the root. It returns
	/// null if a Rigidbody exists.
	/// </summary>
	internal virtual Rigidbody CreateRigidbody_SpineB(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Rigidbody rigidbody = tempGameObject.GetComponent<Rigidbody>();
		if(rigidbody != null)
		{
			Debug.LogWarning("Existing rigidbody " + rigidbody.name + " found");
			return null;
		}
		rigidbody = tempGameObject.AddComponent<Rigidbody>();
		spineB_Rigidbody = rigidbody;
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		rigidbody.mass = 3.125f;
		rigidbody.drag = 0.0f;
		rigidbody.angularDrag = 0.05f;
		rigidbody.interpolation = RigidbodyInterpolation.None;
		rigidbody.detectCollisions = true;
		rigidbody.constraints = RigidbodyConstraints.None;
		allRigidbodies.Add(rigidbody);
		return rigidbody;
	}
	
	/// <summary>
	/// Adds the SpineB joint and connects it to the root body, or returns null if a CharacterJoint
	/// exists.
	/// </summary>
	internal virtual CharacterJoint CreateCharacterJoint_SpineB(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		CharacterJoint characterJoint = tempGameObject.GetComponent<CharacterJoint>();
		if(characterJoint != null)
		{
			Debug.LogWarning("Existing joint " + characterJoint.name + " found");
			return null;
		}
		characterJoint = tempGameObject.AddComponent<CharacterJoint>();
		spineB_CharacterJoint = characterJoint;
		characterJoint.breakForce = float.PositiveInfinity;
		characterJoint.breakTorque = float.PositiveInfinity;
		characterJoint.anchor = new Vector3(0, 0, 0);
		// Unlike the legs, the twist axis here is positive X. Twist is symmetric at -20 to 20
		// degrees and swing1 is 10 degrees, giving the stiffest range of any joint that swings at
		// all.
		characterJoint.axis = new Vector3(1, 0, 0);
		characterJoint.swingAxis = new Vector3(0, 0, 1);
		SoftJointLimit lowTwistLimit = characterJoint.lowTwistLimit;
		lowTwistLimit.limit = -20f;
		lowTwistLimit.spring = 0;
		lowTwistLimit.damper = 0;
		lowTwistLimit.bounciness = 0;
		characterJoint.lowTwistLimit = lowTwistLimit;
		SoftJointLimit highTwistLimit = characterJoint.highTwistLimit;
		highTwistLimit.limit = 20f;
		highTwistLimit.spring = 0;
		highTwistLimit.damper = 0;
		highTwistLimit.bounciness = 0;
		characterJoint.highTwistLimit = highTwistLimit;
		SoftJointLimit swing1Limit = characterJoint.swing1Limit;
		swing1Limit.limit = 10f;
		swing1Limit.spring = 0;
		swing1Limit.damper = 0;
		swing1Limit.bounciness = 0;
		characterJoint.swing1Limit = swing1Limit;
		SoftJointLimit swing2Limit = characterJoint.swing2Limit;
		swing2Limit.limit = 0f;
		swing2Limit.spring = 0;
		swing2Limit.damper = 0;
		swing2Limit.bounciness = 0;
		characterJoint.swing2Limit = swing2Limit;
		// SpineB connects straight to the root. SpineA, which lies between them in the hierarchy,
		// takes no part in the physics chain.
		Transform parentGameObjectTransform = gameObject.transform.FindChild("bones/Root");
		if(parentGameObjectTransform == null)
		{
			Debug.LogWarning("parentGameObject for " + tempGameObject.name + " not found! Maybe initalisation is not yet done.");
			characterJoint.connectedBody = null;
		}
		else
		{
			characterJoint.connectedBody = parentGameObjectTransform.gameObject.rigidbody;
		}
		allCharacterJoints.Add(characterJoint);
		return characterJoint;
	}
	
	/// <summary>
	/// Adds a capsule to the left upper arm bone and returns it, or returns null if the bone
	/// already has a collider.
	/// </summary>
	internal virtual Collider CreateCollider_LeftArm(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Collider collider;
		collider = tempGameObject.GetComponent<Collider>();
		if(collider != null)
		{
			Debug.LogWarning("Existing collider " + collider.name + " found of type " + collider.GetType());
			return null;
		}
		leftArm_CapsuleCollider = tempGameObject.AddComponent<CapsuleCollider>();
		collider = leftArm_CapsuleCollider;
		// The radius is a quarter of the height (0.2669708 / 4 ≈ 0.0667427), with the capsule
		// starting at the bone origin along local Y.
		leftArm_CapsuleCollider.height = 0.2669708f;
		leftArm_CapsuleCollider.center = new Vector3(0, 0.1334854f, 0);
		leftArm_CapsuleCollider.radius = 0.06674271f;
		leftArm_CapsuleCollider.direction = 1;
		collider.isTrigger = false;
		collider.material = null;
		allColliders.Add(collider);
		return collider;
	}
	
	/// <summary>
	/// Adds the left arm body with mass 1.25. It returns null if the bone already has a Rigidbody.
	/// </summary>
	internal virtual Rigidbody CreateRigidbody_LeftArm(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Rigidbody rigidbody = tempGameObject.GetComponent<Rigidbody>();
		if(rigidbody != null)
		{
			Debug.LogWarning("Existing rigidbody " + rigidbody.name + " found");
			return null;
		}
		rigidbody = tempGameObject.AddComponent<Rigidbody>();
		leftArm_Rigidbody = rigidbody;
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		rigidbody.mass = 1.25f;
		rigidbody.drag = 0.0f;
		rigidbody.angularDrag = 0.05f;
		rigidbody.interpolation = RigidbodyInterpolation.None;
		rigidbody.detectCollisions = true;
		rigidbody.constraints = RigidbodyConstraints.None;
		allRigidbodies.Add(rigidbody);
		return rigidbody;
	}
	
	/// <summary>
	/// Adds the left shoulder joint, connected to the SpineB body, or returns null if a
	/// CharacterJoint exists.
	/// </summary>
	internal virtual CharacterJoint CreateCharacterJoint_LeftArm(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		CharacterJoint characterJoint = tempGameObject.GetComponent<CharacterJoint>();
		if(characterJoint != null)
		{
			Debug.LogWarning("Existing joint " + characterJoint.name + " found");
			return null;
		}
		characterJoint = tempGameObject.AddComponent<CharacterJoint>();
		leftArm_CharacterJoint = characterJoint;
		characterJoint.breakForce = float.PositiveInfinity;
		characterJoint.breakTorque = float.PositiveInfinity;
		characterJoint.anchor = new Vector3(0, 0, 0);
		// The twist axis is +X here and -X on the right arm, mirroring the two sides. Twist runs
		// from -70 to 10 degrees (an 80 degree span), and swing1 allows 50 degrees.
		characterJoint.axis = new Vector3(1, 0, 0);
		characterJoint.swingAxis = new Vector3(0, 0, 1);
		SoftJointLimit lowTwistLimit = characterJoint.lowTwistLimit;
		lowTwistLimit.limit = -70f;
		lowTwistLimit.spring = 0;
		lowTwistLimit.damper = 0;
		lowTwistLimit.bounciness = 0;
		characterJoint.lowTwistLimit = lowTwistLimit;
		SoftJointLimit highTwistLimit = characterJoint.highTwistLimit;
		highTwistLimit.limit = 10f;
		highTwistLimit.spring = 0;
		highTwistLimit.damper = 0;
		highTwistLimit.bounciness = 0;
		characterJoint.highTwistLimit = highTwistLimit;
		SoftJointLimit swing1Limit = characterJoint.swing1Limit;
		swing1Limit.limit = 50f;
		swing1Limit.spring = 0;
		swing1Limit.damper = 0;
		swing1Limit.bounciness = 0;
		characterJoint.swing1Limit = swing1Limit;
		SoftJointLimit swing2Limit = characterJoint.swing2Limit;
		swing2Limit.limit = 0f;
		swing2Limit.spring = 0;
		swing2Limit.damper = 0;
		swing2Limit.bounciness = 0;
		characterJoint.swing2Limit = swing2Limit;
		// The arm hangs from SpineB, so SpineC and the clavicle bones on the path are carried only
		// by the bone transforms, not by physics.
		Transform parentGameObjectTransform = gameObject.transform.FindChild("bones/Root/SpineA/SpineB");
		if(parentGameObjectTransform == null)
		{
			Debug.LogWarning("parentGameObject for " + tempGameObject.name + " not found! Maybe initalisation is not yet done.");
			characterJoint.connectedBody = null;
		}
		else
		{
			characterJoint.connectedBody = parentGameObjectTransform.gameObject.rigidbody;
		}
		allCharacterJoints.Add(characterJoint);
		return characterJoint;
	}
	
	/// <summary>
	/// Adds a capsule to the left elbow bone and returns it, or returns null if the bone already
	/// has a collider.
	/// </summary>
	internal virtual Collider CreateCollider_LeftElbow(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Collider collider;
		collider = tempGameObject.GetComponent<Collider>();
		if(collider != null)
		{
			Debug.LogWarning("Existing collider " + collider.name + " found of type " + collider.GetType());
			return null;
		}
		leftElbow_CapsuleCollider = tempGameObject.AddComponent<CapsuleCollider>();
		collider = leftElbow_CapsuleCollider;
		// The elbow capsule is slimmer relative to its length than the legs: the radius is a fifth
		// of the height (0.4713155 / 5 ≈ 0.0942631).
		leftElbow_CapsuleCollider.height = 0.4713155f;
		leftElbow_CapsuleCollider.center = new Vector3(0, 0.2356578f, 0);
		leftElbow_CapsuleCollider.radius = 0.09426311f;
		leftElbow_CapsuleCollider.direction = 1;
		collider.isTrigger = false;
		collider.material = null;
		allColliders.Add(collider);
		return collider;
	}
	
	/// <summary>
	/// Adds the left elbow body with mass 1.25. It returns null if a Rigidbody exists.
	/// </summary>
	internal virtual Rigidbody CreateRigidbody_LeftElbow(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Rigidbody rigidbody = tempGameObject.GetComponent<Rigidbody>();
		if(rigidbody != null)
		{
			Debug.LogWarning("Existing rigidbody " + rigidbody.name + " found");
			return null;
		}
		rigidbody = tempGameObject.AddComponent<Rigidbody>();
		leftElbow_Rigidbody = rigidbody;
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		rigidbody.mass = 1.25f;
		rigidbody.drag = 0.0f;
		rigidbody.angularDrag = 0.05f;
		rigidbody.interpolation = RigidbodyInterpolation.None;
		rigidbody.detectCollisions = true;
		rigidbody.constraints = RigidbodyConstraints.None;
		allRigidbodies.Add(rigidbody);
		return rigidbody;
	}
	
	/// <summary>
	/// Adds the left elbow joint, connected to the left arm body, or returns null if a
	/// CharacterJoint exists.
	/// </summary>
	internal virtual CharacterJoint CreateCharacterJoint_LeftElbow(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		CharacterJoint characterJoint = tempGameObject.GetComponent<CharacterJoint>();
		if(characterJoint != null)
		{
			Debug.LogWarning("Existing joint " + characterJoint.name + " found");
			return null;
		}
		characterJoint = tempGameObject.AddComponent<CharacterJoint>();
		leftElbow_CharacterJoint = characterJoint;
		characterJoint.breakForce = float.PositiveInfinity;
		characterJoint.breakTorque = float.PositiveInfinity;
		characterJoint.anchor = new Vector3(0, 0, 0);
		// Twist is about local Z with the swing axis on +X. Together with -90 to 0 twist and zero
		// swing limits, this makes a single-axis 90 degree bend.
		characterJoint.axis = new Vector3(0, 0, 1);
		characterJoint.swingAxis = new Vector3(1, 0, 0);
		SoftJointLimit lowTwistLimit = characterJoint.lowTwistLimit;
		lowTwistLimit.limit = -90f;
		lowTwistLimit.spring = 0;
		lowTwistLimit.damper = 0;
		lowTwistLimit.bounciness = 0;
		characterJoint.lowTwistLimit = lowTwistLimit;
		SoftJointLimit highTwistLimit = characterJoint.highTwistLimit;
		highTwistLimit.limit = 0f;
		highTwistLimit.spring = 0;
		highTwistLimit.damper = 0;
		highTwistLimit.bounciness = 0;
		characterJoint.highTwistLimit = highTwistLimit;
		SoftJointLimit swing1Limit = characterJoint.swing1Limit;
		swing1Limit.limit = 0f;
		swing1Limit.spring = 0;
		swing1Limit.damper = 0;
		swing1Limit.bounciness = 0;
		characterJoint.swing1Limit = swing1Limit;
		SoftJointLimit swing2Limit = characterJoint.swing2Limit;
		swing2Limit.limit = 0f;
		swing2Limit.spring = 0;
		swing2Limit.damper = 0;
		swing2Limit.bounciness = 0;
		characterJoint.swing2Limit = swing2Limit;
		// The full path to LeftArm is spelled out here. CreateRigidbody_LeftArm must run before
		// this call for the connection to be made.
		Transform parentGameObjectTransform = gameObject.transform.FindChild("bones/Root/SpineA/SpineB/SpineC/LeftClavicle/LeftArm");
		if(parentGameObjectTransform == null)
		{
			Debug.LogWarning("parentGameObject for " + tempGameObject.name + " not found! Maybe initalisation is not yet done.");
			characterJoint.connectedBody = null;
		}
		else
		{
			characterJoint.connectedBody = parentGameObjectTransform.gameObject.rigidbody;
		}
		allCharacterJoints.Add(characterJoint);
		return characterJoint;
	}
	
	/// <summary>
	/// Adds a sphere collider to the head bone and returns it, or returns null if the bone already
	/// has a collider.
	/// </summary>
	internal virtual Collider CreateCollider_Head(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Collider collider;
		collider = tempGameObject.GetComponent<Collider>();
		if(collider != null)
		{
			Debug.LogWarning("Existing collider " + collider.name + " found of type " + collider.GetType());
			return null;
		}
		head_SphereCollider = tempGameObject.AddComponent<SphereCollider>();
		collider = head_SphereCollider;
		// The radius equals the centre's y offset, so the sphere touches the bone origin at its
		// base and reaches y = 0.17978696 at its top.
		head_SphereCollider.radius = 0.08989348f;
		head_SphereCollider.center = new Vector3(0, 0.08989348f, 0);
		collider.isTrigger = false;
		collider.material = null;
		allColliders.Add(collider);
		return collider;
	}
	
	/// <summary>
	/// Adds the head body with mass 1.25. It returns null if a Rigidbody exists.
	/// </summary>
	internal virtual Rigidbody CreateRigidbody_Head(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Rigidbody rigidbody = tempGameObject.GetComponent<Rigidbody>();
		if(rigidbody != null)
		{
			Debug.LogWarning("Existing rigidbody " + rigidbody.name + " found");
			return null;
		}
		rigidbody = tempGameObject.AddComponent<Rigidbody>();
		head_Rigidbody = rigidbody;
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		rigidbody.mass = 1.25f;
		rigidbody.drag = 0.0f;
		rigidbody.angularDrag = 0.05f;
		rigidbody.interpolation = RigidbodyInterpolation.None;
		rigidbody.detectCollisions = true;
		rigidbody.constraints = RigidbodyConstraints.None;
		allRigidbodies.Add(rigidbody);
		return rigidbody;
	}
	
	/// <summary>
	/// Adds the head joint, connected to the SpineB body, or returns null if a CharacterJoint
	/// exists.
	/// </summary>
	internal virtual CharacterJoint CreateCharacterJoint_Head(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		CharacterJoint characterJoint = tempGameObject.GetComponent<CharacterJoint>();
		if(characterJoint != null)
		{
			Debug.LogWarning("Existing joint " + characterJoint.name + " found");
			return null;
		}
		characterJoint = tempGameObject.AddComponent<CharacterJoint>();
		head_CharacterJoint = characterJoint;
		characterJoint.breakForce = float.PositiveInfinity;
		characterJoint.breakTorque = float.PositiveInfinity;
		characterJoint.anchor = new Vector3(0, 0, 0);
		characterJoint.axis = new Vector3(1, 0, 0);
		characterJoint.swingAxis = new Vector3(0, 0, 1);
		SoftJointLimit lowTwistLimit = characterJoint.lowTwistLimit;
		// Twist is asymmetric at -40 to 25 degrees, and swing1 allows 25 degrees about Z.
		lowTwistLimit.limit = -40f;
		lowTwistLimit.spring = 0;
		lowTwistLimit.damper = 0;
		lowTwistLimit.bounciness = 0;
		characterJoint.lowTwistLimit = lowTwistLimit;
		SoftJointLimit highTwistLimit = characterJoint.highTwistLimit;
		highTwistLimit.limit = 25f;
		highTwistLimit.spring = 0;
		highTwistLimit.damper = 0;
		highTwistLimit.bounciness = 0;
		characterJoint.highTwistLimit = highTwistLimit;
		SoftJointLimit swing1Limit = characterJoint.swing1Limit;
		swing1Limit.limit = 25f;
		swing1Limit.spring = 0;
		swing1Limit.damper = 0;
		swing1Limit.bounciness = 0;
		characterJoint.swing1Limit = swing1Limit;
		SoftJointLimit swing2Limit = characterJoint.swing2Limit;
		swing2Limit.limit = 0f;
		swing2Limit.spring = 0;
		swing2Limit.damper = 0;
		swing2Limit.bounciness = 0;
		characterJoint.swing2Limit = swing2Limit;
		// The head connects to SpineB rather than to Neck or SpineC, so those bones contribute no
		// separate physics motion.
		Transform parentGameObjectTransform = gameObject.transform.FindChild("bones/Root/SpineA/SpineB");
		if(parentGameObjectTransform == null)
		{
			Debug.LogWarning("parentGameObject for " + tempGameObject.name + " not found! Maybe initalisation is not yet done.");
			characterJoint.connectedBody = null;
		}
		else
		{
			characterJoint.connectedBody = parentGameObjectTransform.gameObject.rigidbody;
		}
		allCharacterJoints.Add(characterJoint);
		return characterJoint;
	}
	
	/// <summary>
	/// Adds a capsule to the right upper arm bone and returns it, or returns null if the bone
	/// already has a collider.
	/// </summary>
	internal virtual Collider CreateCollider_RightArm(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Collider collider;
		collider = tempGameObject.GetComponent<Collider>();
		if(collider != null)
		{
			Debug.LogWarning("Existing collider " + collider.name + " found of type " + collider.GetType());
			return null;
		}
		rightArm_CapsuleCollider = tempGameObject.AddComponent<CapsuleCollider>();
		collider = rightArm_CapsuleCollider;
		// The radius is a quarter of the height (0.2669718 / 4 ≈ 0.06674295), almost identical to
		// the left arm.
		rightArm_CapsuleCollider.height = 0.2669718f;
		rightArm_CapsuleCollider.center = new Vector3(0, 0.1334859f, 0);
		rightArm_CapsuleCollider.radius = 0.06674295f;
		rightArm_CapsuleCollider.direction = 1;
		collider.isTrigger = false;
		collider.material = null;
		allColliders.Add(collider);
		return collider;
	}
	
	/// <summary>
	/// Adds the right arm body with mass 1.25. It returns null if the bone already has a Rigidbody.
	/// </summary>
	internal virtual Rigidbody CreateRigidbody_RightArm(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Rigidbody rigidbody = tempGameObject.GetComponent<Rigidbody>();
		if(rigidbody != null)
		{
			Debug.LogWarning("Existing rigidbody " + rigidbody.name + " found");
			return null;
		}
		rigidbody = tempGameObject.AddComponent<Rigidbody>();
		rightArm_Rigidbody = rigidbody;
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		rigidbody.mass = 1.25f;
		rigidbody.drag = 0.0f;
		rigidbody.angularDrag = 0.05f;
		rigidbody.interpolation = RigidbodyInterpolation.None;
		rigidbody.detectCollisions = true;
		rigidbody.constraints = RigidbodyConstraints.None;
		allRigidbodies.Add(rigidbody);
		return rigidbody;
	}
	
	/// <summary>
	/// Adds the right shoulder joint, connected to the SpineB body, or returns null if a
	/// CharacterJoint exists.
	/// </summary>
	internal virtual CharacterJoint CreateCharacterJoint_RightArm(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		CharacterJoint characterJoint = tempGameObject.GetComponent<CharacterJoint>();
		if(characterJoint != null)
		{
			Debug.LogWarning("Existing joint " + characterJoint.name + " found");
			return null;
		}
		characterJoint = tempGameObject.AddComponent<CharacterJoint>();
		rightArm_CharacterJoint = characterJoint;
		characterJoint.breakForce = float.PositiveInfinity;
		characterJoint.breakTorque = float.PositiveInfinity;
		characterJoint.anchor = new Vector3(0, 0, 0);
		// The negative X twist axis mirrors the left arm's +X. The limits are identical (-70 to 10
		// twist, 50 degree swing1), so the two shoulders move symmetrically.
		characterJoint.axis = new Vector3(-1, 0, 0);
		characterJoint.swingAxis = new Vector3(0, 0, 1);
		SoftJointLimit lowTwistLimit = characterJoint.lowTwistLimit;
		lowTwistLimit.limit = -70f;
		lowTwistLimit.spring = 0;
		lowTwistLimit.damper = 0;
		lowTwistLimit.bounciness = 0;
		characterJoint.lowTwistLimit = lowTwistLimit;
		SoftJointLimit highTwistLimit = characterJoint.highTwistLimit;
		highTwistLimit.limit = 10f;
		highTwistLimit.spring = 0;
		highTwistLimit.damper = 0;
		highTwistLimit.bounciness = 0;
		characterJoint.highTwistLimit = highTwistLimit;
		SoftJointLimit swing1Limit = characterJoint.swing1Limit;
		swing1Limit.limit = 50f;
		swing1Limit.spring = 0;
		swing1Limit.damper = 0;
		swing1Limit.bounciness = 0;
		characterJoint.swing1Limit = swing1Limit;
		SoftJointLimit swing2Limit = characterJoint.swing2Limit;
		swing2Limit.limit = 0f;
		swing2Limit.spring = 0;
		swing2Limit.damper = 0;
		swing2Limit.bounciness = 0;
		characterJoint.swing2Limit = swing2Limit;
		// Like the left arm and the head, it hangs from SpineB by a literal path.
		Transform parentGameObjectTransform = gameObject.transform.FindChild("bones/Root/SpineA/SpineB");
		if(parentGameObjectTransform == null)
		{
			Debug.LogWarning("parentGameObject for " + tempGameObject.name + " not found! Maybe initalisation is not yet done.");
			characterJoint.connectedBody = null;
		}
		else
		{
			characterJoint.connectedBody = parentGameObjectTransform.gameObject.rigidbody;
		}
		allCharacterJoints.Add(characterJoint);
		return characterJoint;
	}
	
	/// <summary>
	/// Adds a capsule to the right elbow bone and returns it, or returns null if the bone already
	/// has a collider.
	/// </summary>
	internal virtual Collider CreateCollider_RghtElbow(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Collider collider;
		collider = tempGameObject.GetComponent<Collider>();
		if(collider != null)
		{
			Debug.LogWarning("Existing collider " + collider.name + " found of type " + collider.GetType());
			return null;
		}
		rghtElbow_CapsuleCollider = tempGameObject.AddComponent<CapsuleCollider>();
		collider = rghtElbow_CapsuleCollider;
		// The radius is a fifth of the height (0.471245 / 5 = 0.094249), and the centre is at half
		// the height, 0.2356225.
		rghtElbow_CapsuleCollider.height = 0.471245f;
		rghtElbow_CapsuleCollider.center = new Vector3(0, 0.2356225f, 0);
		rghtElbow_CapsuleCollider.radius = 0.094249f;
		rghtElbow_CapsuleCollider.direction = 1;
		collider.isTrigger = false;
		collider.material = null;
		allColliders.Add(collider);
		return collider;
	}
	
	/// <summary>
	/// Adds the right elbow body with mass 1.25. It returns null if a Rigidbody exists.
	/// </summary>
	internal virtual Rigidbody CreateRigidbody_RghtElbow(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		Rigidbody rigidbody = tempGameObject.GetComponent<Rigidbody>();
		if(rigidbody != null)
		{
			Debug.LogWarning("Existing rigidbody " + rigidbody.name + " found");
			return null;
		}
		rigidbody = tempGameObject.AddComponent<Rigidbody>();
		rghtElbow_Rigidbody = rigidbody;
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		rigidbody.mass = 1.25f;
		rigidbody.drag = 0.0f;
		rigidbody.angularDrag = 0.05f;
		rigidbody.interpolation = RigidbodyInterpolation.None;
		rigidbody.detectCollisions = true;
		rigidbody.constraints = RigidbodyConstraints.None;
		allRigidbodies.Add(rigidbody);
		return rigidbody;
	}
	
	/// <summary>
	/// Adds the right elbow joint, connected to the right arm body, or returns null if a
	/// CharacterJoint exists.
	/// </summary>
	internal virtual CharacterJoint CreateCharacterJoint_RghtElbow(GameObject gameObject, string name, string path)
	{
		Transform transform = gameObject.transform.FindChild(path);
		GameObject tempGameObject = transform.gameObject;

		CharacterJoint characterJoint = tempGameObject.GetComponent<CharacterJoint>();
		if(characterJoint != null)
		{
			Debug.LogWarning("Existing joint " + characterJoint.name + " found");
			return null;
		}
		characterJoint = tempGameObject.AddComponent<CharacterJoint>();
		rghtElbow_CharacterJoint = characterJoint;
		characterJoint.breakForce = float.PositiveInfinity;
		characterJoint.breakTorque = float.PositiveInfinity;
		characterJoint.anchor = new Vector3(0, 0, 0);
		characterJoint.axis = new Vector3(0, 0, 1);
		// The swing axis is -X, mirroring the left elbow's +X, while the Z twist axis and the -90
		// to 0 range are the same.
		characterJoint.swingAxis = new Vector3(-1, 0, 0);
		SoftJointLimit lowTwistLimit = characterJoint.lowTwistLimit;
		lowTwistLimit.limit = -90f;
		lowTwistLimit.spring = 0;
		lowTwistLimit.damper = 0;
		lowTwistLimit.bounciness = 0;
		characterJoint.lowTwistLimit = lowTwistLimit;
		SoftJointLimit highTwistLimit = characterJoint.highTwistLimit;
		highTwistLimit.limit = 0f;
		highTwistLimit.spring = 0;
		highTwistLimit.damper = 0;
		highTwistLimit.bounciness = 0;
		characterJoint.highTwistLimit = highTwistLimit;
		SoftJointLimit swing1Limit = characterJoint.swing1Limit;
		swing1Limit.limit = 0f;
		swing1Limit.spring = 0;
		swing1Limit.damper = 0;
		swing1Limit.bounciness = 0;
		characterJoint.swing1Limit = swing1Limit;
		SoftJointLimit swing2Limit = characterJoint.swing2Limit;
		swing2Limit.limit = 0f;
		swing2Limit.spring = 0;
		swing2Limit.damper = 0;
		swing2Limit.bounciness = 0;
		characterJoint.swing2Limit = swing2Limit;
		// This requires the RightArm body, which CreateRagdollComponents creates just before the
		// right elbow's components.
		Transform parentGameObjectTransform = gameObject.transform.FindChild("bones/Root/SpineA/SpineB/SpineC/RightClavicle/RightArm");
		if(parentGameObjectTransform == null)
		{
			Debug.LogWarning("parentGameObject for " + tempGameObject.name + " not found! Maybe initalisation is not yet done.");
			characterJoint.connectedBody = null;
		}
		else
		{
			characterJoint.connectedBody = parentGameObjectTransform.gameObject.rigidbody;
		}
		allCharacterJoints.Add(characterJoint);
		return characterJoint;
	}


}
