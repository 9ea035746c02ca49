/*
 * Builds and maintains each node's list of reachable neighbor nodes for a pathfinding graph laid
 * over cube faces. Init puts the node on the pathfinding layer, caches its cube, surface, face
 * fader and touch colliders, and leaves a single trigger SphereCollider. FindNeighbors rebuilds
 * the neighbor list from an OverlapSphere on that layer, filtered by IsValidNeighbor. After Start,
 * a coroutine repeats that rebuild at a device-dependent interval, face fader events trigger extra
 * rebuilds, and cube changes prune stretched links. ParentNode and the costs are per-search
 * scratch state, and BlockedBy marks an occupying actor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElterenPlatformerStuff;

public class PathfindingNode : MonoBehaviour, ICheckConfig 
{
    /// <summary>
    /// Shared by every node, since one WaitForSeconds can be yielded by many coroutines. Start
    /// picks the _SLOW variants on devices at or below the Medium processor class.
    /// </summary>
    public static WaitForSeconds PATHFINDING_NODE_WAIT = new WaitForSeconds(Constants.PATHFINDING_NODE_UPDATE_INTERVAL);
    public static WaitForSeconds PATHFINDING_NODE_WAIT_SLOW = new WaitForSeconds(Constants.PATHFINDING_NODE_UPDATE_INTERVAL_SLOW);

    public static WaitForSeconds PATHFINDING_NODE_INTERIOR_WAIT = new WaitForSeconds(Constants.PATHFINDING_NODE_INTERIOR_UPDATE_INTERVAL);
    public static WaitForSeconds PATHFINDING_NODE_INTERIOR_WAIT_SLOW = new WaitForSeconds(Constants.PATHFINDING_NODE_INTERIOR_UPDATE_INTERVAL_SLOW);

    [ReadOnly] [SerializeField] FaceFader parentFaceFader;
    [ReadOnly] [SerializeField] Transform parentSurfaceTransform;

    /// <summary>
    /// Cleared and refilled on each FindNeighbors call, while RefreshNeighbors only removes
    /// entries.
    /// </summary>
    [ReadOnly] [SerializeField] List<PathfindingNode> pathNeighbors;
    [ReadOnly] [SerializeField] Transform touchColliderTransform;
    [ReadOnly] [SerializeField] CubeRotationControl cubeRotationControl;

    public PathfindingNode ParentNode
    {
        get;
        set;
    }

    float costABS;
    public float CostABS
    {
        get;
        set;
    }

    float costEST;
    public float CostEST
    {
        get;
        set;
    }

    /// <summary>
    /// For example, after SetStartCosts this is 1 + 1 = 2, and after Start it is 0.
    /// </summary>
    public float CostTotal
    {
        get
        {
            return CostABS+CostEST;
        }
    }

    public bool keepRotation;
    public bool rampEdge;
    public bool isLadder;
    public bool isRestricted;

    /// <summary>
    /// Holds at most one actor: BlockNode sets it only when it is empty, and UnblockNode clears it
    /// only for that same actor.
    /// </summary>
    public Transform BlockedBy
    {
        get;
        private set;
    }

    /// <summary>
    /// A node without a FaceFader always counts as face-up.
    /// </summary>
    public bool IsParentFaceUp
    {
        get
        {
            return parentFaceFader == null || parentFaceFader.IsFaceUp;
        }
    }
    public bool IsParentCubeRotating
    {
        get
        {
            return cubeRotationControl.IsBusy;
        }
    }

    // Have frame randomization at up to 1 seconds
    WaitForSeconds enableRandomizationSleep;
    WaitForSeconds nodeUpdateSleep;
    bool isStarted = false;

    public FaceFader GetParentFaceFader()
    {
        return parentFaceFader;
    }

    public Transform GetParentSurfaceTransform()
    {
        return parentSurfaceTransform;
    }

    public List<PathfindingNode> GetPathNeighbors()
    {
        return pathNeighbors;
    }

    public Transform GetTouchColliderTransform()
    {
        return touchColliderTransform;
    }

    public CubeRotationControl GetCubeRotationControl()
    {
        return cubeRotationControl;
    }

    /// <summary>
    /// Must run before Start, because Start and FindNeighbors use the cached cube control, face
    /// fader and neighbor list. The node needs a grandparent, since the touch colliders are looked
    /// up under it.
    /// </summary>
    public void Init()
    {
        pathNeighbors = new List<PathfindingNode>();

        name = "Pathfinding " + transform.position;
        // This layer matches LAYER_MASK_PATHFINDING, so other nodes' OverlapSphere queries find
        // this node.
        gameObject.layer = Constants.LAYER_ID_PATHFINDING /* Pathfind Node */;

        cubeRotationControl = DIGUtil.FindParentWithName(transform, "Cube").GetComponent<CubeRotationControl>();

        // Get Parent Surface
        SetParentSurfaceTransform();
        parentFaceFader = parentSurfaceTransform.GetComponent<FaceFader>();

        // Get Touch Colliders
        touchColliderTransform = transform.parent.parent.Find("TouchColliders");

        // Delete old leftover sphere for now
        if (transform.childCount == 1)
        {
            // DestroyImmediate removes the child at once and also works outside play mode, where
            // Destroy does not.
            DestroyImmediate(transform.GetChild(0).gameObject);
        }

        if (gameObject.GetComponent<SphereCollider>() == null)
        {
            SphereCollider path = gameObject.AddComponent<SphereCollider>();

            // Pathing sphere is trigger
            path.isTrigger = true;
        }
        else
        {
            // Keeps the first SphereCollider and removes the rest, so each node carries exactly
            // one.
            SphereCollider[] sphereColliders = gameObject.GetComponents<SphereCollider>();
            for (int i = 1; i < sphereColliders.Length; i++)
            {
                DestroyImmediate(sphereColliders[i]);
            }
        }

        transform.localScale = Vector3.one;

        if (!keepRotation)
        {
            transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Walks up to the first ancestor named "Terrain" or "Object". If none matches, the loop passes
    /// the root and stores null.
    /// </summary>
    void SetParentSurfaceTransform()
    {
        Transform parent = transform.parent;

        while (parent != null && parent.name != "Terrain" && parent.name != "Object")
        {
            parent = parent.parent;
        }
        parentSurfaceTransform = parent;
    }

	/// <summary>
	/// Restricted nodes neither subscribe to events nor start the update loop. Their lists change
	/// only when FindNeighbors is called on them directly.
	/// </summary>
	void Start () 
    {
        if (isRestricted)
        {
            return;
        }

        if (parentFaceFader != null)
        {
            parentFaceFader.OnIsUp += UpdateNeighborNodes;
            parentFaceFader.OnIsDown += UpdateNeighborNodes;
        }
        cubeRotationControl.OnCubeChanged += RefreshNeighbors;

        ParentNode = null;
        CostABS = 0f;
        CostEST = 0f;

        int performanceClass = (int)DeviceInfo.GetProcessorPerformanceClass();
        if (performanceClass <= (int)DeviceInfo.ProcessorPerformanceClass.Medium)
        {
            nodeUpdateSleep = isRestricted ? PATHFINDING_NODE_INTERIOR_WAIT_SLOW : PATHFINDING_NODE_WAIT_SLOW;
        }
        else
        {
            nodeUpdateSleep = isRestricted ? PATHFINDING_NODE_INTERIOR_WAIT : PATHFINDING_NODE_WAIT;
        }

        // A random delay between zero and PATHFINDING_STARTING_DELAY_TIME spreads the first
        // rebuilds of many nodes over different frames.
        enableRandomizationSleep = new WaitForSeconds(Constants.PATHFINDING_STARTING_DELAY_TIME * Random.value);

        isStarted = true;
        // Stopping first ensures each node runs only one update loop.
        StopAllCoroutines();
        StartCoroutine(StartPathfindingUpdate());
    }

    public void CheckConfigAtLevelSave()
    {
    }

    public void CheckConfigAtRunTime()
    {
    }

    /// <summary>
    /// Unity calls OnEnable before Start, so the isStarted check leaves the first subscription to
    /// Start. Later re-enables resubscribe, which matches the unsubscribes in OnDisable, then
    /// rebuild neighbors at once and restart the loop.
    /// </summary>
    void OnEnable()
    {
        if (isStarted)
        {
            if (parentFaceFader != null)
            {
                parentFaceFader.OnIsUp += UpdateNeighborNodes;
                parentFaceFader.OnIsDown += UpdateNeighborNodes;
            }
            cubeRotationControl.OnCubeChanged += RefreshNeighbors;

            FindNeighbors();
            StopAllCoroutines();
            StartCoroutine(StartPathfindingUpdate());
        }
    }

    void OnDisable()
    {
        if (isStarted)
        {
            if (parentFaceFader != null)
            {
                parentFaceFader.OnIsUp -= UpdateNeighborNodes;
                parentFaceFader.OnIsDown -= UpdateNeighborNodes;
            }
            cubeRotationControl.OnCubeChanged -= RefreshNeighbors;
        }
    }

    public void UnblockNode(Transform actorTransform)
    {
        if (BlockedBy == actorTransform)
        {
            BlockedBy = null;
        }
    }

    public void BlockNode(Transform actorTransform)
    {
        if (BlockedBy == null)
        {
            BlockedBy = actorTransform;
        }
    }   

    void UpdateNeighborNodes()
    {
        FindNeighbors();
    }

    /// <summary>
    /// Waits the random delay once, then rebuilds the neighbor list at every nodeUpdateSleep
    /// interval until the coroutine is stopped.
    /// </summary>
    IEnumerator StartPathfindingUpdate()
    {
        yield return enableRandomizationSleep;
        while (true)
        {
            FindNeighbors();
            yield return nodeUpdateSleep;
        } 
    }

    /// <summary>
    /// A translucent red sphere of search radius marks a node with at most one neighbor, red lines
    /// join neighbors, and a white unit sphere marks a blocked node.
    /// </summary>
    void OnDrawGizmos()
    {
        if (pathNeighbors != null)
        {
            if (pathNeighbors.Count <= 1)
            {
                Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
                Gizmos.DrawSphere(transform.position, Constants.PATHFINDING_FIND_NEIGHBOR_RADIUS);
            }

            for (int i = 0; i < pathNeighbors.Count; i++)
            {
                Gizmos.color = new Color(1f, 0f, 0f, 1f);
                PathfindingNode node = pathNeighbors[i];
                Gizmos.DrawLine(transform.position, node.transform.position);
            }
        }

        if (BlockedBy != null)
        {
            Gizmos.color = new Color(1f, 1f, 1f, 1f);
            Gizmos.DrawSphere(transform.position, 1f);
        }
    }

    /// <summary>
    /// Drops links that a cube change has stretched beyond the search radius, comparing squared
    /// distances so no square root is needed. Each link is removed from both ends. Iterating
    /// backwards keeps indices valid during removal, and restricted neighbors stay.
    /// </summary>
    void RefreshNeighbors()
    {
        if (isRestricted)
        {
            return;
        }

        for (int i = pathNeighbors.Count-1; i >= 0; i--)
        {
            PathfindingNode pfNode = pathNeighbors[i];
            if (pfNode.isRestricted)
            {
                continue;
            }

            float sqrDistance = DIGUtil.DistanceSquared(transform.position, pfNode.transform.position);
            if (sqrDistance > Constants.PATHFINDING_FIND_NEIGHBOR_RADIUS_SQ)
            {
                pfNode.DeleteNeighbor(this);
                DeleteNeighbor(pfNode);
            }
        }
    }

    void DeleteNeighbor(PathfindingNode neighbor)
    {
        pathNeighbors.Remove(neighbor);
    }

    /// <summary>
    /// With edgeOnly set, a restricted node is left as is. Otherwise the list is cleared and
    /// rebuilt. The query includes triggers because node colliders are triggers, and the node's own
    /// collider is skipped.
    /// </summary>
    public void FindNeighbors(bool edgeOnly = false)
    {
        if (edgeOnly && isRestricted)
        {
            return;
        }

        pathNeighbors.Clear();

        Collider[] sphereHits = Physics.OverlapSphere(transform.position,Constants.PATHFINDING_FIND_NEIGHBOR_RADIUS, Constants.LAYER_MASK_PATHFINDING /* Pathfind Node */, QueryTriggerInteraction.Collide);
        foreach(Collider coll in sphereHits)
        {
            if (transform != coll.transform)
            {
                PathfindingNode collNode = coll.gameObject.GetComponent<PathfindingNode>();
                if (IsValidNeighbor(collNode))
                {
                    pathNeighbors.Add(collNode);
                }
            }
        }
    }

    /// <summary>
    /// Nodes under different parents link only if neither is restricted and their up axes are
    /// within 60 degrees of parallel or antiparallel (|dot| &gt; 0.5), or if both are ramp edges.
    /// Under the same parent, the direction passes if |dot| with forward is below 0.25 or above
    /// 0.75, or else if |dot| with up is between 0.25 and 0.75. Example: a node straight ahead
    /// gives 1 and passes, while one 45 degrees between forward and right gives about 0.71 and 0
    /// and fails.
    /// </summary>
    bool IsValidNeighbor(PathfindingNode pfNode)
    {
        if (pfNode == null)
        {
            return false;
        }

        Transform pfNodeTransform = pfNode.transform;

        if (pfNodeTransform.parent != transform.parent)
        {
            if (isRestricted || pfNode.isRestricted)
            {
                return false;
            }

            float dotUp = Mathf.Abs(Vector3.Dot(pfNodeTransform.up, transform.up));
            if (dotUp > 0.5f || (rampEdge && pfNode.rampEdge))
            {
                return true;
            }
        }
        else
        {
            Vector3 pfNodePosition = pfNodeTransform.position;
            Vector3 dir = (pfNodePosition-transform.position).normalized;
            float dotForward = Mathf.Abs(Vector3.Dot(dir, transform.forward));
            if (dotForward < 0.25f || dotForward > 0.75f)
            {
                return true;
            }

            float dotSide = Mathf.Abs(Vector3.Dot(dir, transform.up));
            if (dotSide > 0.25f && dotSide < 0.75f)
            {
                return true;
            }
        }

        return false;
    }

    public void SetStartCosts()
    {
        CostABS = 1;
        CostEST = 1;
    }
}
