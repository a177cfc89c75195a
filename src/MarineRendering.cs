/*
 * Builds and drives a Marine's visuals once EventMarineInitialized supplies it: a first-person
 * model and head-mounted camera for the local player, otherwise a third-person model, plus audio
 * and animation states. Update picks a locomotion clip from the marine's smoothed velocity and
 * drives the additive reload and look-pitch poses. LateUpdate then applies arm IK over the
 * animated pose. EventWeaponEquipped attaches the weapon and sets up the IK solvers, and it needs
 * the character model created earlier. EventMarineDied stops the animations and turns the model
 * into a ragdoll.
 */
using UnityEngine;
using uLink;

[RequireComponent(typeof(Marine))]
public class MarineRendering : uLink.MonoBehaviour
{

   	Marine marine = null;
	Animation marineAnimation = null;
	Animation weaponAnimation = null;
	GameObject characterGO = null;

    //
    // Character Assets
    //

    // First person
    public CharacterAsset firstPersonAsset;
    // Third person
    public CharacterAsset thirdPersonAsset;

	//
	// Weapon
	//	
	public WeaponSMG weaponPrefab;

    //
    // First Person
    //
    public GameObject firstPersonCameraPrefab;
	/// <summary>
	/// The scene's main camera, switched off while the first-person camera is in use and switched
	/// back on in OnDestroy.
	/// </summary>
	GameObject mainCameraGO = null;
	bool isFirstPerson = false;

    //
    // Audio
    //
    public GameObject marineAudioPrefab = null;

    //
    // Visual Animations
    //
	public AnimationClip clipIdle;
    public AnimationClip clipWalkForward;
    public AnimationClip clipWalkBackward;
    public AnimationClip clipWalkStrafeLeft;
    public AnimationClip clipWalkStrafeRight;

    public AnimationClip clipAddLookUp;
    public AnimationClip clipAddLookDown;
    public AnimationClip clipAddLookLeft;
    public AnimationClip clipAddLookRight;

    public AnimationClip clipAddReload;

	public AnimationClip clipWeaponIdle;
	public AnimationClip clipWeaponWalk;

	AnimationState idle = null;
    AnimationState walkForward = null;
    AnimationState walkBackward = null;
    AnimationState walkStrafeLeft = null;
    AnimationState walkStrafeRight = null;

    AnimationState addLookUp = null;
    AnimationState addLookDown = null;
    AnimationState addLookLeft = null;
    AnimationState addLookRight = null;

    AnimationState addReload = null;

	AnimationState weaponIdle = null;
	AnimationState weaponWalk = null;

    //
    // IK
    //
    public IKArmSolver leftIKArmSolver;
    public IKArmSolver rightIKArmSolver;

    //
    // Rendering state
    //
    public string characterRootBonePath = "bones/Root";
    /// <summary>
    /// Paths are looked up with Transform.Find, relative to the instantiated character model's
    /// root.
    /// </summary>
    public string cameraBonePath = "bones/Root/SpineA/SpineB/SpineC/Neck/Head/Cam";

    float reloadDuration = 0.0f;
    /// <summary>
    /// -1 means no reload is in progress.
    /// </summary>
    float reloadStartTime = -1.0f;
    /// <summary>
    /// IK position weight is 1 at the start and end of a reload and 0 between 20% and 80% of it.
    /// During that middle stretch the left arm follows the reload animation rather than the solver.
    /// </summary>
    public AnimationCurve reloadIKBlendPosCurve = new AnimationCurve(
        new Keyframe(0.0f, 1.0f),
        new Keyframe(0.2f, 0.0f),
        new Keyframe(0.8f, 0.0f),
        new Keyframe(1.0f, 1.0f));
    public AnimationCurve reloadIKBlendRotCurve = new AnimationCurve(
        new Keyframe(0.0f, 0.0f),
        new Keyframe(1.0f, 1.0f));

	void EventMarineInitialized(Marine newMarine)
	{
		marine = newMarine;

		if (marine == null) {
			// Disabling the component stops Update and LateUpdate from touching a missing marine.
			enabled = false;
			return;
		}

        // Init character model and first/third person camera
		if (marine.IsLocallyControlled) {
			isFirstPerson = true;
			tag = "Player";
			characterGO = InstantiateCharacterAndAlign(firstPersonAsset);

			SkinnedMeshRenderer smr = characterGO.GetComponentInChildren<SkinnedMeshRenderer>();
			if (smr) {
				// Keeps the skinned mesh bounds updated even when Unity considers the mesh
				// offscreen.
				smr.updateWhenOffscreen = true;
			}

			Transform camBone = GetCameraTransform();
			if (firstPersonCameraPrefab != null && camBone != null) {
				if (Camera.main != null) {
					mainCameraGO = Camera.main.gameObject;
				}

                // The camera is parented to the head camera bone with a zeroed local transform, so
                // it follows the animated head. The main camera is switched off only once this
                // camera exists.
                GameObject camGO = Instantiate(firstPersonCameraPrefab) as GameObject;
                if (camGO) {
					if (mainCameraGO != null) {
						mainCameraGO.SetActive(false);
					}

					Helmet helmet = camGO.GetComponent<Helmet>();
					if (helmet) {
						helmet.EventMarineInitialized(newMarine);
					}

                    camGO.transform.parent = camBone;
                    camGO.transform.localRotation = Quaternion.identity;
                    camGO.transform.localPosition = Vector3.zero;
                    camGO.transform.localScale = Vector3.one;
                }
            }
		}
		else {
			characterGO = InstantiateCharacterAndAlign(thirdPersonAsset);
		}
        InitAudio();

        // Init animations
        marineAnimation = characterGO.GetComponentInChildren<Animation>();
		if (marineAnimation == null) {
			enabled = false;
			return;
		}
		// Animates even when the renderer is not visible.
		marineAnimation.cullingType = AnimationCullingType.AlwaysAnimate;

		// Locomotion clips blend on layer 1. Additive clips sit on layer 10 with their speed set
		// to 0, so Update can pick a pose by setting normalizedTime.
		idle = InitBlendedAnimation(clipIdle, marineAnimation, WrapMode.Loop);
        walkForward = InitBlendedAnimation(clipWalkForward, marineAnimation, WrapMode.Loop);
        walkBackward = InitBlendedAnimation(clipWalkBackward, marineAnimation, WrapMode.Loop);
        walkStrafeLeft = InitBlendedAnimation(clipWalkStrafeLeft, marineAnimation, WrapMode.Loop);
        walkStrafeRight = InitBlendedAnimation(clipWalkStrafeRight, marineAnimation, WrapMode.Loop);

        addLookUp = InitAdditiveAnimation(clipAddLookUp, marineAnimation, true, 0.0f);
        addLookDown = InitAdditiveAnimation(clipAddLookDown, marineAnimation, true, 0.0f);

        addReload = InitAdditiveAnimation(clipAddReload, marineAnimation, true, 0.0f);
        // Limits the reload additive pose to SpineC and the bones below it.
        addReload.AddMixingTransform(characterGO.transform.Find("bones/Root/SpineA/SpineB/SpineC"));

	}

	GameObject InstantiateCharacterAndAlign(CharacterAsset chAsset)
	{
		GameObject chGO = chAsset.InstantiateCharacter(transform);
		CharacterController cc = GetComponent<CharacterController>();
		if (cc) {
			// The bottom of the CharacterController capsule: for a height of 2 it lies 1 unit
			// below the object along its up axis. The model is shifted there so its origin rests
			// at the capsule's base.
			Vector3 rootBonePos = transform.position - transform.up * (cc.height * 0.5f);
			chGO.transform.localPosition = chGO.transform.InverseTransformPoint(rootBonePos);
		}
		return chGO;
	}

    void InitAudio()
    {
		if (characterGO != null && marineAudioPrefab != null) {
			GameObject audioGO = Instantiate(marineAudioPrefab) as GameObject;
			audioGO.GetComponent<MarineAudio>().marine = marine;
			if (audioGO != null) {
				Transform rootTransform = characterGO.transform.Find(characterRootBonePath);
				if (rootTransform != null) {
					audioGO.transform.parent = rootTransform;
					audioGO.transform.localRotation = Quaternion.identity;
					audioGO.transform.localPosition = Vector3.zero;
					audioGO.transform.localScale = Vector3.one;

					characterGO.AddComponent<MarineAudioEventBroadcast>();
				}
			}
		}

    }

	AnimationState InitBlendedAnimation(AnimationClip clip, Animation animComp, WrapMode wrapMode)
	{
		AnimationState rAnim = null;
		if (clip != null) {
			// Each clip is registered under its own name, which is what makes the name lookup and
			// the later CrossFade calls work. A missing clip gives null.
			animComp.AddClip(clip, clip.name);
			rAnim = animComp[clip.name];
			if (rAnim != null) {
				rAnim.enabled = true;
				rAnim.layer = 1;
				rAnim.blendMode = AnimationBlendMode.Blend;
				rAnim.wrapMode = wrapMode;
				rAnim.weight = 1.0f;
			}
		}
		return rAnim;
	}

	AnimationState InitAdditiveAnimation(AnimationClip clip, Animation animComp, bool stopped, float normTime)
	{
		AnimationState rAnim = null;
		if (clip != null) {
			animComp.AddClip(clip, clip.name);
			rAnim = animComp[clip.name];
			if (rAnim != null) {
				rAnim.enabled = true;
				rAnim.layer = 10;
				rAnim.blendMode = AnimationBlendMode.Additive;

				if (stopped) {
					rAnim.normalizedSpeed = 0.0f;
				}
				rAnim.weight = 1.0f;
				rAnim.normalizedTime = normTime;
			}
		}
		return rAnim;
	}


	void EventMarineDied(Marine marine)
	{
        if (marineAnimation != null) {
            marineAnimation.Stop();
        }

		if (weaponAnimation != null) {
			weaponAnimation.Stop();
		}

		// Instantiate Ragdoll components
		RagdollFactoryGenerated rdFactory = new RagdollFactoryGenerated();
		// Ragdoll bodies become dynamic and inherit the marine's smoothed velocity, so the body
		// keeps its momentum. Their colliders are made solid and moved to the Debris layer.
		rdFactory.CreateRagdollComponents(characterGO);
		
		// Apply a velocity for momentum
		foreach (Rigidbody rb in rdFactory.allRigidbodies) {
			rb.isKinematic = false;
			rb.useGravity = true;
			rb.velocity = marine.SmoothedVelocity;

			if (rb.collider != null) {
				rb.collider.isTrigger = false;
				rb.gameObject.layer = LayerMask.NameToLayer("Debris");
			}
		}
	}


	void OnDestroy()
	{
		if (isFirstPerson && mainCameraGO != null) {
			mainCameraGO.SetActive(true);
		}
	}

	void EventWeaponEquipped()
	{
		Transform camBone = GetCameraTransform();
		if (camBone != null) {
			// The weapon hangs from the camera bone, so it follows the head and view.
			marine.Weapon.AttachToTransform(camBone);
		}

		weaponAnimation = marine.Weapon.AnimationComponent;

		if (weaponAnimation != null) {
			weaponIdle = InitBlendedAnimation(clipWeaponIdle, weaponAnimation, WrapMode.Loop);
			weaponWalk = InitBlendedAnimation(clipWeaponWalk, weaponAnimation, WrapMode.Loop);
		}

        // Requires Left/Right IKArmSolver to be assigned by hand
        leftIKArmSolver.Init(characterGO.transform, marine.Weapon.GetLeftHandAttachTransform());
        rightIKArmSolver.Init(characterGO.transform, marine.Weapon.GetRightHandAttachTransform());
	}

	Transform GetCameraTransform()
	{
		if (characterGO) {
			// Gives null when there is no character model or the bone path is not found.
			return characterGO.transform.Find(cameraBonePath);
		}
		return null;
	}

    void EventStartReload(float duration)
    {
        // Only the start and duration are recorded; Update turns them into reload progress each
        // frame.
        reloadStartTime = Time.timeSinceLevelLoad;
        reloadDuration = duration;
    }

	// Update is called once per frame
	void Update ()
	{
		if (marine && marine.IsAlive && marineAnimation)
        {
            // Below a squared speed of 0.5 (about 0.71 units per second) the marine idles. A move
            // within about 11 degrees of pure right or left strafes, and first person uses
            // walkForward for strafes as well. Otherwise the sign of the dot with forward chooses
            // forward or backward.
            Vector3 move = marine.SmoothedVelocity.normalized;
            float cosMoveRight = Vector3.Dot(transform.right, move);

            if (marine.SmoothedVelocity.sqrMagnitude < 0.5f) {
                marineAnimation.CrossFade(idle.name, 0.15f);

				if (weaponAnimation) {
					weaponAnimation.CrossFade(weaponIdle.name, 0.5f);
				}
            }
            else if (cosMoveRight > 0.98f) {
				if (isFirstPerson) {
					marineAnimation.CrossFade(walkForward.name, 0.2f);
				}
				else {
                	marineAnimation.CrossFade(walkStrafeRight.name, 0.2f);
				}

				if (weaponAnimation) {
					weaponAnimation.CrossFade(weaponWalk.name, 0.5f);
				}
            }
            else if (cosMoveRight < -0.98f) {
				if (isFirstPerson) {
					marineAnimation.CrossFade(walkForward.name, 0.2f);
				}
				else {
                	marineAnimation.CrossFade(walkStrafeLeft.name, 0.2f);
				}

				if (weaponAnimation) {
					weaponAnimation.CrossFade(weaponWalk.name, 0.5f);
				}
            }
            else {
                float cosMoveForward = Vector3.Dot(transform.forward, move);

                if (cosMoveForward > 0.0f) {
                    marineAnimation.CrossFade(walkForward.name, 0.5f);
				}
                else {
                    marineAnimation.CrossFade(walkBackward.name, 0.5f);
				}

				if (weaponAnimation) {
					weaponAnimation.CrossFade(weaponWalk.name, 0.5f);
				}
            }

            // Reloading is additive
            if (reloadStartTime != -1.0f) {
                if (Time.timeSinceLevelLoad > reloadStartTime + reloadDuration) {
                    reloadStartTime = -1.0f;
                    addReload.weight = 0.0f;
                }
                else {
                    addReload.weight = 1.0f;
                    // Progress runs from 0 to 1 across the reload. With a 2 s duration, 0.5 s in
                    // gives 0.25. Once the reload is over the weight drops to 0 and the -1
                    // sentinel returns.
                    addReload.normalizedTime = Mathf.InverseLerp(reloadStartTime, reloadStartTime + reloadDuration, Time.timeSinceLevelLoad);
                }
            }

			float svp = marine.SmoothedViewPitch;
			// Positive pitch drives look up and negative pitch drives look down, each clamped to
			// 0..1. For example, -0.3 gives up 0 and down 0.3.
			addLookUp.normalizedTime = Mathf.Clamp01(svp);
			addLookDown.normalizedTime = Mathf.Clamp01(-svp);

		}
	}

    // Do IK/Modification on the animation
	void LateUpdate()
	{
		if (marine && marine.IsAlive) {
            // Reload IK custom path
            if (reloadStartTime != -1.0f) {
                // The curves are read at the reload animation's progress, so the IK weights track
                // the reload phase.
                leftIKArmSolver.weightPos = reloadIKBlendPosCurve.Evaluate(addReload.normalizedTime);
                leftIKArmSolver.weightRot = reloadIKBlendRotCurve.Evaluate(addReload.normalizedTime);
            }

            // IK stuff
            leftIKArmSolver.Solve();
			rightIKArmSolver.Solve();

		}
	}

    /// <summary>
    /// Inspector-serialized model choice: it instantiates the prefab under a parent with a zeroed
    /// local transform.
    /// </summary>
    [System.Serializable]
    public class CharacterAsset
    {
        public GameObject modelPrefab = null;
        public Material[] assignMaterials = null;

		public GameObject InstantiateCharacter(Transform parent)
		{
            GameObject chGO = Instantiate(modelPrefab) as GameObject;

            chGO.transform.parent = parent;
            chGO.transform.localRotation = Quaternion.identity;
            chGO.transform.localPosition = Vector3.zero;
            chGO.transform.localScale = Vector3.one;

            Renderer chRenderer = chGO.GetComponentInChildren<Renderer>();
            if (chRenderer != null) {
                // Replaces the whole material array of the first Renderer found in the
                // instantiated model.
                chRenderer.materials = assignMaterials;
            }

			return chGO;
		}
	}
}
