/*
 * Implements a one-shot trap. Once armed in Awake, it fires when the party leader's own circle
 * collider enters its trigger, disarms itself, and spawns an arrow prefab above the trap.
 */
using UnityEngine;

public class DungeonTrap : MonoBehaviour
{
    public bool TrapEnabled { get; set; }

    private void Awake()
    {
        TrapEnabled = true;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public virtual void OnTriggerEnter2D(Collider2D obj)
    {
        // Only a collider tagged Player that is also the leader's child CircleCollider2D counts,
        // so other party members pass freely.
        if (TrapEnabled && obj.tag == "Player")
        {
            if (PartyManager.Instance.GetLeader().StageObject.GetStageObject().transform.GetComponentInChildren<CircleCollider2D>() == obj)
            {
                Debug.Log("Trap triggered");
                // Disarmed before spawning, so entering the trigger again does nothing.
                TrapEnabled = false;

                // The arrow spawns 300 units above the trap and is parented to it.
                var go = Instantiate(Loader.Instance.LoadAsset("Prefabs/Dungeons/Traps/Arrow/ArrowFromWallTrap", BundleEnum.Dungeons), transform.position + new Vector3(0, 300, 0), Quaternion.identity);

                go.transform.parent = transform;
            }
        }
    }

    public void DisabledTrap()
    {
    }
}
