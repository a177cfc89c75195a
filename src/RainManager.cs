/*
 * Turns rain on for the local marine while it is inside no RainVolume, and off while it is inside
 * at least one. Awake keeps a single instance and subscribes to every RainVolume in the scene. The
 * trigger handlers update the active set and raise a flag, and Update fires eventToggleRain once
 * per frame while the flag is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class RainManager : MonoBehaviour {

    public static RainManager Instance { get; private set; }

    public delegate void EventToggleRain(bool raining);
    /// <summary>
    /// Sends a boolean whether rain shold be turned on or off.
    /// <see cref="EventToggleRain"/>
    /// </summary>
    public static event EventToggleRain eventToggleRain;

    private HashSet<RainVolume> allRainVolumes = new HashSet<RainVolume>();
    /// <summary>
    /// Because this is a set, overlapping volumes count separately: leaving one of two keeps the
    /// count at one, and rain stays off.
    /// </summary>
    private HashSet<RainVolume> activeRainVolumes = new HashSet<RainVolume>();
    private bool updateRainVolumeSet = false;

    private void Awake()
    {
        // A second manager destroys its GameObject before it subscribes, so each volume reports to
        // only one manager.
        if (Instance != null && Instance != this)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }

        Instance = this;

        RainVolume[] volumes = FindObjectsOfType(typeof(RainVolume)) as RainVolume[];
        foreach (RainVolume volume in volumes)
        {
            allRainVolumes.Add(volume);
            volume.OnTriggerVolumeEnter += HandleRvOnTriggerVolumeEnter;
            volume.OnTriggerVolumeExit += HandleRvOnTriggerVolumeExit;
        }
    }

    private void HandleRvOnTriggerVolumeEnter(RainVolume sender, Collider e)
    {
        if (Marine.LocalMarine != null && 
            Marine.LocalMarine.collider == e &&
            allRainVolumes.Contains(sender))
        {
            activeRainVolumes.Add(sender);
            updateRainVolumeSet = true;
        }
    }

    private void HandleRvOnTriggerVolumeExit(RainVolume sender, Collider e)
    {
        if (Marine.LocalMarine != null &&
            Marine.LocalMarine.collider == e &&
            allRainVolumes.Contains(sender))
        {
            activeRainVolumes.Remove(sender);
            updateRainVolumeSet = true;
        }
    }

    private void Update()
    {
        // Several enters and exits within one frame produce a single event, and that event is
        // raised even when the resulting state has not changed.
        if (updateRainVolumeSet)
        {
            if (activeRainVolumes.Count == 0)
            {
                if (RainManager.eventToggleRain != null)
                {
                    RainManager.eventToggleRain(true);
                }
            }
            else
            {
                if (RainManager.eventToggleRain != null)
                {
                    RainManager.eventToggleRain(false);
                }
            }

            updateRainVolumeSet = false;
        }
    }
}
