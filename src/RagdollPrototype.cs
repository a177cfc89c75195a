/*
 * Turns the object into a physics ragdoll when it is hit and restores its animated pose after
 * respawnTime seconds. Awake caches the main collider, a hit spawns the ragdoll at most once, and
 * Update's timer decides when RemoveRagdoll tears the physics parts down.
 */
using UnityEngine;

public class RagdollPrototype : MonoBehaviour {

    public float respawnTime = 10.0f;
    private Collider col;

    private bool ragdollSpawned = false;
    private Vector3 killedPosition;
    private Quaternion killedRotation;
    private float timer = 0.0f;
	
	private void EventTakeHitInfo() {
        if (!ragdollSpawned)
        {
            SpawnRagdoll();
        }
    }

    private void SpawnRagdoll()
    {
        // The pose at the hit, restored when the ragdoll is removed.
        killedPosition = this.gameObject.transform.position;
        killedRotation = this.gameObject.transform.localRotation;
        this.animation.Stop();
        // The main collider stays off while the ragdoll's own colliders are active, and
        // RemoveRagdoll turns it back on.
        this.col.enabled = false;

        timer = 0.0f;
        RagdollFactoryGenerated rfactory = new RagdollFactoryGenerated();
        rfactory.CreateRagdollComponents(this.gameObject);

        // Each rigidbody is handed to physics with gravity and its collider is made solid, so the
        // body falls and collides.
        foreach(Rigidbody r in rfactory.allRigidbodies)
        {
            r.isKinematic = false;
            r.useGravity = true;
            if (r.collider != null)
            {
                r.collider.isTrigger = false;
            }
        }

        ragdollSpawned = true;
    }

    private void RemoveRagdoll()
    {
        this.gameObject.transform.position = killedPosition;
        this.gameObject.transform.localRotation = killedRotation;
        this.animation.Play();
        this.col.enabled = true;

        foreach(Joint j in this.gameObject.GetComponentsInChildren<Joint>())
        {
            Destroy(j);
        }
        foreach(Rigidbody r in this.gameObject.GetComponentsInChildren<Rigidbody>())
        {
            Destroy(r);
        }
        // Only colliders under the bones child are destroyed, which keeps the main collider cached
        // in col.
        foreach (Collider c in this.transform.Find("bones").GetComponentsInChildren<Collider>())
        {
            Destroy(c);
        }
        ragdollSpawned = false;
    }

    void Awake()
    {
        this.col = this.gameObject.GetComponent<Collider>();
    }

    void Update()
    {
        if(ragdollSpawned)
        {
            timer += Time.deltaTime;

            // SpawnRagdoll resets timer, so with respawnTime 10 the pose returns ten seconds after
            // the hit.
            if(timer >= respawnTime)
            {
                RemoveRagdoll();
            }
        }
    }
}
