/*
 * Teleports players between linked portals on a rotating cube. Start finds the cube's
 * CubeRotationControl, the PlayerManager and WorldFlip on "Cube Manager", and the pathfinding node
 * behind the portal. When a Player-tagged collider enters, the jump happens only if this portal
 * and its destination are both active. In that case the world turns to the destination's rotation
 * for the active player, the player's Movement is set to the destination node, and a sound plays.
 * Otherwise the cube shakes. A level-save check warns about missing or self destinations on
 * two-way portals.
 */
using UnityEngine;

public class Portal : MonoBehaviour, IColoredObject, ICheckConfig
{
    public Portal destination;
    public bool oneWay;
    [SerializeField] private SwitchColor color;

    private CubeRotationControl cubeRotationControl;
    private PathfindingNode pathfindingNode;

    private PlayerManager playerManager;
    private WorldFlip worldFlip;

    /// <summary>
    /// A portal is active only when nothing on the UI layer sits above its face and its cube is not
    /// mid-rotation.
    /// </summary>
    public bool IsActive => !IsFaceBlocked() && !cubeRotationControl.IsRotating;
    /// <summary>
    /// Falls back to white when no SwitchColor asset is assigned.
    /// </summary>
    public Color Color => color != null ? color.color : Color.white;

    private void Start()
    {
        Transform cube = DIGUtil.FindParentWithName(transform.parent, "Cube");
        cubeRotationControl = cube.gameObject.GetComponent<CubeRotationControl>();

        playerManager = GameObject.Find("Cube Manager").GetComponent<PlayerManager>();

        GameObject cubeManager = GameObject.Find("Cube Manager");
        if (cubeManager != null)
        {
            worldFlip = cubeManager.GetComponent<WorldFlip>();
        }

        FindPathfindingNode();
    }

    public void CheckConfigAtLevelSave()
    {
        // One-way portals skip the check, so they may legitimately have no destination.
        if (!oneWay)
        {
            if (destination == null)
            {
                Debug.LogWarning("Portal: " + DIGUtil.GetHierarchyPath(transform) + "Destination is not set", this);
            }
            else if (destination == this)
            {
                Debug.LogWarning("Portal: " + DIGUtil.GetHierarchyPath(transform) + "Destination is self", this);
            }
        }
    }

    public void CheckConfigAtRunTime() { }

    private void FindPathfindingNode()
    {
        // Once a node is found it is cached. A miss leaves the field null, so the next call casts
        // again.
        if (pathfindingNode != null)
        {
            return;
        }

        // The ray starts at a point shifted along forward by the sink depth and travels forward,
        // and trigger colliders on the pathfinding layer count as hits.
        Vector3 offset = transform.position + (Constants.PORTAL_RAYCAST_SINK_DEPTH * transform.forward);
        if (Physics.Raycast(offset, transform.forward, out var hit, Constants.PORTAL_RAYCAST_RAY_LENGTH, Constants.LAYER_MASK_PATHFINDING, QueryTriggerInteraction.Collide))
        {
            pathfindingNode = hit.collider.transform.gameObject.GetComponent<PathfindingNode>();
        }
    }

    private bool IsFaceBlocked()
    {
        // Starts 2 units above the portal and casts 8 units further up; any UI-layer hit means the
        // face is blocked.
        Vector3 offset = transform.position + (2 * transform.up);
        if (Physics.Raycast(offset, transform.up, out var hit, 8.0f, Constants.LAYER_MASK_UI))
        {
            return true;
        }

        return false;
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (!collider.CompareTag("Player"))
        {
            return;
        }

        if (IsActive && destination != null && destination.IsActive)
        {
            // Resolves the destination's node before it is passed to Movement; the call returns at
            // once if it is already cached.
            destination.FindPathfindingNode();

            // Only the active player turns the world, but any Player-tagged collider is still
            // moved to the destination node.
            if (collider.gameObject == playerManager.GetActivePlayer())
            {
                worldFlip.StartRotatingWorld(destination.transform.rotation);
            }

            Movement playerMovement = collider.transform.GetComponentInChildren<Movement>();
            playerMovement.SetStartStopPathfindingNode(destination.pathfindingNode, destination.transform.rotation, false);
            SFXManager.PlaySound("portalTeleport");
        }
        else
        {
            // Fires whenever either end is inactive or no destination is set.
            cubeRotationControl.ShakeCube();
        }
    }

    public void OnDrawGizmos()
    {
        if (destination == null || destination == this)
        {
            return;
        }
        Gizmos.color = new Color(1, 0, 0, 0.5f);
        Gizmos.DrawLine(transform.position, destination.transform.position);
    }
}
