/*
 * Attaches a flashlight and a laser sight to an equipped weapon and keeps both aimed at whatever
 * is in front of it. The component stays disabled until EventWeaponEquipped has built the lights,
 * so LateUpdate never runs without them. The owning client toggles each light locally and sends
 * the new state to the server over uLink, while proxy copies change only through the RPC handlers.
 */
using UnityEngine;

public class WeaponLight : uLink.MonoBehaviour {
	
	public GameObject flashLightPrefab1p = null,
					  flashLightPrefab3p = null;
	/// <summary>
	/// These instances are built in EventWeaponEquipped. The bounce light and the laser dot are
	/// moved under lightHitPosition so that they sit at the ray's hit point.
	/// </summary>
	private GameObject flashLightGO = null;
	private GameObject flashBounceLightGO = null;
	/// <summary>
	/// The intensity read from the bounce light at equip time, used as the full-brightness end of
	/// the distance fade.
	/// </summary>
	private float initialFlashBounceLightIntensity = 0;

	public GameObject laserPrefab1p = null,
					  laserPrefab3p = null;
	private GameObject laserGO = null;
	private GameObject laserMesh = null;
	private GameObject laserDot = null;

	public Vector3 flashlightPrefabOffset = Vector3.zero;
	public float yRotationOffset = 0;
	public float xRotationOffset = 0;
	/// <summary>
	/// With these defaults the bounce light fades from full strength at 20 units down to zero at 10
	/// units.
	/// </summary>
	public float flashBounceLightOuterDistance = 10.0f;
	public float flashBounceLightInnerDistance = 20.0f;

	public Vector3 laserPrefabOffset = Vector3.zero;

	/// <summary>
	/// Both start true, but EventWeaponEquipped sets them to false before it enables the component.
	/// </summary>
	private bool isFlashLightOn = true;
	private bool isLaserOn = true;
	
	private GameObject lightHitPosition = null;
	private Light flashLightBounceLight = null;
	private Transform lightAttach = null;
	
	private WeaponSMG weaponSMG = null;
	
/*				GAME_LOGIC						*/
    private void Awake()
    {
		this.enabled = false;
    }

	void EventWeaponEquipped(WeaponSMG weaponScript)
	{       
		if(weaponScript) {
			// Third-person prefabs are the default, and the locally controlled weapon gets the
			// first-person ones.
			GameObject flashLightPrefab = flashLightPrefab3p;
			GameObject laserPrefab = laserPrefab3p;
	        if (weaponScript.IsLocallyControlled)
	        {
	        	flashLightPrefab = flashLightPrefab1p;
				laserPrefab = laserPrefab1p;
	        }
	        
	        if(flashLightPrefab && laserPrefab) {
				lightAttach = weaponScript.Weapon.transform.Find("bones/Root/Extension1");
				if(lightAttach != null) {
					// Rotate light.
					lightAttach.transform.localRotation = Quaternion.Euler(xRotationOffset, yRotationOffset, 0);					
						
					// Create an object from which gets lightHitPosition
					lightHitPosition = new GameObject();
					// Each LateUpdate slides this empty child along the attach bone's forward axis
					// to the hit distance.
					lightHitPosition.transform.parent = lightAttach;
					lightHitPosition.transform.localPosition = Vector3.zero;
					lightHitPosition.transform.localRotation = Quaternion.identity;
	        	
					/*				FLASHLIGHT PROCESSING				*/
	        		flashLightGO = Instantiate(flashLightPrefab) as GameObject;
	        		
					flashLightGO.transform.parent = lightAttach;
		        	flashLightGO.transform.localPosition = flashlightPrefabOffset;	
					flashLightGO.transform.localRotation = Quaternion.identity;
		        	
		        	Transform bounceLightTransform = flashLightGO.transform.Find("BounceLight");
		        	if(bounceLightTransform) {
		        		flashBounceLightGO = bounceLightTransform.gameObject;
			        	flashBounceLightGO.transform.parent = lightHitPosition.transform;
			        	flashLightBounceLight = flashBounceLightGO.GetComponent<Light>();
			        	if(flashLightBounceLight) {
				        	initialFlashBounceLightIntensity = flashLightBounceLight.intensity;
			        	}
		        	}
		        	
					/*				LASER LIGHT PROCESSING				*/
					laserGO = Instantiate(laserPrefab) as GameObject;
					laserGO.transform.parent = lightAttach;
					laserGO.transform.localPosition = laserPrefabOffset;	
					laserGO.transform.localRotation = Quaternion.identity;
										
					laserMesh = laserGO.transform.Find("LaserMesh").gameObject;
					laserDot = laserGO.transform.Find("LaserDot").gameObject;
					laserDot.transform.parent = lightHitPosition.transform;
					laserDot.transform.localPosition = new Vector3(laserPrefabOffset.x, laserPrefabOffset.y, 0);
					laserDot.transform.localRotation = Quaternion.identity;
					
					// Both lights start off, and weaponSMG and enabled are set only after every
					// part exists, which LateUpdate and the toggles rely on.
					SetFlashLightEnabled(false);
					SetLaserEnabled(false);
					
					weaponSMG = weaponScript;
					this.enabled = true;
					
				}
			}
		}
	}
	
/*				STATE INIT						*/
	/*
	 * Initializes that weapon light belongs to.
	 */
	[RPC]
	void RPC_ProxyInitializeWeaponLight(bool flashLight, bool laser)
	{
		// Only remote copies on a client apply the state, so the owner's own choice is never
		// overwritten.
		if(GameManager.IsClient && networkView.isProxy) {
			SetFlashLightEnabled(flashLight);
			SetLaserEnabled(laser);
		}
	}

/*				STATE CHANGING					*/
	private void OwnerToggleFlashLight()
	{
		if(weaponSMG && weaponSMG.IsLocallyControlled) {
			bool enable = !isFlashLightOn;
			SetFlashLightEnabled(enable);			
			// Only a client sends the new state, so elsewhere the change stays local.
			if(GameManager.IsClient) {
				networkView.RPC<bool>("RPC_ServerSetFlashLightEnabled", uLink.RPCMode.Server, enable);
			}
		}
	}
	
	private void SetFlashLightEnabled(bool enable)
	{			
		flashLightGO.SetActive(enable);
		if(flashBounceLightGO) {
			flashBounceLightGO.SetActive(enable);
		}
		isFlashLightOn = enable;
	}
	
	[RPC]
	private void RPC_ProxySetFlashLightEnabled(bool enable, uLink.NetworkMessageInfo info)
	{
		if(GameManager.IsClient && networkView.isProxy) {
			SetFlashLightEnabled(enable);
		}
	}
	
	private void OwnerToggleLaser()
	{
		if(weaponSMG && weaponSMG.IsLocallyControlled) {
			bool enable = !isLaserOn;
			SetLaserEnabled(enable);			
			if(GameManager.IsClient) {
				networkView.RPC<bool>("RPC_ServerSetLaserEnabled", uLink.RPCMode.Server, enable);
			}
		}
	}
	
	private void SetLaserEnabled(bool enable)
	{		
		laserGO.SetActive(enable);
		laserDot.SetActive(enable);
		isLaserOn = enable;
	}
	
	[RPC]
	private void RPC_ProxySetLaserEnabled(bool enable)
	{
		if(GameManager.IsClient && networkView.isProxy) {
			SetLaserEnabled(enable);
		}
	}
	
/*					UPDATE				*/
    // Handle lights animation
    void LateUpdate() 
    {
    	// Runs only while either light is on; otherwise lightHitPosition keeps its last offset.
    	if(isFlashLightOn || isLaserOn) {
	    	float rayLength = 100.0f;  
			Vector3 direction = lightAttach.transform.TransformDirection(Vector3.forward);
			Vector3 rayOrigin = lightAttach.position + direction * 0.1f;	// Move rayOrigin away from weapon center to prevent raycast to see the weapon
			RaycastHit hit = new RaycastHit();	
			
			float curDistance = 0;
			if(Physics.Raycast(rayOrigin, direction, out hit, rayLength)) {
				// A hit closer than 0.3 counts as 0.3, and a miss puts the hit point at the full
				// 100-unit ray length.
				curDistance = Mathf.Clamp(hit.distance, 0.3f, rayLength);
			} else {
				curDistance = rayLength;
			}
			
			lightHitPosition.transform.localPosition = new Vector3(0, 0, curDistance);
			
			if(isFlashLightOn && flashLightBounceLight) {
				// Mathf.Lerp clamps its factor to 0..1. With the defaults, a hit at 15 gives
				// factor 0.5 and half the initial intensity. A hit at 5 gives 1.5, clamped to 1,
				// and zero intensity, and anything beyond 20 keeps full intensity.
				flashLightBounceLight.intensity = Mathf.Lerp(initialFlashBounceLightIntensity, 0, (curDistance - flashBounceLightInnerDistance) / (flashBounceLightOuterDistance - flashBounceLightInnerDistance));
			}
			
			
			if(isLaserOn && laserMesh) {
				// The laser mesh is stretched along its local z axis by the hit distance.
				laserMesh.transform.localScale = new Vector3(1, 1, curDistance);
			}
		}
		
		if(weaponSMG && weaponSMG.IsLocallyControlled) {
			if(GameManager.Instance.IsPlayingInGame()) {
				
				if(Input.GetKeyDown(KeyCode.F)) {
		    		OwnerToggleFlashLight();
		    	}
		    	if(Input.GetKeyDown(KeyCode.G)) {
		    		OwnerToggleLaser();
		    	}
	    	}
	    	
	    	// Holding the right mouse button hides the laser and its dot without changing
	    	// isLaserOn. Once the button is released, they show again as the stored state says,
	    	// checked every frame for the owner.
	    	if (Input.GetMouseButton(1)) {
				laserGO.SetActive(false);
				laserDot.SetActive(false);
			} else {
				laserGO.SetActive(isLaserOn);
				laserDot.SetActive(isLaserOn);
			}
		}
	}
}
