/*
 * Chases the player toward waypoints chosen by its ChaseTriggers. Start gives each trigger a
 * reference to this actor, and the triggers then call SetPathTarget as the player enters or leaves
 * them. Only one target is held at a time, and a new one is accepted only after the old one has
 * been cleared.
 */
using UnityEngine;

[SelectionBase]
[RequireComponent(typeof(Movement))]
public class ChasingActor : MonoBehaviour, IPathingActor, ICheckConfig
{
    [SerializeField]
    [Tooltip("Assign all the Chase Triggers this actor will respond to")]
    private ChaseTrigger[] triggers;

    private Movement movement;
    private PathfindingWaypoint targetWaypoint;

    void Awake()
    {
        movement = GetComponent<Movement>();
    }

    void Start()
    {
        for (int i = 0; i < triggers.Length; i++)
        {
            triggers[i].Initialize(this);
        }
    }

    public void CheckConfigAtLevelSave()
    {
    }

    public void CheckConfigAtRunTime()
    {
        for (int i = 0; i < triggers.Length; i++)
        {
            if (triggers[i].TargetWaypoint == null)
            {
                Debug.LogError("Chasing Actor trigger does not have a waypoint assigned.  " +
                    "Please assign one in the inspector", triggers[i]);
            }
        }
    }

    void Update()
    {
        UpdateMovement();
    }

    public void FindPathToWaypoint()
    {
        if (targetWaypoint == null)
        {
            return;
        }

        movement.ActivateEndNode(targetWaypoint.TargetNode);
    }

    /// <summary>
    /// Called when the player leaves a zone. It picks among the triggers that are still active,
    /// keeping the current target if its zone is still active, and otherwise taking the last active
    /// trigger in array order; with triggers A, B and C, where B and C are active and the target is
    /// A's, C wins. Clearing targetWaypoint first lets the overload accept the pick; if no trigger
    /// is active, the actor has no target and stops re-pathing.
    /// </summary>
    public void SetPathTarget()
    {
        PathfindingWaypoint newTarget = null;

        for (int i = 0; i < triggers.Length; i++)
        {
            if (triggers[i].IsActive)
            {
                if (targetWaypoint == triggers[i].TargetWaypoint)
                {
                    newTarget = triggers[i].TargetWaypoint;
                    break;
                }
                else 
                {
                    newTarget = triggers[i].TargetWaypoint;
                }
            }
        }

        targetWaypoint = null;
        if (newTarget != null)
        {
            SetPathTarget(newTarget);
        }
    }

    /// <summary>
    /// Refuses a new target while one is set, so entering a second zone does not redirect the chase
    /// until an exit clears the first.
    /// </summary>
    public void SetPathTarget(PathfindingWaypoint target)
    {
        if (targetWaypoint != null)
        {
            return;
        }

        targetWaypoint = target;
        movement.ActivateEndNode(targetWaypoint.TargetNode);
    }

    public void UpdateMovement()
    {
        if (targetWaypoint == null || movement.CurrentNode == targetWaypoint.TargetNode)
        {
            return;
        }

        if (movement.FollowingPath() == false)
        {
            FindPathToWaypoint();
        }
    }
}
