/*
 * Runs a temporary mirage character that stays hidden, with movement off, until its enter trigger
 * fires. It then appears and, once the exit trigger gives it a waypoint, walks there. Arriving at
 * that waypoint, or getting an exit with no waypoint, hides it, spawns the optional replacement
 * actor, destroys both triggers and removes the mirage once its particles stop. A mirage without
 * an enter trigger appears at Start.
 */
using System.Collections;
using UnityEngine;
using CubeConst;

[SelectionBase]
[RequireComponent(typeof(Movement))]
public class MirageActor : MonoBehaviour, IPathingActor, ICheckConfig
{
    [SerializeField]
    [Tooltip("The trigger that will turn on the mirage")]
    private MirageTrigger enterTrigger;
    [SerializeField]
    [Tooltip("The trigger that will turn off the mirage")]
    private MirageTrigger exitTrigger;
    [SerializeField]
    [Tooltip("The actor that will spawn once the mirage exits")]
    private GameObject newActorGO;

    private bool isActive;
    private SkinnedMeshRenderer meshRenderer;
    private Movement movement;
    private ParticleSystem particles;
    private PathfindingWaypoint targetWaypoint;

    void Awake()
    {
        meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        movement = GetComponent<Movement>();
        particles = GetComponentInChildren<ParticleSystem>();
    }

    /// <summary>
    /// The hidden, disabled state is set before any trigger can call Enter, and before OnEnter runs
    /// for a mirage without an enter trigger.
    /// </summary>
    void Start()
    {
        isActive = false;

        meshRenderer.enabled = false;
        movement.Disable();

        if (enterTrigger != null)
        {
            enterTrigger.Initialize(this, true);
        }
        else
        {
            // Special case for mirages not on beacon.
            OnEnter();
        }

        if (exitTrigger != null)
        {
            exitTrigger.Initialize(this, false);
        }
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

    public void Enter()
    {
        OnEnter();
    }

    /// <summary>
    /// A null target ends the mirage at once; otherwise it walks to the target, and UpdateMovement
    /// ends it on arrival.
    /// </summary>
    public void Exit(PathfindingWaypoint target)
    {
        if (target == null)
        {
            OnExit();
        }
        else
        {
            SetPathTarget(target);
        }
    }

    public void FindPathToWaypoint()
    {
        if (targetWaypoint == null)
        {
            return;
        }

        SetPathTarget(targetWaypoint);
    }

    public void SetPathTarget(PathfindingWaypoint target)
    {
        if (target == null)
        {
            return;
        }

        targetWaypoint = target;
        movement.ActivateEndNode(target.TargetNode);
    }

    public void UpdateMovement()
    {
        // Nothing moves until the mirage is visible and has a target; after OnExit clears
        // isActive, this returns early, so arrival is handled only once.
        if (isActive == false || targetWaypoint == null)
        {
            return;
        }

        if (movement.CurrentNode == targetWaypoint.TargetNode)
        {
            OnExit();
        }

        if (movement.FollowingPath() == false)
        {
            FindPathToWaypoint();
        }
    }

    #region Enter / Exit mirage

    /// <summary>
    /// The isActive check plays the appearance particles only on the first Enter, but rendering and
    /// movement are turned back on every time.
    /// </summary>
    private void OnEnter()
    {
        if (isActive == false)
        {
            isActive = true;
            particles.Play();
        }

        meshRenderer.enabled = true;
        movement.Enable();
    }

    private void OnExit()
    {
        // Clearing isActive stops UpdateMovement from acting in the frames before the object is
        // destroyed.
        if (isActive == true)
        {
            isActive = false;
            particles.Play();
        }
        
        meshRenderer.enabled = false;
        movement.Disable();

        if (newActorGO != null)
        {
            // The replacement is parented to this mirage's parent, so it ends up in the same part
            // of the hierarchy.
            Instantiate(newActorGO, transform.parent);
        }

        if (enterTrigger != null)
        {
            Destroy(enterTrigger.gameObject);
        }

        if (exitTrigger != null)
        {
            Destroy(exitTrigger.gameObject);
        }

        // Wait for the particles to finish, then destroy.
        StartCoroutine(WaitToDestroy());
    }

    /// <summary>
    /// Checks each frame and destroys the mirage only after the particle system has stopped
    /// playing.
    /// </summary>
    private IEnumerator WaitToDestroy()
    {
        while (particles.isPlaying)
        {
            yield return null;
        }

        Destroy(gameObject);
    }

    #endregion
}
