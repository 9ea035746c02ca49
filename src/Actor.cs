/*
 * Moves a character back and forth between a start waypoint and an end waypoint, and first tries a
 * divert waypoint when one is set and reachable. Each frame, UpdateMovement asks for a new route
 * when Movement is no longer following a path or is blocked by an object tagged NPC Statue.
 * SetPathTarget clears the old path, records pathingTo and activates the target node. Movement
 * then reports through NewPathFound whether a route exists, and a found route is saved.
 */
using CubeConst;
using UnityEngine;

[RequireComponent(typeof(Movement))]
public class Actor : MonoBehaviour, IPathingActor, ICheckConfig
{
    [SerializeField]
    private PathfindingWaypoint startWaypoint;
    [SerializeField]
    private PathfindingWaypoint endWaypoint;
    [SerializeField]
    private PathfindingWaypoint divertWaypoint;
    private PathfindingWaypoint pathingTo;

    private Movement movement;

    void Awake()
    {
        movement = GetComponent<Movement>();
        gameObject.layer = Constants.LAYER_ID_ACTOR; // Interact Layer
    }

    void Start()
    {
        // Places the actor on the start waypoint at startup, so startWaypoint must be assigned.
        transform.position = startWaypoint.transform.position;
    }

    public void CheckConfigAtLevelSave()
    {
    }

    public void CheckConfigAtRunTime()
    {
    }

    void Update()
    {
        UpdateMovement();
    }

    public void UpdateMovement()
    {
        if (movement.FollowingPath() == false)
        {
            FindPathToWaypoint();
        }

        // A blocker tagged NPC Statue forces an immediate re-path; any other blocker leaves the
        // current path in place.
        if (movement.PathBlocked == true && movement.PathBlockedBy != null &&
            movement.PathBlockedBy.CompareTag("NPC Statue"))
        {
            FindPathToWaypoint();
        }
    }

    public void SetPathTarget(PathfindingWaypoint target)
    {
        movement.ClearPath();
        pathingTo = target;
        movement.ActivateEndNode(pathingTo.TargetNode);
    }

    public void FindPathToWaypoint()
    {
        if (divertWaypoint == null)
        {
            FindNextWaypoint();
            return;
        }

        // Standing on, or already heading for, the divert point sends the actor back; otherwise it
        // tries the divert point first.
        if (movement.CurrentNode == divertWaypoint.TargetNode || pathingTo == divertWaypoint)
        {
            PathBack();
        }
        else
        {
            SetPathTarget(divertWaypoint);

            // If there is no pathway to divert waypoint, go to normal waypoint
            if (movement.NewPathFound() == false)
            {
                FindNextWaypoint();
            }
        }
    }

    private void FindNextWaypoint()
    {
        if (startWaypoint == null)
        {
            return;
        }

        // Alternates targets: being on, or heading for, the start waypoint picks the end waypoint;
        // anything else picks the start waypoint.
        if (movement.CurrentNode == startWaypoint.TargetNode || pathingTo == startWaypoint)
        {
            SetPathTarget(endWaypoint);
        }
        else
        {
            SetPathTarget(startWaypoint);
        }

        if (movement.NewPathFound() == true)
        {
            movement.SavePath();
        }
    }

    /// <summary>
    /// Sends the actor from the divert point back toward the start waypoint and saves that path.
    /// </summary>
    private void PathBack()
    {
        if (startWaypoint == null)
        {
            return;
        }

        SetPathTarget(startWaypoint);

        // If there is no pathway to start, go back to end.
        if (movement.NewPathFound() == true)
        {
            movement.SavePath();
        }
        else
        {
            SetPathTarget(endWaypoint);

            if (movement.NewPathFound() == true)
            {
                movement.SavePath();
            }
        }
    }
}
