/*
 * Walks a character node by node along a path from the sibling Pathfinding component, keeps the
 * nodes it occupies blocked, and drives an Animator state. ActivateEndNode runs a search and
 * copies the result into moveNodeList through SavePath. Each frame, Update calls Move while that
 * list is non-empty, the current cube is face up and not rotating, and the lock controller is
 * unlocked. Move-state requests are gathered into a set that is cleared each frame and resolved
 * once at the end of Update. On start and on re-enable, a delayed coroutine snaps the character
 * onto the nearest node and registers it with that cube's rotation control.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Pathfinding))]
public class Movement : MonoBehaviour
{
    //begin public variables

    public enum MoveState
    {
        Idle = 0,
        Walk,
        Climb,
        ClimbIdle,
    };

    /// <summary>
    /// Optional check run by SavePath on a freshly found path; returning false discards the path
    /// and leaves the mover with nothing to follow.
    /// </summary>
    public delegate bool PathValidationDelegate(List<PathfindingNode> nodes);

    /// <summary>
    /// Written to the animator's speed parameter in Start and again on every re-enable.
    /// </summary>
    [SerializeField] private float speedMultiplier;

    //end public variables
    //begin private variables

    private HashSet<MoveState> requestedMoveStates;

    /// <summary>
    /// Seconds to cross one node-to-node step; MoveToCurrentNode lerps by timeSinceLastNode /
    /// moveRate.
    /// </summary>
    private float moveRate = Constants.MOVEMENT_TO_NEW_NODE_DURATION;
    private float turnRate = Constants.MOVEMENT_TURN_RATE;
    private float timeSinceLastNode = 0;

    private Pathfinding pathfinding;

    /// <summary>
    /// The node the character stands on or is walking into; it stays blocked by this transform.
    /// </summary>
    private PathfindingNode currentNode;
    /// <summary>
    /// The node being left. It stays blocked until the next step or the next frame spent not
    /// moving.
    /// </summary>
    private PathfindingNode previousNode;

    /// <summary>
    /// Remaining path, with the next node at the end of the list, because Pathfinding builds its
    /// list from the end node back toward the start. Nodes are removed as they are reached.
    /// </summary>
    private List<PathfindingNode> moveNodeList = new List<PathfindingNode>();

    private bool pathBlocked = false;
    private Transform pathBlockedBy;

    /// <summary>
    /// Start node at the time the path was saved; on arrival at a node, a mismatch with the current
    /// position triggers a new search.
    /// </summary>
    private Transform startingTransform;

    private LineRenderer lineRenderer;

    //end private variables

    //begin properties

    public bool PathBlocked { get { return pathBlocked; } }
    public Transform PathBlockedBy { get { return pathBlockedBy; } }
    public PathfindingNode CurrentNode { get { return currentNode; } }
    public PathfindingNode PreviousNode { get { return previousNode; } }
    public List<PathfindingNode> MoveNodeList { get { return moveNodeList; } }

    //end propertise

    private LockController lockController;
    private CubeRotationControl cubeRotationControl;
    private WorldFlip worldFlip;
    CameraManager cameraManager;
    /// <summary>
    /// Set by Enable and cleared by Disable; gates the starting-node coroutine, including after its
    /// delay.
    /// </summary>
    private bool isActive;
    private Animator animator;

    public PathValidationDelegate PathValidationCallback;

    //begin builtin methods

    void Awake()
    {
        animator = transform.GetComponentInChildren<Animator>();
        pathfinding = GetComponent<Pathfinding>();
        currentNode = null;
        timeSinceLastNode = 0;
    }

    void Start()
    {
        var cubeManager = GameObject.Find("Cube Manager");
        if (cubeManager != null)
        {
            worldFlip = cubeManager.GetComponent<WorldFlip>();
        }
        cameraManager = DIGUtil.GetCameraManager();
        requestedMoveStates = new HashSet<MoveState>();

        //initialize to idle for state management
        RequestMoveState(MoveState.Idle);
        // Pushes the initial Idle into the animator before any Update runs.
        UpdateMoveState();

        animator.SetFloat(Constants.MOVEMENT_ANIMATION_VAR_SPEED, speedMultiplier);

        lockController = ElterenUtil.GetLockController();
        // Enable starts the starting-node search. OnEnable skips it on the first enable because it
        // runs before Start, while isActive is still false, so the search is not started twice.
        Enable();
    }

    void OnEnable()
    {
        if (animator != null)
        {
            animator.SetFloat(Constants.MOVEMENT_ANIMATION_VAR_SPEED, speedMultiplier);
        }

        if (isActive)
        {
            StartCoroutine(FindStartingPathfindingNode());
        }
    }

    public void Enable()
    {
        isActive = true;
        // Coroutines cannot start on an inactive object; OnEnable starts the search later if
        // isActive is still set.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(FindStartingPathfindingNode());
        }
    }
    /// <summary>
    /// Frees both held nodes but leaves moveNodeList as it is; a pending starting-node coroutine
    /// sees isActive false and stops.
    /// </summary>
    public void Disable()
    {
        isActive = false;
        UnblockCurrentNode();
        UnblockPreviousNode();
    }

    private void RequestMoveState(MoveState newMoveState)
    {
        requestedMoveStates.Add(newMoveState);
    }
    /// <summary>
    /// Resolves the frame's requests by priority: Climb over Walk over anything else. For example,
    /// {Idle, Walk} yields Walk, and a ClimbIdle request alone yields Idle.
    /// </summary>
    private void UpdateMoveState()
    {
        //convert request into actual animation state
        if (animator && animator.isActiveAndEnabled)
        {
            if (requestedMoveStates.Count > 0)
            {
                if (requestedMoveStates.Contains(MoveState.Climb))
                {
                    animator.SetInteger(Constants.MOVEMENT_ANIMATION_VAR_STATE, (int)MoveState.Climb);
                }
                else if (requestedMoveStates.Contains(MoveState.Walk))
                {
                    animator.SetInteger(Constants.MOVEMENT_ANIMATION_VAR_STATE, (int)MoveState.Walk);
                }
                else
                {
                    animator.SetInteger(Constants.MOVEMENT_ANIMATION_VAR_STATE, (int)MoveState.Idle);
                }
            }
            else
            {
                animator.SetInteger(Constants.MOVEMENT_ANIMATION_VAR_STATE, (int)MoveState.Idle);
            }
        }

    }
    /// <summary>
    /// A null target, or one blocked by anything, clears the path. If the search finds nothing, the
    /// existing moveNodeList is left untouched.
    /// </summary>
    public void ActivateEndNode(PathfindingNode newEndNode)
    {
        if (newEndNode != null && newEndNode.BlockedBy == null)
        {
            pathfinding.EndNode = newEndNode;
            FindPath();
            if (NewPathFound())
            {
                SavePath();
            }
        }
        else
        {
            ClearPath();
        }
    }
    void Update()
    {
        // Requests only describe the current frame, so last frame's Walk or Climb must not linger.
        requestedMoveStates.Clear();
        if (FollowingPath() && IsCurrentCubeReady() && !lockController.IsLocked)
        {
            Move();

            // The path just ran out, so the character is snapped onto the node. A Walk request
            // from MoveToCurrentNode this frame still wins in UpdateMoveState.
            if (moveNodeList.Count == 0)
            {
                RequestMoveState(MoveState.Idle);
                transform.position = currentNode.transform.position;
            }
            //there was a blockage. don't continue
            else if (pathBlocked)
            {
                RequestMoveState(MoveState.Idle);
                transform.position = currentNode.transform.position;
            }
        }
        else
        {
            RequestMoveState(MoveState.Idle);
            // While standing, only the current node should stay blocked, so the node left behind
            // is released.
            UnblockPreviousNode();
        }

        UpdateMoveState();
    }

    //end builtin methods
    //begin custom methods

    public void UnblockCurrentNode()
    {
        if (currentNode != null)
        {
            currentNode.UnblockNode(transform);
        }
    }

    private void UnblockPreviousNode()
    {
        if (previousNode != null)
        {
            previousNode.UnblockNode(transform);
        }
    }

    /// <summary>
    /// Snaps back onto the current node and drops both this list and Pathfinding's state.
    /// Pathfinding.ClearPath also nulls its start and end, so later searches depend on FindPath
    /// finding the start again from the nearest node.
    /// </summary>
    public void ClearPath()
    {
        if (currentNode != null)
        {
            transform.position = currentNode.transform.position;
        }


        UnblockPreviousNode();
        startingTransform = null;
        moveNodeList.Clear();

        if (pathfinding != null)
        {
            pathfinding.ClearPath();
        }

        pathBlocked = false;
        pathBlockedBy = null;
    }

    public void FindPath()
    {
        pathfinding.FindPath();
    }

    public bool NewPathFound()
    {
        if (pathfinding != null)
        {
            return pathfinding.PathFound;
        }
        return false;
    }

    public bool FollowingPath()
    {
        return moveNodeList.Count > 0;
    }

    public void SavePath()
    {
        // Cleared first so that every early return below leaves the mover with no path.
        moveNodeList.Clear();

        if (!pathfinding.PathFound || pathfinding.PathList.Count == 0)
        {
            return;
        }

        if (PathValidationCallback != null)
        {
            if (!PathValidationCallback(pathfinding.PathList))
            {
                return;
            }
        }

        // Remembered so CheckNodeArrivalAndUpdatePath can tell if the character has drifted from
        // the search's start.
        startingTransform = pathfinding.StartNode.transform;
        for (int i = 0; i < pathfinding.PathList.Count; i++)
        {
            moveNodeList.Add(pathfinding.PathList[i]);
        }
    }

    private void VisualizePath()
    {
    }

    IEnumerator FindStartingPathfindingNode()
    {
        // After the delay isActive is checked again, because Disable may have been called while
        // waiting.
        yield return new WaitForSeconds(Constants.CUBE_STARTING_PF_DELAY);
        if (!isActive)
        {
            yield break;
        }
        //initialize next node to closest pathfinding node
        pathfinding.SetStartingNode(Constants.PATHFINDING_PLAYER_FIND_START_DISTANCE);

        if (pathfinding.StartNode)
        {
            SetStartStopPathfindingNode(pathfinding.StartNode, transform.rotation, true);
        }
    }

    /// <summary>
    /// Teleports the character onto a node. It clears the path, releases both held nodes, and moves
    /// its player count from the old cube's rotation control to the new one. It then reparents to
    /// the node's surface, blocks the node, and makes it both start and end for Pathfinding. The
    /// final rotation is the given one only when startingRotation is true, otherwise the node's.
    /// </summary>
    public void SetStartStopPathfindingNode(PathfindingNode targetPathfindingNode, Quaternion targetRotation, bool startingRotation = false)
    {
        moveNodeList.Clear();

        UnblockCurrentNode();
        UnblockPreviousNode();

        currentNode = targetPathfindingNode;
        previousNode = null;
        timeSinceLastNode = 0;
        if (cubeRotationControl != null)
        {
            // Decrementing the old cube before incrementing the new one keeps each cube's count of
            // players balanced.
            cubeRotationControl.DecrementPlayer();
        }
        cubeRotationControl = currentNode.GetCubeRotationControl();
        cubeRotationControl.IncrementPlayer();
        transform.parent = currentNode.GetParentSurfaceTransform();
        transform.position = currentNode.transform.position;
        transform.localScale = Vector3.one; // safe to assume 1, since nodes do not have cubes for parents
        transform.rotation = targetRotation;
        currentNode.BlockNode(transform);

        pathfinding.StartNode = currentNode;
        pathfinding.EndNode = currentNode;

        startingTransform = pathfinding.StartNode.transform;

        if (startingRotation)
        {
            transform.rotation = targetRotation;
        }
        else
        {
            transform.rotation = currentNode.transform.rotation;
        }
    }
    void MoveDebug()
    {
    }

    #region Move subroutines
    /// <summary>
    /// With no current node the cube counts as ready, so Update is not held back.
    /// </summary>
    private bool IsCurrentCubeReady()
    {
        return currentNode != null ? !currentNode.IsParentCubeRotating && currentNode.IsParentFaceUp : true;
    }

    /// <summary>
    /// Returns false when already on nextNode. Otherwise it frees the node two steps back, shifts
    /// current into previous, and blocks the new node, so the character holds two nodes during a
    /// step. The timer restarts at one frame's time.
    /// </summary>
    private bool CheckAndMoveToNextNode(PathfindingNode nextNode)
    {
        if (currentNode != nextNode)
        {
            UnblockPreviousNode();
            previousNode = currentNode;
            currentNode = nextNode;
            timeSinceLastNode = Time.deltaTime;
            currentNode.BlockNode(transform);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Parenting to the node's surface makes the character ride along when that cube rotates; the
    /// player counts move with it.
    /// </summary>
    private void CheckAndReparentToSurface()
    {
        if(transform.parent != currentNode.GetParentSurfaceTransform())
        {
            transform.parent = currentNode.GetParentSurfaceTransform();
            if (cubeRotationControl != null)
            {
                cubeRotationControl.DecrementPlayer();
            }
            cubeRotationControl = currentNode.GetCubeRotationControl();
            cubeRotationControl.IncrementPlayer();
        }
    }

    /// <summary>
    /// Only the character the camera follows can flip the world. Stepping from a face whose up is
    /// +Y onto one whose up is +X gives a dot product of 0; that flips the world if the dot product
    /// is below the threshold.
    /// </summary>
    private void CheckAndRotateWorld()
    {
        if (previousNode != null && cameraManager.ActiveTransform == transform) //rotate world
        {
            var previousToNextAngle = Vector3.Dot(previousNode.transform.up, currentNode.transform.up);
            if (previousToNextAngle < Constants.WORLD_ROTATE_DOT_THRESHOLD)
            {
                worldFlip.StartRotatingWorld(currentNode.transform.rotation);
            }
        }
    }

    /// <summary>
    /// On a ladder it requests Climb and turns toward the node's rotation. Otherwise the heading is
    /// flattened onto the surface by zeroing the component along an axis-aligned up vector, so the
    /// character turns only within that plane. Each turn covers turnRate of the remaining angle per
    /// frame.
    /// </summary>
    private void FaceForCurrentNode()
    {
        if (currentNode != null)
        {
            if (currentNode.isLadder)
            {
                RequestMoveState(MoveState.Climb);
                transform.rotation = Quaternion.Slerp(transform.rotation, currentNode.transform.rotation, turnRate);
            }
            else
            {
                Vector3 moveVector = (currentNode.transform.position - transform.position).normalized;
                if (Mathf.Abs(currentNode.transform.up.x) >= 0.99f)
                {
                    moveVector.x = 0;
                }
                else if (Mathf.Abs(currentNode.transform.up.y) >= 0.99f)
                {
                    moveVector.y = 0;
                }
                else if (Mathf.Abs(currentNode.transform.up.z) >= 0.99f)
                {
                    moveVector.z = 0;
                }
                if (moveVector != Vector3.zero)
                {
                    Quaternion targetRotation = Quaternion.LookRotation(moveVector, currentNode.transform.up);
                    transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, turnRate);
                }
            }
        }
    }

    /// <summary>
    /// Needs a previous node to lerp from. For example, with a moveRate of 0.5, after 0.25 s the
    /// character is halfway and after 0.5 s or more it is on the node.
    /// </summary>
    private void MoveToCurrentNode()
    {
        if (currentNode.IsParentFaceUp && previousNode != null)
        {
            float amountTraveled = Mathf.Clamp01(timeSinceLastNode / moveRate);

            transform.position = Vector3.Lerp(
                previousNode.transform.position,
                currentNode.transform.position,
                amountTraveled);

            RequestMoveState(MoveState.Walk);
        }
    }

    /// <summary>
    /// The node is dropped from the list only once the position matches it, which with the clamped
    /// lerp happens after moveRate seconds.
    /// </summary>
    private void CheckNodeArrivalAndUpdatePath()
    {
        //arrived at node
        if (DIGUtil.AreVectorsEqual(transform.position, currentNode.transform.position))
        {
            moveNodeList.Remove(currentNode);
            if (moveNodeList.Count == 0)
            {
                transform.position = currentNode.transform.position;
            }
            // The position of the player from when the path found to now can differ. Currently the onlyl place
            // this is important is from our Edge level, where the player can repeatedly move between the blocks.
            //Because the path is searching from their actual position, if it's different, we need to recalculate
            // and save the new path. (perhaps more refactoring is approriate here, e.g. LogicalPosition)
            else if (!DIGUtil.AreVectorsEqual(transform.position, startingTransform.position))
            {
                // SavePath replaces the list, and a rejected or empty result stops the movement.
                FindPath();
                SavePath();
            }
        }
    }

    #endregion

    private void Move()
    {
        // Recomputed every frame, so a blockage clears as soon as the blocker leaves.
        pathBlocked = false;
        timeSinceLastNode += Time.deltaTime;
        if (moveNodeList.Count > 0)
        {
            // The last entry is the next step, because the list runs from the end node back toward
            // the start.
            PathfindingNode nextNode = moveNodeList[moveNodeList.Count - 1];
            pathBlockedBy = nextNode.BlockedBy;
            // If either cube is rotating or the next cube is not face up, the path is abandoned;
            // when there is no previous node, movement carries on anyway.
            if (nextNode.IsParentCubeRotating || !nextNode.IsParentFaceUp ||
                (currentNode != null && currentNode.IsParentCubeRotating))
            {
                if(previousNode != null)
                {
                    nextNode = previousNode;
                    ClearPath();
                    return;
                }
            }
            // A node blocked by this same transform is still enterable, for example the current
            // node it already holds.
            if (pathBlockedBy == null || pathBlockedBy == transform)
            {
                var movedToNextNode = CheckAndMoveToNextNode(nextNode); //might not have moved because of blockage
                var distance = DIGUtil.DistanceSquared(transform.position, currentNode.transform.position);
                // A next node farther than the allowed squared distance aborts the path, and the
                // character steps back onto the node it came from.
                if (distance > Constants.PATHFINDING_PLAYER_MAX_MOVE_DISTANCE_SQ)
                {
                    ClearPath();
                    CheckAndMoveToNextNode(previousNode);
                }
                else
                {
                    CheckAndReparentToSurface();
                    if (movedToNextNode)
                    {
                        CheckAndRotateWorld();
                    }
                    FaceForCurrentNode();
                    // Reparenting can change the inherited scale, so it is reset after each move
                    // step.
                    transform.localScale = Vector3.one; // safe to assume 1, since nodes do not have cubes for parents

                    MoveToCurrentNode();
                    CheckNodeArrivalAndUpdatePath();
                }
            }
            else
            {
                // The path is kept; Update idles until the blocker is gone and then resumes.
                pathBlocked = true;
            }
        }
    }
}
