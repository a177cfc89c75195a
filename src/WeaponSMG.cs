/*
 * Runs an automatic, magazine-fed weapon carried by a Marine and kept in step over a uLink
 * network. Awake builds the model, bone-mounted attachments, additive pose clips and audio; an
 * owner is then bound through network instantiation or SetOwner, and AttachToTransform places the
 * weapon on a parent. Fire requests go from the Owner methods through BeginFire into a small state
 * machine, where Update spends a time accumulator on FireOneShot calls while the authority counts
 * ammo and ends bursts. Clients learn of remote fire through a synced impact position, and
 * LateUpdate and UpdateSway turn shots and mouse motion into spring-driven kick, sway and
 * hip-to-aim motion.
 */
using System.Collections;
using System.Collections.Generic;
using uLink;
using UnityEngine;

public class WeaponSMG : uLink.MonoBehaviour
{
    public GameObject weaponPrefab;
    private GameObject weapon;
    public Material[] weaponMaterials;
    private Marine marineOwner;
    public AnimationClip clipWeaponSwayUp;
    public AnimationClip clipWeaponSwayDown;
    public AnimationClip clipWeaponSwayLeft;
    public AnimationClip clipWeaponSwayRight;
    public AnimationClip clipWeaponReload;
    private AnimationState weaponSwayUp;
    private AnimationState weaponSwayDown;
    private AnimationState weaponSwayLeft;
    private AnimationState weaponSwayRight;
    private AnimationState weaponReload;
    private Animation animComp;
    /// <summary>
    /// Current and previous sway position for the fixed-step spring in UpdateSway; their difference
    /// acts as the velocity. x is horizontal sway and y is vertical sway.
    /// </summary>
    private Vector3 sway;
    private Vector3 sway_last;
    private float swayTimeAccumulator;
    public float swaySensitivity = 0.1f;
    public float swayTightness = 600f;
    public float swayDamping = 0.3f;
    /// <summary>
    /// Leftover time below one 0.01 s kick step, carried over to the next LateUpdate.
    /// </summary>
    private float kickTimeAccumulator;
    public float kickTightness = 1000f;
    public float kickDamping = 0.65f;
    public Vector3 kickPerShot = new Vector3(0f, 0f, 0.04f);
    public float kickAimModifier = 0.5f;
    /// <summary>
    /// Current and previous kick offset of the model; FireOneShot pushes the previous one, which
    /// gives the spring a velocity instead of a jump.
    /// </summary>
    private Vector3 kickPosNow;
    private Vector3 kickPosLast;
    public Quaternion hipRotationOffset = new Quaternion(0f, 0f, 0f, 1f);
    public Vector3 hipPositionOffset;
    public Quaternion aimRotationOffset = new Quaternion(0f, 0f, 0f, 1f);
    public Vector3 aimPositionOffset;
    public AnimationCurve aimTransitionPositionXAnimation = new AnimationCurve(new Keyframe[]{new Keyframe(0f, 0f), new Keyframe(1f, 1f)});
    public AnimationCurve aimTransitionPositionYAnimation = new AnimationCurve(new Keyframe[]{new Keyframe(0f, 0f), new Keyframe(1f, 1f)});
    public AnimationCurve aimTransitionRotateZAnimation = new AnimationCurve(new Keyframe[]{new Keyframe(0f, 0f), new Keyframe(1f, 1f)});
    public float aimTransitionSpeed = 1f;
    /// <summary>
    /// Blend from hip (0) to aim (1), clamped to that range in LateUpdate.
    /// </summary>
    private float aimTransitionNormalizedTime;
    private bool isAiming;
    public string leftHandBonePath = "bones/Root/AttachLeftHand";
    public string rightHandBonePath = "bones/Root/AttachRightHand";
    public string scopeBonePath = "bones/Root/Scope";
    public string isFrontBonePath = "bones/Root/IronSightFront";
    public string isBackBonePath = "bones/Root/IronSightBack";
    public string buttstockBonePath = "bones/Root/Buttstock";
    public string magBonePath = "bones/Root/Mag";
    public string muzzleFlashBonePath = "bones/Root/BulletExit";
    public GameObject scopePrefab;
    private GameObject scope;
    public Material[] scopeMaterials;
    public GameObject isFrontPrefab;
    private GameObject isFront;
    public Material[] isFrontMaterials;
    public GameObject isBackPrefab;
    private GameObject isBack;
    public Material[] isBackMaterials;
    public GameObject buttstockPrefab;
    private GameObject buttstock;
    public Material[] buttstockMaterials;
    public GameObject magPrefab;
    private GameObject mag;
    public Material[] magMaterials;
    public CombinedFXEmitters muzzleFlashFXPrefab;
    private CombinedFXEmitters muzzleFlashFX;
    public WeaponSMGAudio weaponAudioPrefab;
    private WeaponSMGAudio weaponAudio;
    private Transform parentTransform;
    /// <summary>
    /// Starts as InActive, the enum's first value.
    /// </summary>
    private WeaponSMG.WeaponState weaponState;
    /// <summary>
    /// Set on entering Firing and cleared by the first shot, so the begin-fire sound plays once per
    /// burst. If it is still set when Firing ends, no shot went out, so no end sound is sent.
    /// </summary>
    private bool pendingFire;
    /// <summary>
    /// Level time of the last muzzle effect. Effects play only once time has moved past it, so
    /// several shots in one frame share one flash, kick and sound.
    /// </summary>
    private float lastFXTime = -1f;
    /// <summary>
    /// Seconds between shots, set in Awake; 0.085 s gives about 11.8 shots per second.
    /// </summary>
    private float fireDuration;
    /// <summary>
    /// Time banked toward the next shot. A shot needs at least fireDuration and spends exactly that
    /// much.
    /// </summary>
    private float fireAccumulator = 1f;
    public int magazineSize = 30;
    /// <summary>
    /// Rounds left. Only counted down where GameManager.IsAuthoritative holds, and sent to the
    /// owning client through the owner serialization stream.
    /// </summary>
    private int ammo;
    public float projRange = 100f;
    public WeaponSMG.Accuracy hipAccuracy;
    private float accuracy;
    public GUISkin guiSkin;
    /// <summary>
    /// Received from the network: a change to zero means the remote weapon stopped, and any other
    /// new value is where a shot landed.
    /// </summary>
    private Vector3 impactPosition = Vector3.zero;
    public GameObject casingPrefab;
    public GameObject FXcasingExaust;
    public Vector3 exaustDirection;
    public Vector3 casingDir;
    public float casingRand;
    private Transform casingpoint;
    public string casingPointPath = string.Empty;
    public Vector2 recoilHorizontalVariance = new Vector2(-0.4f, 1.5f);
    public float recoilPerShot = 0.03f;
    public float recoilInterpSpeed = 0.2f;
    public float recoilAimModifier = 0.4f;
    /// <summary>
    /// Recoil not yet applied to the view, x as yaw and y as pitch; FireOneShot adds to it and
    /// ProcessViewRotation bleeds it out.
    /// </summary>
    private Vector2 recoilOffset = Vector2.zero;

    public GameObject Weapon
    {
        get
        {
            return this.weapon;
        }
    }

    public Marine MarineOwner
    {
        get
        {
            return this.marineOwner;
        }
    }

    /// <summary>
    /// False until an owner is set.
    /// </summary>
    public bool IsLocallyControlled
    {
        get
        {
            return this.marineOwner != null && this.marineOwner.IsLocallyControlled;
        }
    }

    private bool IsAlive
    {
        get
        {
            if (this.marineOwner)
                return this.marineOwner.IsAlive;
            return false;
        }
    }

    public Animation AnimationComponent
    {
        get
        {
            return this.animComp;
        }
    }

    /// <summary>
    /// A failed init step returns early and leaves audio, colliders, fire timing and ammo unset, so
    /// ammo then stays 0. Otherwise child colliders are disabled, so the held weapon neither
    /// collides nor blocks raycasts, and fireAccumulator starts full so the first shot fires at
    /// once.
    /// </summary>
    private void Awake()
    {
        if (!this.InitWeaponPrefab() || !this.InitExtensionPrefabs() || !this.InitAnimations())
            return;
        this.InitAudioPrefab();
        Collider[] colliders = this.GetComponentsInChildren<Collider>();
        foreach (Collider collider in colliders)
            collider.enabled = false;
        this.fireDuration = 0.085f;
        this.fireAccumulator = this.fireDuration;
        this.ammo = this.magazineSize;
    }

    private bool InitWeaponPrefab()
    {
        // Without a model prefab the component disables itself, and Awake stops before any other
        // setup.
        if (this.weaponPrefab == null)
        {
            this.enabled = false;
            return false;
        }
        this.weapon = Object.Instantiate(this.weaponPrefab) as GameObject;
        this.weapon.transform.parent = this.transform;
        this.weapon.transform.localPosition = Vector3.zero;
        this.weapon.transform.localRotation = Quaternion.identity;
        SkinnedMeshRenderer weaponRenderer = this.weapon.GetComponentInChildren<SkinnedMeshRenderer>();
        if (weaponRenderer != null && this.weaponMaterials != null)
            weaponRenderer.materials = this.weaponMaterials;
        return true;
    }

    private bool InitExtensionPrefabs()
    {
        // Each attachment is optional. If a prefab is set but its bone path is not found, the
        // method returns false at once, skipping later attachments and, through Awake, the rest of
        // the setup.
        if (this.scopePrefab != null)
        {
            Transform bone = this.weapon.transform.Find(this.scopeBonePath);
            if (bone == null)
                return false;
            this.scope = Object.Instantiate(this.scopePrefab) as GameObject;
            if (this.scope != null)
            {
                this.scope.transform.parent = bone;
                this.scope.transform.localRotation = Quaternion.identity;
                this.scope.transform.localPosition = Vector3.zero;
                this.scope.transform.localScale = Vector3.one;
                Renderer attachmentRenderer = this.scope.GetComponentInChildren<Renderer>();
                if (attachmentRenderer != null && this.scopeMaterials != null)
                    attachmentRenderer.materials = this.scopeMaterials;
            }
        }
        if (this.isFrontPrefab != null)
        {
            Transform bone = this.weapon.transform.Find(this.isFrontBonePath);
            if (bone == null)
                return false;
            this.isFront = Object.Instantiate(this.isFrontPrefab) as GameObject;
            if (this.isFront != null)
            {
                this.isFront.transform.parent = bone;
                this.isFront.transform.localRotation = Quaternion.identity;
                this.isFront.transform.localPosition = Vector3.zero;
                this.isFront.transform.localScale = Vector3.one;
                Renderer attachmentRenderer = this.isFront.GetComponentInChildren<Renderer>();
                if (attachmentRenderer != null && this.isFrontMaterials != null)
                    attachmentRenderer.materials = this.isFrontMaterials;
            }
        }
        if (this.isBackPrefab != null)
        {
            Transform bone = this.weapon.transform.Find(this.isBackBonePath);
            if (bone == null)
                return false;
            this.isBack = Object.Instantiate(this.isBackPrefab) as GameObject;
            if (this.isBack != null)
            {
                this.isBack.transform.parent = bone;
                this.isBack.transform.localRotation = Quaternion.identity;
                this.isBack.transform.localPosition = Vector3.zero;
                this.isBack.transform.localScale = Vector3.one;
                Renderer attachmentRenderer = this.isBack.GetComponentInChildren<Renderer>();
                if (attachmentRenderer != null && this.isBackMaterials != null)
                    attachmentRenderer.materials = this.isBackMaterials;
            }
        }
        if (this.buttstockPrefab != null)
        {
            Transform bone = this.weapon.transform.Find(this.buttstockBonePath);
            if (bone == null)
                return false;
            this.buttstock = Object.Instantiate(this.buttstockPrefab) as GameObject;
            if (this.buttstock != null)
            {
                this.buttstock.transform.parent = bone;
                this.buttstock.transform.localRotation = Quaternion.identity;
                this.buttstock.transform.localPosition = Vector3.zero;
                this.buttstock.transform.localScale = Vector3.one;
                Renderer attachmentRenderer = this.buttstock.GetComponentInChildren<Renderer>();
                if (attachmentRenderer != null && this.buttstockMaterials != null)
                    attachmentRenderer.materials = this.buttstockMaterials;
            }
        }
        if (this.magPrefab != null)
        {
            Transform bone = this.weapon.transform.Find(this.magBonePath);
            if (bone == null)
                return false;
            this.mag = Object.Instantiate(this.magPrefab) as GameObject;
            if (this.mag != null)
            {
                this.mag.transform.parent = bone;
                this.mag.transform.localRotation = Quaternion.identity;
                this.mag.transform.localPosition = Vector3.zero;
                this.mag.transform.localScale = Vector3.one;
                Renderer attachmentRenderer = this.mag.GetComponentInChildren<Renderer>();
                if (attachmentRenderer != null && this.magMaterials != null)
                    attachmentRenderer.materials = this.magMaterials;
            }
        }
        // The muzzle effect is turned so its local up axis points along the bone's forward axis;
        // its component is kept for FireOneShot to emit.
        if (this.muzzleFlashFXPrefab != null)
        {
            Transform bone = this.weapon.transform.Find(this.muzzleFlashBonePath);
            if (bone == null)
                return false;
            GameObject muzzleFlash = Object.Instantiate(this.muzzleFlashFXPrefab.gameObject) as GameObject;
            if (muzzleFlash != null)
            {
                muzzleFlash.transform.parent = bone;
                muzzleFlash.transform.localPosition = Vector3.zero;
                muzzleFlash.transform.localRotation = Quaternion.FromToRotation(Vector3.up, Vector3.forward);
                muzzleFlash.transform.localScale = Vector3.one;
                this.muzzleFlashFX = muzzleFlash.GetComponent<CombinedFXEmitters>();
            }
        }
        return true;
    }

    private bool InitAnimations()
    {
        // Every clip goes on layer 10 as an additive, frozen state, so its normalizedTime works as
        // a pose set by code: sway by UpdateSway and reload by StartReload.
        this.animComp = this.GetComponentInChildren<Animation>();
        if (this.animComp == null)
            return false;
        this.weaponSwayUp = this.InitAdditiveAnimation(this.clipWeaponSwayUp, this.animComp, true, 0.0f);
        this.weaponSwayDown = this.InitAdditiveAnimation(this.clipWeaponSwayDown, this.animComp, true, 0.0f);
        this.weaponSwayLeft = this.InitAdditiveAnimation(this.clipWeaponSwayLeft, this.animComp, true, 0.0f);
        this.weaponSwayRight = this.InitAdditiveAnimation(this.clipWeaponSwayRight, this.animComp, true, 0.0f);
        this.weaponReload = this.InitAdditiveAnimation(this.clipWeaponReload, this.animComp, true, 0.0f);
        return true;
    }

    /// <summary>
    /// Returns null for a missing clip. When stopped is true, a normalizedSpeed of 0 keeps the clip
    /// from advancing on its own.
    /// </summary>
    private AnimationState InitAdditiveAnimation(AnimationClip clip, Animation animComp, bool stopped, float normTime)
    {
        AnimationState animationState = null;
        if (clip != null)
        {
            animComp.AddClip(clip, clip.name);
            animationState = animComp[clip.name];
            if (animationState != null)
            {
                animationState.enabled = true;
                animationState.layer = 10;
                animationState.blendMode = AnimationBlendMode.Additive;
                if (stopped)
                    animationState.normalizedSpeed = 0.0f;
                animationState.weight = 1f;
                animationState.normalizedTime = normTime;
            }
        }
        return animationState;
    }

    private void InitAudioPrefab()
    {
        if (this.weaponAudioPrefab == null)
            return;
        // The audio object gets this weapon through SetWeapon; SendAudioEvent later calls methods
        // on it by name.
        this.weaponAudio = Object.Instantiate(this.weaponAudioPrefab) as WeaponSMGAudio;
        if (!this.weaponAudio)
            return;
        this.weaponAudio.SetWeapon(this);
    }

    /// <summary>
    /// The owner's view ID comes from the instantiation's initial data; if it is absent or names no
    /// Marine, no owner is set.
    /// </summary>
    private void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo info)
    {
        uLink.NetworkViewID viewID;
        if (!this.networkView.initialData.TryRead<uLink.NetworkViewID>(out viewID))
            return;
        Marine owner = Marine.GetMarineFromViewID(viewID);
        if (!owner)
            return;
        this.SetOwner(owner);
    }

    /// <summary>
    /// Binds only once: it is ignored when an owner already exists, for null, or when the Marine
    /// refuses through EquipWeapon. EventWeaponEquipped goes out to this object's receivers only
    /// after the owner is stored.
    /// </summary>
    public void SetOwner(Marine newOwner)
    {
        if (this.marineOwner != null || newOwner == null || !newOwner.EquipWeapon(this))
            return;
        this.marineOwner = newOwner;
        this.SendMessage("EventWeaponEquipped", this, SendMessageOptions.DontRequireReceiver);
    }

    private void Start()
    {
        this.SendMessage("EventWeaponInitialized", this, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Ends any burst and turns off state sync first. If no skinned renderer is found under this
    /// object, the weapon stays attached and gets no physics.
    /// </summary>
    public void MarineDied()
    {
        this.EndFire();
        this.networkView.stateSynchronization = uLink.NetworkStateSynchronization.Off;
        SkinnedMeshRenderer weaponRenderer = this.GetComponentInChildren<SkinnedMeshRenderer>();
        if (weaponRenderer == null)
            return;
        // The gun is unparented to become loose debris. It keeps its owner's velocity and is
        // flung forward and right at 3 units per second each on top of it.
        this.transform.parent = null;
        this.gameObject.layer = LayerMask.NameToLayer("Debris");
        Rigidbody rigidbody = this.gameObject.AddComponent<Rigidbody>();
        rigidbody.isKinematic = false;
        rigidbody.useGravity = true;
        rigidbody.velocity = this.marineOwner.SmoothedVelocity;
        rigidbody.drag = 1f;
        rigidbody.velocity += this.transform.forward * 3f + this.transform.right * 3f;
        // The collider goes on the renderer's object with a fixed box size rather than one
        // measured from the mesh.
        BoxCollider boxCollider = weaponRenderer.gameObject.AddComponent<BoxCollider>();
        boxCollider.size = new Vector3(0.08f, 0.21f, 0.63f);
        boxCollider.center = new Vector3(0.0f, 0.02f, 0.07f);
    }

    /// <summary>
    /// The owner's stream carries ammo, then the impact position, and reads must follow the same
    /// order. OwnerSetAmmo drops the ammo value on any instance that is not locally controlled.
    /// </summary>
    private void uLink_OnSerializeNetworkViewOwner(uLink.BitStream stream, uLink.NetworkMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.Write<int>(this.ammo);
            stream.Write<Vector3>(this.impactPosition);
        }
        else
        {
            this.OwnerSetAmmo(stream.Read<int>());
            this.ClientReceiveImpactPosition(stream);
        }
    }

    /// <summary>
    /// Other observers get only the impact position, so this stream gives proxies no ammo count.
    /// </summary>
    private void uLink_OnSerializeNetworkView(uLink.BitStream stream, uLink.NetworkMessageInfo info)
    {
        if (stream.isWriting)
            stream.Write<Vector3>(this.impactPosition);
        else
            this.ClientReceiveImpactPosition(stream);
    }

    /// <summary>
    /// Places the weapon at the hip offsets. parentTransform is also the origin and aim frame for
    /// standalone shots, so this must run before FireOneShot fires there.
    /// </summary>
    public void AttachToTransform(Transform parent)
    {
        this.transform.parent = parent;
        this.transform.localPosition = this.hipPositionOffset;
        this.transform.localRotation = this.hipRotationOffset;
        this.parentTransform = parent;
    }

    public Transform GetLeftHandAttachTransform()
    {
        return this.weapon.transform.Find(this.leftHandBonePath);
    }

    public Transform GetRightHandAttachTransform()
    {
        return this.weapon.transform.Find(this.rightHandBonePath);
    }

    private void ChangeWeaponState(WeaponSMG.WeaponState newState)
    {
        if (newState == this.weaponState)
            return;
        // Leaving Firing trims fireAccumulator below fireDuration, e.g. 0.2 becomes 0.115 and then
        // 0.03, so the next burst does not start with a backlog of shots.
        if (this.weaponState == WeaponSMG.WeaponState.Firing)
        {
            while (this.fireAccumulator >= this.fireDuration)
                this.fireAccumulator -= this.fireDuration;
            if (!this.pendingFire && !GameManager.IsDedicatedServer)
                this.SendAudioEvent("EventEndFire");
            this.pendingFire = false;
        }
        // Entering Reloading starts a reload that always lasts 2.2 s.
        if (newState == WeaponSMG.WeaponState.Firing)
            this.pendingFire = true;
        else if (newState == WeaponSMG.WeaponState.Reloading)
            this.StartCoroutine(this.StartReload(2.2f));
        this.weaponState = newState;
    }

    /// <summary>
    /// Plays the reload clip by moving its normalizedTime from 0 to 1, one step per frame; with
    /// duration 2.2 and 1.1 s elapsed it is 0.5. Once elapsed time passes duration, the clip
    /// resets, the authority refills the magazine and the state returns to InActive.
    /// </summary>
    private IEnumerator StartReload(float duration)
    {
        this.marineOwner.SendMessage("EventStartReload", duration);
        if (!GameManager.IsDedicatedServer)
            this.SendAudioEvent("EventStartReload");
        float elapsedTime = 0.0f;
        float reloadEndTime = duration;
        this.weaponReload.weight = 1f;
        while (elapsedTime <= reloadEndTime)
        {
            this.weaponReload.normalizedTime = Mathf.Clamp01(elapsedTime / duration);
            elapsedTime += Time.deltaTime;
            yield return 0;
        }
        this.weaponReload.weight = 0.0f;
        this.weaponReload.normalizedTime = 0.0f;
        if (GameManager.IsAuthoritative)
            this.ammo = this.magazineSize;
        this.ChangeWeaponState(WeaponSMG.WeaponState.InActive);
    }

    /// <summary>
    /// Applied only on clients; a server receiving it ignores it.
    /// </summary>
    [UnityEngine.RPC]
    private void RPC_ClientChangeWeaponState(WeaponSMG.WeaponState newState)
    {
        if (!GameManager.IsClient)
            return;
        this.ChangeWeaponState(newState);
    }

    private bool CanBeginFire()
    {
        if (this.IsAlive)
            return this.weaponState == WeaponSMG.WeaponState.InActive;
        return false;
    }

    /// <summary>
    /// A client sends the request to the server and also starts firing locally at once, without
    /// waiting for a reply.
    /// </summary>
    public void OwnerStartFire()
    {
        if (!this.IsLocallyControlled || !this.CanBeginFire())
            return;
        if (GameManager.IsClient)
            this.networkView.RPC("RPC_ServerStartFire", uLink.RPCMode.Server);
        this.BeginFire();
    }

    private void BeginFire()
    {
        // Stops if not idle, or if out of ammo unless this is a client proxy, which fires from the
        // impact-position feed without an ammo count.
        if (this.weaponState != WeaponSMG.WeaponState.InActive || !this.HasAmmo() && (!GameManager.IsClient || !this.networkView.isProxy))
            return;
        this.ChangeWeaponState(WeaponSMG.WeaponState.Firing);
        this.FireOneShot();
    }

    /// <summary>
    /// A client tells the server and stops locally in the same call.
    /// </summary>
    public void OwnerStopFire()
    {
        if (!(this.IsLocallyControlled && this.weaponState == WeaponSMG.WeaponState.Firing))
            return;
        if (GameManager.IsClient)
            this.networkView.RPC("RPC_ServerStopFire", uLink.RPCMode.Server);
        this.EndFire();
    }

    /// <summary>
    /// The owner is briefly moved to Ignore Raycast so the ray skips its own Marine, and is
    /// restored before the hit is delivered. The ray runs from parentTransform out to projRange,
    /// and a miss does nothing.
    /// </summary>
    private void ProcessInstantFire(Vector3 shootDir)
    {
        int layer = this.marineOwner.gameObject.layer;
        this.marineOwner.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        RaycastHit hit;
        HitInfo hitInfo = null;
        if (Physics.Raycast(this.parentTransform.position, shootDir, out hit, this.projRange))
        {
            Debug.DrawLine(this.parentTransform.position, hit.point, Color.yellow);
            hitInfo = new HitInfo(hit, shootDir, 0.0f, 0.0f, this.marineOwner.Controller);
        }
        this.marineOwner.gameObject.layer = layer;
        if (hitInfo == null)
            return;
        // The hit collider's receivers get EventTakeHitInfo; a dedicated server skips the visual
        // and audio effects.
        hit.collider.SendMessage("EventTakeHitInfo", hitInfo, SendMessageOptions.DontRequireReceiver);
        if (GameManager.IsDedicatedServer)
            return;
        this.SpawnImpactEffects(hit);
    }

    /// <summary>
    /// The effect and the sound are chosen by the hit collider's shared physic material, and either
    /// may be missing and then skipped. The emitter's up axis is aligned with the surface normal.
    /// </summary>
    private void SpawnImpactEffects(RaycastHit hit)
    {
        CombinedParticleEmitters particleEmitter = ImpactEffectManager.Instance.GetParticleEmitter(hit.collider.sharedMaterial);
        if (particleEmitter)
        {
            particleEmitter.transform.position = hit.point;
            particleEmitter.transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
            particleEmitter.Emit();
        }
        AudioEvent audioEvent = ImpactEffectManager.Instance.GetAudioEvent(hit.collider.sharedMaterial);
        if (!audioEvent)
            return;
        AudioSource audioSource = audioEvent.Play();
        if (!audioSource)
            return;
        audioSource.transform.position = hit.point;
    }

    /// <summary>
    /// Does nothing unless Firing, so callers need not check the state first.
    /// </summary>
    private void EndFire()
    {
        if (this.weaponState != WeaponSMG.WeaponState.Firing)
            return;
        this.ChangeWeaponState(WeaponSMG.WeaponState.InActive);
    }

    /// <summary>
    /// Acts only on the client that owns this network view.
    /// </summary>
    [UnityEngine.RPC]
    private void RPC_OwnerEndFire()
    {
        if (!GameManager.IsClient || !this.networkView.isMine)
            return;
        this.EndFire();
    }

    /// <summary>
    /// Only the locally controlled copy takes the value. If it reaches zero mid-burst the burst
    /// ends, because a client does not count rounds itself.
    /// </summary>
    private void OwnerSetAmmo(int newAmmo)
    {
        if (!this.IsLocallyControlled)
            return;
        this.ammo = newAmmo;
        if (this.ammo > 0 || this.weaponState != WeaponSMG.WeaponState.Firing)
            return;
        this.EndFire();
    }

    private bool HasAmmo()
    {
        return this.ammo > 0;
    }

    /// <summary>
    /// Allowed only with a partly empty magazine while idle or firing. A reload can cut a burst
    /// short, and ChangeWeaponState handles leaving Firing.
    /// </summary>
    public bool CanReload()
    {
        if (this.ammo < this.magazineSize)
            return this.weaponState == WeaponSMG.WeaponState.InActive || this.weaponState == WeaponSMG.WeaponState.Firing;
        return false;
    }

    /// <summary>
    /// A client only asks the server and does not predict the reload; the authoritative side enters
    /// Reloading directly.
    /// </summary>
    public void OwnerReload()
    {
        if (!this.IsLocallyControlled || !this.CanReload())
            return;
        if (GameManager.IsClient)
            this.networkView.RPC("RPC_ServerStartReload", uLink.RPCMode.Server);
        else if (GameManager.IsAuthoritative)
            this.AuthBeginReload();
    }

    private void AuthBeginReload()
    {
        if (!GameManager.IsAuthoritative)
            return;
        this.ChangeWeaponState(WeaponSMG.WeaponState.Reloading);
    }

    private void Update()
    {
        this.isAiming = Input.GetMouseButton(1);
        // While not firing, the accumulator refills toward fireDuration at real-time speed and
        // stops there. After a 0.085 s pause the next burst's first shot is ready at once.
        if (this.weaponState == WeaponSMG.WeaponState.Firing)
        {
            this.fireAccumulator += Time.deltaTime;
            // Spends banked time on as many shots as it covers: from 0 after the first shot, a 0.2
            // s frame fires at 0.2 and 0.115, leaving 0.03. The loop stops early once a shot ends
            // firing.
            while (this.weaponState == WeaponSMG.WeaponState.Firing && this.fireAccumulator >= this.fireDuration)
                this.FireOneShot();
        }
        else
            this.fireAccumulator = Mathf.MoveTowards(this.fireAccumulator, this.fireDuration, Time.deltaTime);
        if (!this.IsLocallyControlled)
            return;
        this.UpdateSway();
    }

    /// <summary>
    /// Fixed 0.01 s steps keep the spring's behaviour independent of frame rate. Each step is a
    /// damped Verlet spring: new = (2 − d)·x − (1 − d)·prev − x·k·0.0001.
    /// </summary>
    private void UpdateSway()
    {
        float tick = 0.01f;
        this.swayTimeAccumulator += Time.deltaTime;
        Vector2 inputMouse = this.marineOwner.InputMouse;
        Vector3 lastSway = Vector3.zero;
        while (this.swayTimeAccumulator > tick)
        {
            this.swayTimeAccumulator -= tick;
            // Input is added to the previous position, which lowers the velocity, so sway moves
            // against the mouse. From rest with defaults, mouse x of 1 makes prev 0.1 and new sway
            // x −0.07, which drives the left clip. The frame's input is added again on each step
            // of that frame.
            this.sway_last += new Vector3(inputMouse.x * this.swaySensitivity, inputMouse.y * this.swaySensitivity, 0.0f);
            lastSway = this.sway;
            this.sway = (2f - this.swayDamping) * this.sway - (1f - this.swayDamping) * this.sway_last - this.sway * this.swayTightness * tick * tick;
            this.sway_last = lastSway;
        }
        // The sign of each axis picks the clip, and its magnitude clamped to 0..1 becomes that
        // clip's normalizedTime; clips at zero are disabled.
        this.weaponSwayUp.normalizedTime = Mathf.Clamp01(this.sway.y);
        this.weaponSwayDown.normalizedTime = Mathf.Clamp01(-this.sway.y);
        this.weaponSwayLeft.normalizedTime = Mathf.Clamp01(-this.sway.x);
        this.weaponSwayRight.normalizedTime = Mathf.Clamp01(this.sway.x);
        this.weaponSwayUp.enabled = this.weaponSwayUp.normalizedTime != 0.0f;
        this.weaponSwayDown.enabled = this.weaponSwayDown.normalizedTime != 0.0f;
        this.weaponSwayLeft.enabled = this.weaponSwayLeft.normalizedTime != 0.0f;
        this.weaponSwayRight.enabled = this.weaponSwayRight.normalizedTime != 0.0f;
    }

    /// <summary>
    /// Each frame moves part of recoilOffset into the caller's yaw and pitch and subtracts it from
    /// the offset. Yaw drains at 100 per second, so usual horizontal recoil lands in one frame;
    /// pitch drains at recoilInterpSpeed. With offset y 0.03, speed 0.2 and a 0.02 s frame, pitch
    /// gains 0.004 and 0.026 remains.
    /// </summary>
    public void ProcessViewRotation(ref float deltaYaw, ref float deltaPitch)
    {
        Vector2 recoilDelta;
        recoilDelta.x = this.recoilOffset.x - Mathf.MoveTowards(this.recoilOffset.x, 0.0f, 100f * Time.deltaTime);
        recoilDelta.y = this.recoilOffset.y - Mathf.MoveTowards(this.recoilOffset.y, 0.0f, this.recoilInterpSpeed * Time.deltaTime);
        deltaYaw += recoilDelta.x;
        deltaPitch += recoilDelta.y;
        this.recoilOffset -= recoilDelta;
    }

    /// <summary>
    /// Must run before SpawnCasing, which reads casingpoint.
    /// </summary>
    private void StartCasings()
    {
        this.casingpoint = this.transform.Find(this.casingPointPath);
    }

    /// <summary>
    /// The casing appears at the casing point, turned 180 degrees about its Y axis, and is
    /// destroyed after 2 s. Its velocity is casingDir plus random jitter up to casingRand, rotated
    /// into the casing point's frame.
    /// </summary>
    private void SpawnCasing()
    {
        GameObject casing = (GameObject) Object.Instantiate(this.casingPrefab, this.casingpoint.position, this.casingpoint.rotation * Quaternion.Euler(0.0f, 180f, 0.0f));
        Object.Destroy(casing, 2f);
        casing.rigidbody.velocity = this.casingpoint.rotation * (this.casingDir + Random.insideUnitSphere * this.casingRand);
    }

    private bool FireOneShot()
    {
        // Applies the same client-proxy ammo exception as BeginFire. A false result leaves the
        // accumulator untouched.
        if (this.fireAccumulator < this.fireDuration || !this.HasAmmo() && (!GameManager.IsClient || !this.networkView.isProxy))
            return false;
        if (this.pendingFire)
        {
            if (!GameManager.IsDedicatedServer)
                this.SendAudioEvent("EventBeginFire");
            this.pendingFire = false;
        }
        // Only in standalone mode does this method cast the shot ray itself, along the parent's
        // forward direction.
        if (GameManager.IsStandalone)
            this.ProcessInstantFire(this.parentTransform.TransformDirection(Vector3.forward));
        if (!GameManager.IsDedicatedServer && Time.timeSinceLevelLoad > this.lastFXTime)
        {
            this.lastFXTime = Time.timeSinceLevelLoad;
            if (this.muzzleFlashFX)
                this.muzzleFlashFX.Emit();
            // Adding kick to the previous position starts the spring moving the other way. With
            // kick z 0.04 and damping 0.65, the first step puts kickPosNow z at −0.014; aiming
            // halves the kick by default.
            Vector3 kick = this.kickPerShot;
            if (this.IsLocallyControlled && this.isAiming)
                kick *= this.kickAimModifier;
            this.kickPosLast += kick;
            this.SendAudioEvent("EventFireOneShot");
        }
        if (this.IsLocallyControlled)
        {
            // Horizontal recoil is random between the variance bounds and vertical recoil is
            // fixed; aiming scales both, so the default 0.03 pitch becomes 0.012.
            Vector2 recoil = new Vector2(Mathf.Lerp(this.recoilHorizontalVariance.x, this.recoilHorizontalVariance.y, Random.value), this.recoilPerShot);
            if (this.isAiming)
                recoil *= this.recoilAimModifier;
            this.recoilOffset += recoil;
        }
        this.fireAccumulator -= this.fireDuration;
        // Only the authority spends rounds, and the last round ends the burst.
        if (GameManager.IsAuthoritative && --this.ammo <= 0)
            this.EndFire();
        return true;
    }

    /// <summary>
    /// Calls the named method on the audio object through SendMessage; nothing happens without an
    /// audio object or with an empty name.
    /// </summary>
    private void SendAudioEvent(string methodName)
    {
        if (this.weaponAudio == null || methodName.Length <= 0)
            return;
        this.weaponAudio.SendMessage(methodName);
    }

    /// <summary>
    /// Non-clients return without reading the stream. Only a change, judged by exact vector
    /// equality, has any effect.
    /// </summary>
    private void ClientReceiveImpactPosition(uLink.BitStream stream)
    {
        if (!GameManager.IsClient)
            return;
        Vector3 lastImpactPosition = this.impactPosition;
        this.impactPosition = stream.Read<Vector3>();
        if (this.impactPosition == lastImpactPosition)
            return;
        // Zero ends the burst on remote copies; the locally controlled weapon ignores it, because
        // its own input stops it.
        if (this.impactPosition == Vector3.zero)
        {
            if (this.IsLocallyControlled)
                return;
            this.EndFire();
        }
        else
        {
            // Remote copies start firing on the first non-zero value; BeginFire does nothing if
            // they are already firing.
            if (!this.IsLocallyControlled)
                this.BeginFire();
            Vector3 toOwner = (this.marineOwner.transform.position - this.impactPosition).normalized;
            RaycastHit hit;
            if (!Physics.Linecast(this.impactPosition + toOwner * 0.5f, this.impactPosition - toOwner * 0.5f, out hit))
                return;
            this.SpawnImpactEffects(hit);
        }
    }

    /// <summary>
    /// For the local owner only, shows ammo, or "*" while reloading, in a 100×20 label centred
    /// horizontally and 30 pixels above the bottom of the screen.
    /// </summary>
    private void OnGUI()
    {
        if (!this.IsLocallyControlled)
            return;
        if (this.guiSkin)
            GUI.skin = this.guiSkin;
        string content = this.ammo.ToString();
        if (this.weaponState == WeaponSMG.WeaponState.Reloading)
            content = "*";
        GUI.Label(new Rect(Screen.width * 0.5f - 50f, Screen.height - 30, 100f, 20f), content, "WeaponInfoLabel");
    }

    /// <summary>
    /// The kick spring uses the same fixed-step scheme as UpdateSway, with tightness clamped to
    /// 1..100000 and damping to 0..1. It moves the inner model, so it stacks on the hip and aim
    /// offsets given to this transform below.
    /// </summary>
    private void LateUpdate()
    {
        if (!this.IsAlive)
            return;
        this.kickTightness = Mathf.Clamp(this.kickTightness, 1f, 100000f);
        this.kickDamping = Mathf.Clamp01(this.kickDamping);
        float tick = 0.01f;
        this.kickTimeAccumulator += Time.deltaTime;
        Vector3 lastKickPos = Vector3.zero;
        while (this.kickTimeAccumulator > tick)
        {
            this.kickTimeAccumulator -= tick;
            lastKickPos = this.kickPosNow;
            this.kickPosNow = (2f - this.kickDamping) * this.kickPosNow - (1f - this.kickDamping) * this.kickPosLast - this.kickPosNow * this.kickTightness * tick * tick;
            this.kickPosLast = lastKickPos;
        }
        this.weapon.transform.localPosition = this.kickPosNow;
        if (!this.IsLocallyControlled)
            return;
        // The blend rises while aiming and falls once the right button is released, at
        // aimTransitionSpeed per second, so the default 1 takes 1 s from hip to aim.
        if (this.isAiming && this.aimTransitionNormalizedTime <= 1f)
            this.aimTransitionNormalizedTime += Time.deltaTime * this.aimTransitionSpeed;
        else if (!Input.GetMouseButton(1) && this.aimTransitionNormalizedTime >= 0f)
            this.aimTransitionNormalizedTime -= Time.deltaTime * this.aimTransitionSpeed;
        this.aimTransitionNormalizedTime = Mathf.Clamp01(this.aimTransitionNormalizedTime);
        // Position slerps between the hip and aim offsets and adds the X and Y curves; the default
        // 0-to-1 curves add (t, t, 0), which is (0.5, 0.5, 0) halfway.
        this.transform.localPosition = Vector3.Slerp(this.hipPositionOffset, this.aimPositionOffset, this.aimTransitionNormalizedTime) + new Vector3(this.aimTransitionPositionXAnimation.Evaluate(this.aimTransitionNormalizedTime), this.aimTransitionPositionYAnimation.Evaluate(this.aimTransitionNormalizedTime), 0.0f);
        // The rotation lerps the x, y and z components separately with w fixed at 1, and the Z
        // curve is added to z.
        this.transform.localRotation = new Quaternion(Mathf.Lerp(this.hipRotationOffset.x, this.aimRotationOffset.x, this.aimTransitionNormalizedTime), Mathf.Lerp(this.hipRotationOffset.y, this.aimRotationOffset.y, this.aimTransitionNormalizedTime), Mathf.Lerp(this.hipRotationOffset.z, this.aimRotationOffset.z, this.aimTransitionNormalizedTime) + this.aimTransitionRotateZAnimation.Evaluate(this.aimTransitionNormalizedTime), 1f);
    }

    private enum WeaponState
    {
        InActive,
        Firing,
        Reloading,
    }

    [System.Serializable]
    public class Accuracy
    {
        public float baseInaccuracy = 1f;
        public float contraction = 0.5f;
        public float maxOuterRing = 6f;
        public float perShot = 1.5f;
    }
}
