/*
 * Marks a trigger zone as active while the player is inside it. On entry, it tells its
 * ChasingActor to head for this zone's waypoint; on exit, it makes the actor pick a new target.
 * Initialize must have been called before the player touches the zone, and a zone without a
 * waypoint ignores the player.
 */
using CubeConst;
using UnityEngine;

public class ChaseTrigger : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The waypoint the Chasing Actor will walk to when triggered")]
    private PathfindingWaypoint targetWaypoint;

    public bool IsActive { get; private set; }
    public PathfindingWaypoint TargetWaypoint
    {
        get
        {
            return (targetWaypoint);
        }
    }

    private ChasingActor chasingActor;

    public void Initialize(ChasingActor actor)
    {
        chasingActor = actor;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player") || targetWaypoint == null)
        {
            return;
        }

        chasingActor.SetPathTarget(targetWaypoint);
        IsActive = true;
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player") || targetWaypoint == null)
        {
            return;
        }

        // IsActive is cleared before the actor picks again, so this zone cannot be chosen.
        IsActive = false;
        chasingActor.SetPathTarget();
    }
}
