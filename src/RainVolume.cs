/*
 * Forwards every trigger enter and exit to subscribers, with itself as sender. No collider is
 * filtered here, so listeners such as RainManager decide which ones matter.
 */
using UnityEngine;

public class RainVolume : MonoBehaviour {

    public delegate void TriggerHandler(RainVolume sender, Collider c);
    public event TriggerHandler OnTriggerVolumeEnter, OnTriggerVolumeExit;

    private void OnTriggerEnter(Collider other)
    {
        if (OnTriggerVolumeEnter != null)
        {
            OnTriggerVolumeEnter.Invoke(this, other);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (OnTriggerVolumeExit != null)
        {
            OnTriggerVolumeExit.Invoke(this, other);
        }
    }
}
