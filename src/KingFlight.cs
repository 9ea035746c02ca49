/*
 * Flies the child "Griffon" transform in a circle around this object and, on request, runs a
 * two-leg swoop before returning to the circle. Update picks one step per frame from moveState:
 * circle rotation, the inbound lerp from origin to target, or the outbound lerp from target to
 * exit. SwoopAt locks the shared lock controller, saves the circle pose and starts the inbound
 * leg. The lock is released, and the saved pose restored, only when the outbound leg completes.
 * SwoopAt relies on Start having found the king and created the smoke emitter.
 */
using UnityEngine;

public class KingFlight : MonoBehaviour, ICheckConfig
{
    private enum MoveState { Circle, SwoopIn, SwoopOut }
    /// <summary>
    /// Hashed once so each SetBool call skips hashing the parameter name.
    /// </summary>
    private readonly int DIVING_ANIMATION_HASH = UnityEngine.Animator.StringToHash("Diving");

    public ParticleSystem smokeEffect;

    // Circle flight settings
    [Range(5f, 500f)]
    public float flightRadius = 100f;
    // Degrees per frame at 60 frames a second
    [Range(0.1f, 3f)]
    public float flightSpeed = 0.6f;

    // Swoop settings
    [Range(0.1f, 3f)]
    public float swoopDuration = 1f;

    // Smoke emitter
    private ParticleSystem smokeEmitter; 
    // Flying king
    private Transform king;
    private MoveState moveState;
    // Swoop attack variables
    private float currentSwoopDuration;
    private Vector3 swoopTarget;
    private Vector3 swoopOrigin;
    private Vector3 swoopExit;
    // Saved Circle settings
    private Vector3 circlePosition;
    private Quaternion circleRotation;
    // Animation variables
    private Animator animator;
    private Transform worldUpTransform;
    // Level locking
    private LockController lockController;

    private void Start ()
    {
        king = transform.Find("Griffon");
        // Starts the king flightRadius units along +x from this object's centre, which fixes the
        // circle's radius; for example, centre (0, 10, 0) with radius 100 gives (100, 10, 0).
        king.position = new Vector3(transform.position.x + flightRadius, transform.position.y, transform.position.z);
        worldUpTransform = GameObject.Find("World Up").transform;

        animator = GetComponentInChildren<Animator>();

        // Create and stop smoke emitter
        smokeEmitter = Instantiate(smokeEffect, Vector3.zero, Random.rotation);
        smokeEmitter.transform.SetParent(transform);
        smokeEmitter.Stop();

        lockController = ElterenUtil.GetLockController();
    }

    public void CheckConfigAtLevelSave()
    {
        if(smokeEffect == null)
        {
            Debug.LogError("King: " + DIGUtil.GetHierarchyPath(transform) + " - smokeEffect prefab needs to be set in the inspector", this);
        }
    }

    public void CheckConfigAtRunTime()
    {
        if (king == null)
        {
            Debug.LogError("King: " + DIGUtil.GetHierarchyPath(transform) + " - king GameObject needs to be set in inspector", this);
        }

        if (worldUpTransform == null)
        {
            Debug.LogError("King: " + DIGUtil.GetHierarchyPath(transform) + " - Unable to find worldUpTransform", this);
        }
    }

    void Update ()
    {
        if (moveState == MoveState.SwoopIn)
        {
            SwoopKingIn();
        }
        else if (moveState == MoveState.SwoopOut)
        {
            SwoopKingOut();
        }
        else
        {
            RotateKing();
        }
    }

    private void RotateKing()
    {
        // Converts degrees per frame at 60 fps into a frame-rate independent step; 0.6 * 60 = 36
        // degrees per second, so a full lap takes 10 seconds.
        king.RotateAround(transform.position, Vector3.up, flightSpeed * 60f * Time.deltaTime);
    }

    private void SwoopKingIn()
    {
        currentSwoopDuration += Time.deltaTime;
        // Progress can pass 1 on the last frame; Vector3.Lerp clamps t to 1, so with swoopDuration
        // 1 and 1.02 seconds elapsed the king sits exactly on the target.
        float percentProgress = currentSwoopDuration / swoopDuration;
        king.position = Vector3.Lerp(swoopOrigin, swoopTarget, percentProgress);
        king.LookAt(swoopTarget, worldUpTransform.up);
        animator.SetBool(DIVING_ANIMATION_HASH, true);

        if (percentProgress >= 1.0f)
        {
            smokeEmitter.transform.position = swoopTarget;
            smokeEmitter.Play();
            // Resetting the timer lets the outbound leg start from progress 0.
            moveState = MoveState.SwoopOut;
            currentSwoopDuration = 0.0f;
        }
    }

    private void SwoopKingOut()
    {
        currentSwoopDuration += Time.deltaTime;
        float percentProgress = currentSwoopDuration / swoopDuration;
        king.position = Vector3.Lerp(swoopTarget, swoopExit, percentProgress);
        king.LookAt(swoopExit, worldUpTransform.up);
        animator.SetBool(DIVING_ANIMATION_HASH, false);

        if (percentProgress >= 1.0f)
        {
            smokeEmitter.transform.position = swoopExit;
            smokeEmitter.Play();
            moveState = MoveState.Circle;
            currentSwoopDuration = 0.0f;
            // Snaps back to the pose saved in SwoopAt, so circling resumes where it left off, then
            // gives control back.
            king.position = circlePosition;
            king.rotation = circleRotation;
            lockController.Unlock();
        }
    }

    public void SwoopAt(GameObject newSwoopTarget, GameObject newSwoopOrigin, GameObject newSwoopExit)
    {
        lockController.Lock();
        // Saved before the state switch because the swoop legs overwrite king.position and
        // rotation.
        circlePosition = king.position;
        circleRotation = king.rotation;
        currentSwoopDuration = 0.0f;
        moveState = MoveState.SwoopIn;
        swoopTarget = newSwoopTarget.transform.position;
        swoopOrigin = newSwoopOrigin.transform.position;
        swoopExit = newSwoopExit.transform.position;
        smokeEmitter.transform.position = swoopOrigin;
        smokeEmitter.Play();
    }
}
