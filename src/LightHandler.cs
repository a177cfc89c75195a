using UnityEngine;
using System;
using System.Collections.Generic;

//Make sure the object that uses this script always has the uLinkNetworkView component.
[RequireComponent(typeof(uLinkNetworkView))]
public class LightHandler : uLink.MonoBehaviour
{
    //The possible states of the light 
    public enum LightState
    {
        Disabled,
        Off,
        On,
        Damaged,
        TurningOn,
        TurningOff,
        kill,
        Impact
    }
    //A class containing all the settings for a state
    [Serializable]
    public class LightStateDefinition
    {
        public bool animate = false;//Whether or not this state plays its animCurve.
        public bool loop = false;
        public GameObject fxPrefab;

        [HideInInspector]
        public GameObject fxGo;
        [HideInInspector]
        public CombinedFXEmitters fxCFE;

        public float intensityScaleMax = 1f;//The max intensity of the lightsource in this state
        public float intensityScaleMin = 1f;//The min intensity of the lightsource in this state
        public float delayIntensityScale = 1f;//How low the light will be during the delays between repeats 

        public float delayTimeMax = 1f;//Max random duration between repeats
        public float delayTimeMin = 1f;//Min random duration between repeats
        public int repeatsMax = 1;//Max repetitions of the Animcurve
        public int repeatsMin = 1;//Min repetitions of the Animcurve

        //Defines the intensity of the lightsource during one repetition
        public AnimationCurve animCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));

        public float animSpeedMax = 1f;//The max speed of the animCurve
        public float animSpeedMin = 1f;//The min speed of the animCurve

        public SoundSetup sounds = new SoundSetup();//Sounds that will play when you reach the state. Select a random clip from the sounds array
        public SoundSetup animSounds = new SoundSetup();//Sounds that will play looping through the animCurve. Select a random clip from the sounds array 

        public LightStateDefinition() { }
    }
    [Serializable]
    //A class containing the sound settings used by a light state.
    public class SoundSetup
    {
        public AudioClip[] sounds;//The sounds that the methode should choose between
        public bool loop;//If the clip should be looped rather than stopped in a LightState
        public float maxVolume = .5f;//The max volume of the emitter
        public float minVolume = .2f;//The min volume of the emitter
        public float maxDist = 100f;//The maximum radius of the emitter
        public float minDist = 50f;//The minimum radius of the emitter
        public SoundSetup() { }
    }
    //Just a simple class that stores a material and its emissive color
    private class MaterialAndSettings
    {
        public Material mat;//The material you want to change
        public Color color;//The color of the lightsource
    }

    public Color[] lightColors;//Incase the lightsource shouldn't be white, this collection lets you set what colors that this emitter will randomly choose from when it starts to run.
    private Color lightColor = Color.white;//The randomly chosen color, white without lightColors

    public Collider[] hitColliders;//Collects the hitcolliders that this script will listen to

    private int stateTransition = 0; //The kind of transition the current state makes
    //The default values for the light sources that this script exists to controll
    private Light[] lights;//An array of Lightsources, most of the time we want to have this as one lightsource because it will affect performance otherwise.
    private float[] lightsInitialIntensity;//It's good practice to store the intensity values, so you don't overwrite the values that we originally had in the inspector. 
    private Color[] lightsColor;//The color of the light source

    //This is basically for making the light seem brighter, it uses a different light source, but it can be customised to behave the same as the light source script if you customise it, but this is the short version
    //We can treat this sort of effekts as if they where the same light source.
    private LensFlare[] lensFlares;
    private float[] lensFlaresInitialBrightness;
    private Color[] lensFlaresColor;

    //This is for the glowing of the lamps, which uses the material shader 
    private Renderer[] renderers;
    private Shader zpsSelfillum;
    private List<MaterialAndSettings> matIntensity;//A reference to a list of materials
    //Just for adding the feature that the lightsource will not dissapear if you are in a specific radius from the lightsource.
    private ToggleLightDistance[] tLDs;//collection of components in children of this instance
    //The audio source, all sound will be played by this script, and not one colliding with it.
    private AudioSource aS;
    //The transform instance of the emitters that will receive hits.
    private Transform hitCol;

    //Just for messaureing what the time is and what the next state of the lightSource is.
    private float flickerDelayTime;//Determines how much time should pass between delicate changes of the lightsource.
    private float waitTimer;//Just for timing 
    private float animSpeed;//The value that is randomised between the animespeedmin and animespeedmax, this just helps the gameplay, cause if you have two gameobjects your gameplay might feel predictable if the emitters are predictable.
    private float intensityScale;//The random intensity scale of the current state
    private float flickerTime;//Just a variable that has no purpose of it's own, it's just messauring how much time has passed.
    public int hitPoints = 2;//How many hits the light can take
    private int initialHitPoints = 2;

    /// <summary>
    /// Compared against hitPoints / initialHitPoints after a hit. A ratio below this gives Damaged,
    /// and a ratio at or above it gives Impact.
    /// </summary>
    private float damageProcentMax = .6f; //Remaining health below this fraction will result in the light becoming damaged, otherwise in an impact.
    public LightState currentLightState = LightState.Off;//The current Light State of the emitter
    private LightState nextLightState = LightState.Off;//The next LightState of the emitter
    private LightState prevLightState = LightState.Off;//The LightState that the lightsource had previously

    //Lightstates --------
    public LightStateDefinition onLSD = new LightStateDefinition();
    public LightStateDefinition damagedLSD = new LightStateDefinition();
    public LightStateDefinition turnOnLSD = new LightStateDefinition();
    public LightStateDefinition turnOffLSD = new LightStateDefinition();
    public LightStateDefinition killLSD = new LightStateDefinition();
    public LightStateDefinition impactLSD = new LightStateDefinition();
    public LightStateDefinition offLSD = new LightStateDefinition();

    private LightStateDefinition currentLSD = new LightStateDefinition();

    //Management variables--------
    private bool isDoneAnimating = true;//A check that determines when we are actually going to update the light source settings.
    private int repeat = 1;
    /// <summary>
    /// Set to -1 as each state (and each loop of a looping state) begins, so its first animating
    /// pass never equals repeat. That forces the setup branch, which rolls random values, starts
    /// sounds and emits fx before any curve is played.
    /// </summary>
    private int currentRepeat = -1;//We must check whether the last repetition was the same, because we stop if we are at max repetitions and at the end of a curve.
    private float intensity = 1f;
    private bool lightsEnabled = true;

    //To have a reference to the currentlightstate, we have a public property as well
    public LightState CurrentLightState
    {
        get { return currentLightState; }
    }

    void Awake()
    {
        LightInitialization();
        //To listen for hits, we need to subscribe to the components uppon awake, otherwise you won't reliably receive events from non authorative clients.
        if (hitColliders != null)
        {
            foreach (Collider collider in hitColliders)
            {
                if (collider != null)
                {
                    // A broadcaster is added to each listed collider, and hits on any of them
                    // reach OnTakeHitInfo.
                    var broadcaster = collider.gameObject.AddComponent<HitInfoBroadcaster>();
                    broadcaster.TakeHitInfo += OnTakeHitInfo;
                }
            }
        }
        tLDs = gameObject.GetComponentsInChildren<ToggleLightDistance>();
        // Runs once at startup so the timers and random values are set before the first Update.
        initNewState();

    }

    private void LightInitialization()
    {
        zpsSelfillum = Shader.Find("ZPS/Base LOD1");
        aS = gameObject.AddComponent<AudioSource>();
        aS.rolloffMode = AudioRolloffMode.Logarithmic;
        aS.playOnAwake = false;
        //The audiosource will roll off based on the distances in the sounds of the on state
        aS.minDistance = onLSD.sounds.minDist;
        aS.maxDistance = onLSD.sounds.maxDist;
        //We set the different hit points so that the light can tell us when it's damage is below a certain damage threshold.
        initialHitPoints = hitPoints;
        //If the lightsource have any colors to choose from randomly, then we make sure we choose one.
        if (lightColors != null && lightColors.Length>0)
        {
            // Int Random.Range excludes the upper bound, so every index of lightColors can be
            // picked.
            lightColor = lightColors[UnityEngine.Random.Range(0, lightColors.Length)];
        }
        //Just to have a variable of lights on these two components
        lights = gameObject.GetComponentsInChildren<Light>();
        lightsInitialIntensity = new float[lights.Length];

        for (int i = 0; i < lights.Length; i++)
        {
            lightsInitialIntensity[i] = lights[i].intensity;
            lights[i].color = lightColor;
        }

        lensFlares = gameObject.GetComponentsInChildren<LensFlare>();
        lensFlaresInitialBrightness = new float[lensFlares.Length];
        lensFlaresColor = new Color[lensFlares.Length];
        for (int i = 0; i < lensFlares.Length; i++)
        {
            lensFlaresInitialBrightness[i] = lensFlares[i].brightness;
            //we also need to store the initial color as you will otherwise overwrite the old info
            lensFlaresColor[i] = lensFlares[i].color;
            lensFlares[i].color = lightColor;
        }
        renderers = gameObject.GetComponentsInChildren<Renderer>();
        matIntensity = new List<MaterialAndSettings>();

        //We need to keep track of intensity of the light glow rendered with the shader ZPS/BaseLOD1. 
        if (renderers != null)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                foreach (Material mat in renderers[i].materials)
                {
                    // Only materials using this shader get their emissive color driven.
                    // Renderer.materials returns per-renderer instances, so other objects sharing
                    // the material are not affected.
                    if (mat.shader == zpsSelfillum)
                    {
                        var mis = new MaterialAndSettings();
                        mis.mat = mat;
                        mis.color = lightColor;
                        matIntensity.Add(mis);

                        mat.SetColor("_ColorEmissive", lightColor);
                    }
                }
            }
        }

        InitFx(onLSD);
        InitFx(damagedLSD);
        InitFx(turnOnLSD);
        InitFx(turnOffLSD);
        InitFx(killLSD);
        InitFx(impactLSD);

    }

    //we initialize emitted particle effects that exist in the varios lightstates
    private void InitFx(LightStateDefinition lSD)
    {
        if (lSD.fxPrefab != null)
        {
            // Each state's effect is instantiated once here and then reused through Emit, rather
            // than spawned on every repetition.
            lSD.fxGo = Instantiate(lSD.fxPrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
            lSD.fxGo.transform.parent = hitCol;
            lSD.fxCFE = lSD.fxGo.GetComponentInChildren<CombinedFXEmitters>();

        }

    }
    
    //Remote procedure calls that make sure the state of the lightscript object is correct for all users. 
	[RPC]
    private void RPC_ClientSetLightState(LightState newState)
    {
        // Only clients apply a received state.
        if (GameManager.IsClient)
        {
            SetLightState(newState, true);
        } 
    }

    [RPC]
    private void RPC_ClientSetLightStateFirstTime(LightState newState)
    {
        if (GameManager.IsClient)
        {
            SetLightState(newState, true);
            
            //We make sure that all the toggle light distance scripts are enabled for the clients, in case the ownership has been switched at some point, in which case, thanks to hitboxes,
            //the lights off state would have been sent to the client that are playing as the owner
            foreach (ToggleLightDistance tLD in tLDs)
            {
                tLD.enabled = true;
            }
        } 
    }
    //Tells the lightsource what state it's current state is through the method change light state.
    public void SetLightState(LightState newState, bool replicate = true)
    {
        //Change the light state with the given light state;
        currentLightState = newState;
    }
    
    //Just reset all properties that are important for the lightstate, you can use this if you want to be able to change the light in game.
    public void Reset()
    {
        //Restore damage
        hitPoints = initialHitPoints;

    }
    /// <summary>
    /// stateTransition encodes how a state ends. 0 means nothing to animate, 1 means a steady state
    /// that stays, 2 means a state that returns to the previous one (Impact), and 3 means a state
    /// that moves on to nextLightState.
    /// </summary>
    void Update()
    {

        // Disabling the component stops Update from running at all until something re-enables it.
        if (currentLightState == LightState.Disabled)
        {
            enabled = false;
            stateTransition = 0;
        }
        else if (currentLightState == LightState.Off)
        {
            foreach (var tLD in tLDs)
            {
                tLD.enabled = false;
            }
            foreach (var light in lights)
            {
                light.enabled = false;
            }

            // Off forces zero intensity and stops audio on every frame it is current.
            currentLSD = offLSD;
            SetIntensity(0);
            stateTransition = 0;
            aS.Stop();
        }
        else if (currentLightState == LightState.TurningOn)
        {
            foreach (var tLD in tLDs)
            {
                tLD.enabled = true;
            }
            foreach (var light in lights)
            {
                light.enabled = true;
            }

            currentLSD = turnOnLSD;
            stateTransition = 3;
            nextLightState = LightState.On;
        }
        else if (currentLightState == LightState.On)
        {
            currentLSD = onLSD;
            stateTransition = 1;

        }
        else if (currentLightState == LightState.TurningOff)
        {

            currentLSD = turnOffLSD;
            stateTransition = 3;
            nextLightState = LightState.Off;
        }
        else if (currentLightState == LightState.Damaged)
        {
            stateTransition = 1;
            currentLSD = damagedLSD;

        }
        else if (currentLightState == LightState.Impact)
        {
            stateTransition = 2;

            currentLSD = impactLSD;
        }
        else if (currentLightState == LightState.kill)
        {
            stateTransition = 3;
            currentLSD = killLSD;
            nextLightState = LightState.Off;
        }
        //We return when there is no transiztion to make, this is a finite state machine
        if (stateTransition == 0)
            return;

        //Only when there is a transition do we update the script.
        UpdateLightAnimationLoop();
    }
    //Decides which values that are random and initializes values that will be used when defining the new state 
    private void initNewState()
    {
        //Reseting timers, and the repetition so the new state's first pass sets it up
        flickerTime = 0;
        waitTimer = 0;
        currentRepeat = -1;

        //getting new random values 
        GetRandomValues();

        //we set the settings of the currentState
        flickerDelayTime = UnityEngine.Random.Range(currentLSD.delayTimeMin, currentLSD.delayTimeMax);
        // The +1 makes repeatsMax inclusive, because int Random.Range excludes its upper bound.
        // With min 1 and max 3 the light repeats 1, 2 or 3 times.
        repeat = UnityEngine.Random.Range(currentLSD.repeatsMin, currentLSD.repeatsMax + 1);

        SetIntensity(currentLSD.delayIntensityScale);
        SetToggleLightDistanceIntensity(currentLSD.delayIntensityScale);

        //we store the previous lightstate to check if there is any difference with the next one and update if there is. 
        prevLightState = currentLightState;

    }
    //Code executed when a new state is generated
    private void UpdateLightAnimationLoop()
    {
        //Upon initialising a new state
        if (prevLightState != currentLightState)
        {
            // if there is a change from previous state, we want to initialise a new state
            if (stateTransition == 2)
            {
                //if the state returns to the previous state afterwards, we store the previous state as the next state
                nextLightState = prevLightState;

            }
            // Transitions 1 and 3 begin in the waiting phase, so the delay runs before the curve.
            // Transition 2 begins animating at once, so an impact flicker shows immediately.
            if (stateTransition == 3)
            {
                //if there is a transition from and to a specific light state, it might mean we will only require one repetition of the current lightsates animcurve
                isDoneAnimating = true;

            }
            else if (stateTransition == 1)
            {
                isDoneAnimating = true;
            }
            else
            {
                //otherwise we need to go through the flickering steps.
                isDoneAnimating = false;
            }
            // This updates prevLightState, so the state is set up only once, on the frame it
            // changes.
            initNewState();
        }
        else
        {
            //if there is no animation in this state, we move straight on to the next state
            if (!currentLSD.animate)
            {
                // Without animation, states of type 2 and 3 hand over to the next state on the
                // same frame. A type 1 state just stays as it is.
                if (stateTransition == 2)
                {
                    currentLightState = nextLightState;
                    stateTransition = 1;

                }
                else if (stateTransition == 3)
                {
                    currentLightState = nextLightState;
                    stateTransition = 1;
                }
                return;
            }

            //if not done animating, we want to work towards animating
            if (!isDoneAnimating)
            {
                if (repeat > 0)
                {
                    //if repeat is the same as the current we want to slowly flicker until flicker value exceeds the duration of the animation.
                    if (repeat == currentRepeat)
                    {

                        // One repetition lasts until flickerTime passes the time of the last key.
                        // With the default curve ending at 1 and animSpeed 2, a repetition takes
                        // 0.5 seconds.
                        if (flickerTime <= currentLSD.animCurve.keys[currentLSD.animCurve.keys.Length - 1].time)
                        {
                            flickerTime += Time.deltaTime * animSpeed;
                            // The curve value is scaled by the random intensityScale for this
                            // repetition. A curve value of 0.5 with a scale of 0.8 gives 0.4.
                            intensity = currentLSD.animCurve.Evaluate(flickerTime) * intensityScale;
                            SetIntensity(intensity);
                            SetToggleLightDistanceIntensity(intensity);

                        }
                        else
                        {
                            flickerTime = 0;
                            repeat--;

                        }

                    }
                    else
                    {
                        //we then need to reset random time and repetitions and move on.
                        GetRandomValues();

                        if (aS.isPlaying)
                        {
                            aS.Stop();
                        }
                        PlaySounds(currentLSD.animSounds);
                        aS.Play();

                        //we need to reset the fx-emitter as well uppon initialistion of a new state
                        if (currentLSD.fxCFE != null)
                        {
                            currentLSD.fxCFE.Emit();
                        }
                        currentRepeat = repeat;
                    }


                }
                else
                {
                    //the emitter should be off during delay. Just as a standard, please enter 0
                    SetIntensity(currentLSD.delayIntensityScale);
                    SetToggleLightDistanceIntensity(currentLSD.delayIntensityScale);
                    // A looping state restarts its delay and repeat count and stays in this state.
                    // A non-looping state leaves to nextLightState once its repeats are spent.
                    if (currentLSD.loop)
                    {
                        flickerDelayTime = UnityEngine.Random.Range(currentLSD.delayTimeMin, currentLSD.delayTimeMax);
                        repeat = UnityEngine.Random.Range(currentLSD.repeatsMin, currentLSD.repeatsMax + 1);

                        waitTimer = 0;
                        flickerTime = 0;
                        currentRepeat = -1;
                        // if any sounds are playing we want them to be shut down
                        if (aS.isPlaying)
                        {
                            aS.Stop();
                        }
                        PlaySounds(currentLSD.sounds);
                        aS.Play();
                        isDoneAnimating = true;
                    }
                    else if (stateTransition == 2)
                    {
                        currentLightState = nextLightState;
                        stateTransition = 1;
                    }
                    else if (stateTransition == 3)
                    {
                        currentLightState = nextLightState;
                        stateTransition = 1;
                    }
                }

            }
            //if it is done animating, it means we have completed both animation loop and waiting loop
            else
            {
                //if it is in the middle of waiting
                if (waitTimer < flickerDelayTime)
                {
                    waitTimer += Time.deltaTime;
					//This makes sure that the lightsources are actually shut off during the delay of animations. 
                    if (lightsEnabled && currentLSD.delayIntensityScale == 0f)
                    {
                        foreach (var light in lights)
                        {
                            light.enabled = false;
                        }
                        lightsEnabled = false;

                    }
                }
                else
                {
                    //while it is not waiting we ordain the lights are on
                    if (!lightsEnabled)
                    {
                        foreach (var light in lights)
                        {
                            light.enabled = true;
                        }
                        lightsEnabled = true;

                    }

                    //If we are playing a frame with a transition status
                    if (stateTransition == 3)
                    {
                        //We might have different sounds for the transition sound that might be alerting
                        if (aS.isPlaying)
                        {
                            aS.Stop();
                        }
                        PlaySounds(currentLSD.animSounds);
                        aS.Play();
                    }

                    //initialise new state
                    isDoneAnimating = false;
                    lightsEnabled = true;
                    GetRandomValues();
                }

            }
        }

    }

    //This method Looks for what existing sounds exists within the defined in the class Soundsetups, and then within the range randomizes a volume for the current status of the lightsource
    private void PlaySounds(SoundSetup ss)
    {
        // If the setup has no clips, the previous clip stays assigned and is played again with the
        // new loop and volume values.
        if (ss.sounds != null && ss.sounds.Length > 0)
        {
            aS.clip = ss.sounds[UnityEngine.Random.Range(0, ss.sounds.Length)];
        }
        aS.loop = ss.loop;
        // The volume is random within the range on every call.
        aS.volume = UnityEngine.Random.Range(ss.minVolume, ss.maxVolume);

    }
    //Randomizes the animspeed and the intensity scale ranges. The randomization of the animspeed is strictly for gameplay ordainments.
    private void GetRandomValues()
    {
        // Both ranges are re-rolled for each repetition, so two lights with the same settings
        // drift apart over time.
        intensityScale = UnityEngine.Random.Range(currentLSD.intensityScaleMin, currentLSD.intensityScaleMax);
        animSpeed = UnityEngine.Random.Range(currentLSD.animSpeedMin, currentLSD.animSpeedMax);
    }

    //Changing the AnimCurve values
    private void SetIntensity(float intensity)//Get's values from curve, but is overwritten if there is any delay intensityscale
    {
        if (lights != null && lightsInitialIntensity != null)
        {
            for (int i = 0; i < lights.Length; i++)
            {
                // The intensity is applied as a multiplier of the value read at startup, so
                // repeated calls never compound. An initial 2.0 at scale 0.5 gives 1.0, and a
                // scale of 1 restores the inspector value.
                lights[i].intensity = lightsInitialIntensity[i] * intensity;
            }
        }
        if (matIntensity != null)
        {
            foreach (var mis in matIntensity)
            {
                // Emissive colors are scaled from the stored light color, so the glow dims in step
                // with the lights.
                mis.mat.SetColor("_ColorEmissive", mis.color * intensity);
            }
        }
        if (lensFlares != null && lensFlaresInitialBrightness != null)
        {
            for (int i = 0; i < lensFlares.Length; i++)
            {
                // Flares follow the same rule as the lights, using the brightness stored at
                // startup.
                lensFlares[i].brightness = lensFlaresInitialBrightness[i] * intensity;
            }
        }
    }
    private void SetToggleLightDistanceIntensity(float intensity)
    {
        if (tLDs != null)
        {
            foreach (var tld in tLDs)
            {
                tld.lightHandlerIntensity = intensity;
            }
        }
    }

    
    /// <summary>
    /// Takes a hit from bullet
    /// </summary>
    void OnTakeHitInfo(object sender, HitInfoEventArgs e)
    {
        // Only the authoritative side applies damage and picks the resulting state. The hitPoints
        // > 0 guard ignores further hits once the light has been killed.
        if (GameManager.IsAuthoritative && hitPoints > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so each hit removes 1 or 2
            // points. With the default 2 hit points, a 1-point hit leaves 1/2 = 0.5, below 0.6, so
            // the light becomes Damaged. A 2-point hit leaves 0, so it is killed.
            hitPoints -= UnityEngine.Random.Range(1, 3);

            if (hitPoints <= 0)
            {
                SetLightState(LightState.kill, true);
            }
            else if (((float)hitPoints / initialHitPoints) < damageProcentMax)
            {
                SetLightState(LightState.Damaged, true);
            }
            else
            {
                SetLightState(LightState.Impact, true);
            }


        }
    }

}
