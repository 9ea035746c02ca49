/*
 * Walks a statue to one target waypoint, but only along routes Movement accepts through
 * CheckStraightPath, which turns down any route that moves sideways. Once the statue stands on the
 * target node, UpdateMovement stops. Until then, the route is requested again whenever no path is
 * being followed.
 */
using CubeConst;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Movement))]
public class ActorStatue : MonoBehaviour, IPathingActor, ICheckConfig
{
    [SerializeField]
    [Tooltip("Drag Waypoint object here and actor will path to it when a path is open")]
    private PathfindingWaypoint targetWaypoint;

    private Movement movement;

    void Awake()
    {
        movement = GetComponent<Movement>();
        gameObject.layer = Constants.LAYER_ID_ACTOR; // Interact Layer
    }

    void Start()
    {
        // Registers the straight-line check with Movement before the first Update asks for a path.
        movement.PathValidationCallback = CheckStraightPath;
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
        if (targetWaypoint == null || movement.CurrentNode == targetWaypoint.TargetNode)
        {
            return;
        }

        if (movement.FollowingPath() == false)
        {
            FindPathToWaypoint();
        }
    }

    /// <summary>
    /// Ignores the target argument and always activates the node of the serialized targetWaypoint.
    /// </summary>
    public void SetPathTarget(PathfindingWaypoint target)
    {
        if (targetWaypoint != null)
        {
            movement.ActivateEndNode(targetWaypoint.TargetNode);
        }
    }

    public void FindPathToWaypoint()
    {
        if (targetWaypoint != null)
        {
            SetPathTarget(targetWaypoint);
        }
    }

    /// <summary>
    /// Returns false for a null or empty list. Each step between consecutive nodes is projected
    /// onto the statue's right axis, and a sideways part larger than 1 unit rejects the route; a
    /// step of 0.5 sideways and 3 forward passes, while 1.5 sideways fails.
    /// </summary>
    private bool CheckStraightPath(List<PathfindingNode> nodeList)
    {
        if (nodeList == null || nodeList.Count == 0)
        {
            return (false);
        }

        PathfindingNode previousNode = nodeList[0];

        for (int i = 1; i < nodeList.Count; i++)
        {
            PathfindingNode currentNode = nodeList[i];

            float dotProduct = Vector3.Dot(transform.right,
                (currentNode.transform.position - previousNode.transform.position));

            if (Mathf.Abs(dotProduct) > Constants.NPC_STRAIGHT_TOLERANCE)
            {
                return (false);
            }

            previousNode = currentNode;
        }

        return (true);
    }
}
