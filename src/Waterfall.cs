/*
 * Draws a waterfall as a three-point LineRenderer that pours straight down from a spout just
 * behind and below this transform, grows toward the first layer-10 collider beneath it, and plays
 * a spray at the top and, once it lands, at the base. A nested state machine with Falling,
 * Grounded and Inactive states decides what runs. Active states show the line and start a
 * per-frame coroutine that re-casts for ground and restarts the grow animation whenever the
 * landing point moves. Inactive hides the line and stops every coroutine. Transitions are
 * re-checked when the cube changes, when the parent face goes up or down, while the lock
 * controller is locked, and when the grow animation finishes.
 */
using UnityEngine;

public class Waterfall : MonoBehaviour, ICheckConfig {

    private static readonly WaitForSeconds WAIT_FOR_UPDATE = new WaitForSeconds(0.1f);
    public const float WATERFALL_MAX_FALL_DISTANCE = 300f;

    /// <summary>
    /// Units per second the tip advances in RunWaterfall; it must be above zero or the grow loop
    /// never reaches its end point.
    /// </summary>
    public float fallSpeed;

    private LockController lockController;
    private FaceFader parentFaceFader;
    private CubeRotationControl rotationControl;

    private LineRenderer waterRenderer;
    private Transform baseTransform;
    private ParticleSystem topParticles;
    private ParticleSystem baseParticles;


    private Vector3 fallPos;
    private Vector3 fallEndPos;
    /// <summary>
    /// Result of the latest ground raycast; copied into isGrounded only once the grow animation
    /// reaches the end point.
    /// </summary>
    private bool hasGround;

    /// <summary>
    /// Drives the Falling/Grounded choice; cleared each time the landing point moves.
    /// </summary>
    private bool isGrounded;

    private Coroutine runWaterfallCR;
    /// <summary>
    /// The running base and poll loops, kept before they start so that a stop from within their
    /// first step finds them.
    /// </summary>
    private System.Collections.IEnumerator updateWaterfallBaseCR;
    private System.Collections.IEnumerator updateWaterfallStateCR;
    private WaterfallFSM waterfallFSM;

    private const float WATERFALL_BLOCKED_RAYCAST_DISTANCE_FORWARD = 2f;
    private const float WATERFALL_BLOCKED_RAYCAST_SINK_DEPTH = 0.25f;
    private const string TOP_SPRAY = "TopSpray";
    private const string BOTTOM_SPRAY_TRANSFORM = "Bottom";
    private const float MIN_WATERFALL_LENGTH = 10f;

    /// <summary>
    /// Last landing point the base coroutine reacted to; a zero value makes the next poll see a
    /// change and restart the animation.
    /// </summary>
    private Vector3 oldEndPos = Vector3.zero;

    /// <summary>
    /// Only y and z are used: the spout sits 0.1 units below and 0.1 units behind the transform,
    /// along its own axes.
    /// </summary>
    private readonly Vector3 CAST_OFFSET = new Vector3(0.0f, -0.1f, -0.1f);



    #region Initialization

    private void Awake() {
        Transform cube = transform.Find("Cube");
        if (cube) {
            cube.gameObject.SetActive(false);
        }
        rotationControl = DIGUtil.FindParentWithTag(transform, "Cube").GetComponent<CubeRotationControl>();

        waterRenderer = GetComponent<LineRenderer>();
        // Point 0 is left as set on the component, point 1 is set once in OnEnable, and point 2
        // follows the falling tip.
        waterRenderer.positionCount = 3;
        Transform topTransform = transform.Find(TOP_SPRAY);
        if (topTransform) {
            topParticles = topTransform.GetComponent<ParticleSystem>();
        }
        baseTransform = transform.Find(BOTTOM_SPRAY_TRANSFORM);
        if (baseTransform != null) {
            baseParticles = baseTransform.GetComponentInChildren<ParticleSystem>();
        }
        lockController = ElterenUtil.GetLockController();
        SetParentFaceFader();
        // Must come last: the constructor enters Inactive, which uses the renderer, both particle
        // systems and the base transform fetched above.
        waterfallFSM = new WaterfallFSM(this);
    }

    private void OnEnable() {
        if (rotationControl != null) {
            rotationControl.OnCubeChanged += waterfallFSM.CheckState;
        }
        if (parentFaceFader != null) {
            parentFaceFader.OnIsUp += Activate;
            parentFaceFader.OnIsDown += Deactivate;
        }

        // To test for at runtime being too long
        Transform parentTransform = transform.parent;

        // Point 1 is computed while parented under the cube's rotation root with unit local scale,
        // so its local value is measured against that root's scale rather than the original
        // parent's.
        transform.parent = rotationControl.transform;
        transform.localScale = Vector3.one;
        waterRenderer.SetPosition(1, transform.InverseTransformPoint(GetCastPosition()));
        transform.parent = parentTransform;
        transform.localScale = Vector3.one;

        // A first segment reaching more than one local unit downward is only logged, not
        // corrected.
        if (waterRenderer.GetPosition(1).y < -1) {
            DIGUtil.LogWarning($"Waterfall: First segment is too long. Scale:{transform.localScale} Parent Scale:{transform.parent.localScale} Inv:{transform.InverseTransformPoint(GetCastPosition())}", waterRenderer.transform);
        }

        // CheckState may move Inactive into an active state; RestartState then re-runs exit and
        // enter on the current state, which restarts the base coroutine that OnDisable stopped
        // even when no transition happened.
        waterfallFSM.CheckState();
        waterfallFSM.RestartState();
    }

    private void OnDisable() {
        StopAllCoroutines();
        runWaterfallCR = null;
        if (rotationControl != null) {
            rotationControl.OnCubeChanged -= waterfallFSM.CheckState;
        }

        if (parentFaceFader != null) {
            parentFaceFader.OnIsUp -= Activate;
            parentFaceFader.OnIsDown -= Deactivate;
        }
    }

    #endregion

    #region From Interface
    /// <summary>
    /// Both checks are empty, so implementing ICheckConfig adds no validation here.
    /// </summary>
    public void CheckConfigAtLevelSave() { }

    public void CheckConfigAtRunTime() { }
    #endregion

    /// <summary>
    /// World-space spout position. Example: at the origin with forward +z and up +y this gives (0,
    /// -0.1, -0.1); transform scale does not change the offset.
    /// </summary>
    private Vector3 GetCastPosition() {
        return transform.position + transform.forward * CAST_OFFSET.z + transform.up * CAST_OFFSET.y;
    }

    #region Setup

    /// <summary>
    /// Prefers the nearest ancestor named Terrain, falling back to Object; with neither,
    /// parentFaceFader stays null, no face events are hooked and the state checks count the
    /// face as up.
    /// </summary>
    private void SetParentFaceFader() {
        Transform parentTransform = DIGUtil.FindParentWithName(transform, "Terrain");
        if (parentTransform == null) {
            parentTransform = DIGUtil.FindParentWithName(transform, "Object");
        }
        if (parentTransform != null) {
            parentFaceFader = parentTransform.GetComponent<FaceFader>();
        }
    }
    #endregion

    #region Event Response

    /// <summary>
    /// This is the only place the poll loop is started.
    /// </summary>
    private void Activate() {
        waterfallFSM.CheckState();
        updateWaterfallStateCR = UpdateWaterfallState();
        StartCoroutine(updateWaterfallStateCR);
    }

    private void Deactivate() {
        waterfallFSM.CheckState();
        if (updateWaterfallStateCR != null) {
            StopCoroutine(updateWaterfallStateCR);
        }
    }

    #endregion

    #region Update

    /// <summary>
    /// Runs while the object is active. CheckState is called only while the lock controller is
    /// locked. WaterfallFSM.Update discards the state the current state returns, so transitions in
    /// this loop come only from that CheckState.
    /// </summary>
    private System.Collections.IEnumerator UpdateWaterfallState() {
        while (gameObject.activeSelf) {
            if (lockController.IsLocked) {
                waterfallFSM.CheckState();
            }

            waterfallFSM.Update();
            yield return WAIT_FOR_UPDATE;
        }
    }

    /// <summary>
    /// Entering Inactive lands here. StopAllCoroutines ends the grow animation, the base coroutine
    /// and the poll loop together, and fallPos collapses to the spout so the next activation grows
    /// the water from zero length.
    /// </summary>
    private void StopWaterfall() {
        if (runWaterfallCR != null) {
            StopCoroutine(runWaterfallCR);
        }

        topParticles.Stop();
        baseParticles.Stop();
        StopAllCoroutines();


        // isGrounded is not reset, so a waterfall that was grounded re-enters as Grounded; the
        // first base poll then sees a new end point, clears isGrounded and drops back to Falling.
        oldEndPos = Vector3.zero;

        Vector3 newFallPos = GetCastPosition();
        baseTransform.position = newFallPos;
        fallPos = newFallPos;

        SetLineRendererFallPosition(fallPos);
    }

    private void StartWaterfallBaseUpdate() {
        updateWaterfallBaseCR = UpdateWaterfallBaseCR();
        StartCoroutine(updateWaterfallBaseCR);
    }
    private void StopWaterfallBaseUpdate() {
        if (updateWaterfallBaseCR != null) {
            StopCoroutine(updateWaterfallBaseCR);
        }
    }

    /// <summary>
    /// Each frame the ground is re-cast. When the landing point differs from the one last acted on,
    /// RunWaterfall restarts from the current tip and the state is re-checked; Grounded falls back
    /// to Falling because isGrounded was cleared.
    /// </summary>
    private System.Collections.IEnumerator UpdateWaterfallBaseCR() {
        while (gameObject.activeSelf) {
            fallEndPos = GetWaterfallBase(out hasGround);
            if (oldEndPos != fallEndPos) {
                if (runWaterfallCR != null) {
                    StopCoroutine(runWaterfallCR);
                }

                isGrounded = false;
                runWaterfallCR = StartCoroutine(RunWaterfall());
                oldEndPos = fallEndPos;

                waterfallFSM.CheckState();
            }

            baseTransform.position = fallPos;
            ScaleWaterfallEnd();
            yield return null;
        }
    }

    /// <summary>
    /// Casts along -up from the spout for up to 300 units, against layer 10 only (mask 1024).
    /// Example: spout at (0,5,0), up +y, floor at y=0 gives (0,0,0) and true; with no hit it gives
    /// (0,-295,0) and false.
    /// </summary>
    private Vector3 GetWaterfallBase(out bool grounded) {
        RaycastHit hit;
        float fallDistance = WATERFALL_MAX_FALL_DISTANCE;
        Vector3 sprayPos = GetCastPosition();
        if (Physics.Raycast(sprayPos, -transform.up, out hit, fallDistance, Constants.LAYER_MASK_MOVEMENT)) {
            grounded = true;
            return hit.point;
        }
        else {
            grounded = false;
            return sprayPos + -transform.up * fallDistance;
        }
    }

    private System.Collections.IEnumerator RunWaterfall() {
        Vector3 startPos = GetCastPosition();
        float currDistSquared = DIGUtil.DistanceSquared(startPos, fallPos);
        float endDistSquared = DIGUtil.DistanceSquared(startPos, fallEndPos);

        // Keeps the tip's current length but puts it back on the present down line, so a tip left
        // along an older down direction is realigned before growing.
        float currentMagnitude = (fallPos - startPos).magnitude;
        fallPos = startPos + -transform.up * currentMagnitude;

        // If the new end is nearer than the tip, the loop is skipped and the tip snaps to it.
        // Example: fallSpeed 30 at 60 frames per second moves 0.5 units a frame, so a 10-unit drop
        // takes about 20 frames.
        if (currDistSquared < endDistSquared) {
            while (currDistSquared < endDistSquared) {
                fallPos += -transform.up * fallSpeed * Time.deltaTime;
                currDistSquared = DIGUtil.DistanceSquared(startPos, fallPos);
                // Re-read every frame because the base coroutine writes fallEndPos.
                endDistSquared = DIGUtil.DistanceSquared(startPos, fallEndPos);
                SetLineRendererFallPosition(fallPos);
                yield return null;
            }
        }

        // The snap removes any overshoot from the last step; only now does isGrounded take the
        // raycast result, letting CheckState move Falling to Grounded.
        fallPos = fallEndPos;
        isGrounded = hasGround;

        SetLineRendererFallPosition(fallPos);
        waterfallFSM.CheckState();
    }

    /// <summary>
    /// Changes only the drawn end, never fallPos or the base spray. Example: grounded with the
    /// floor 4 units below, the line is drawn 10 units down while the base spray stays at 4.
    /// </summary>
    private void ScaleWaterfallEnd() {
        Vector3 worldEnd = fallPos;

        if (Vector3.Distance(GetCastPosition(), fallPos) < MIN_WATERFALL_LENGTH && isGrounded) {
            worldEnd = GetCastPosition() + -transform.up * MIN_WATERFALL_LENGTH;
        }

        SetLineRendererFallPosition(worldEnd);
    }

    /// <summary>
    /// Starts 0.25 below and 0.25 in front of the spout and casts 2 units backward against layer
    /// 10, collecting every collider crossed. One hit is not enough; two or more count as blocked,
    /// which every state treats as Inactive.
    /// </summary>
    private bool BlockedByCube() {
        Vector3 startPoint = GetCastPosition() + WATERFALL_BLOCKED_RAYCAST_SINK_DEPTH * -transform.up + WATERFALL_BLOCKED_RAYCAST_SINK_DEPTH * transform.forward;

        RaycastHit[] hits = Physics.RaycastAll(startPoint, -transform.forward, WATERFALL_BLOCKED_RAYCAST_DISTANCE_FORWARD, Constants.LAYER_MASK_MOVEMENT);

        if (hits.Length >= 2) {
            return true;
        }

        return false;
    }
    #endregion
    
    /// <summary>
    /// Stores a world point as point 2 in this transform's local space.
    /// </summary>
    private void SetLineRendererFallPosition(Vector3 worldFallPos) {
        waterRenderer.SetPosition(2, transform.InverseTransformPoint(worldFallPos));
    }

    #region Water Fall FSM
    /// <summary>
    /// States are shared static instances that keep no data, so one set serves every waterfall and
    /// each call is handed the waterfall to act on.
    /// </summary>
    private class WaterfallFSM {

        /// <summary>
        /// None (-1) means no change; the rest index into states, so their order must match the
        /// array.
        /// </summary>
        public enum WaterfallStates {
            None = -1,
            Falling,
            Grounded,
            Inactive,
        }

        private static WaterfallState[] states = new WaterfallState[] {
            new WaterfallFallingState(),
            new WaterfallGroundedState(),
            new WaterfallInactiveState()
        };

        public WaterfallStates currentStateEnum;
        WaterfallState currentState;

        private Waterfall waterfall;

        public WaterfallFSM(Waterfall waterfall) {
            this.waterfall = waterfall;
            ChangeState(WaterfallStates.Inactive);
        }

        public void Update() {
            if (currentState == null) {
                return;
            }

            currentState.Update(waterfall);
        }

        public void CheckState() {
            if (currentState == null) {
                return;
            }

            ChangeState(currentState.CheckChangeState(waterfall));
        }

        /// <summary>
        /// None, or the state already current, is ignored, so OnEnter never runs twice in a row for
        /// one state.
        /// </summary>
        private void ChangeState(WaterfallStates stateIndex) {
            if (stateIndex == WaterfallStates.None) {
                return;
            }

            int index = (int)stateIndex;
            WaterfallState tmpState = states[index];
            // If we don't have any new information, return.
            if (tmpState == null || tmpState == currentState) {
                return;
            }

            currentStateEnum = stateIndex;

            if (currentState != null) {
                currentState.OnExit(waterfall);
            }

            currentState = tmpState;
            currentState.OnEnter(waterfall);

        }

        public void RestartState() {
            if (currentState == null) {
                return;
            }

            currentState.Restart(waterfall);
        }
    }

    private abstract class WaterfallState {
        public virtual void Restart(Waterfall waterfall) {
            OnExit(waterfall);
            OnEnter(waterfall);
        }
        public abstract void OnEnter(Waterfall waterfall);
        public abstract WaterfallFSM.WaterfallStates Update(Waterfall waterfall);
        public abstract WaterfallFSM.WaterfallStates CheckChangeState(Waterfall waterfall);
        public abstract void OnExit(Waterfall waterfall);

    }

    private abstract class WaterfallActiveState : WaterfallState {

        public override void OnEnter(Waterfall waterfall) {
            waterfall.waterRenderer.enabled = true;
            waterfall.StartWaterfallBaseUpdate();
        }
        public override WaterfallFSM.WaterfallStates Update(Waterfall waterfall) {
            return CheckChangeState(waterfall);
        }
        public override void OnExit(Waterfall waterfall) {
            waterfall.StopWaterfallBaseUpdate();
        }
    }

    private class WaterfallFallingState : WaterfallActiveState {
        public override void OnEnter(Waterfall waterfall) {
            base.OnEnter(waterfall);
            waterfall.topParticles.Play();
            waterfall.baseParticles.Stop();
        }

        public override WaterfallFSM.WaterfallStates Update(Waterfall waterfall) {
            return base.Update(waterfall);
        }

        public override WaterfallFSM.WaterfallStates CheckChangeState(Waterfall waterfall) {
            // Inactive takes priority: a disabled object, a blocked spout or a face not up all
            // turn the water off.
            if (!waterfall.gameObject.activeSelf || waterfall.BlockedByCube() || (waterfall.parentFaceFader != null && !waterfall.parentFaceFader.IsFaceUp)) {
                return WaterfallFSM.WaterfallStates.Inactive;
            }

            if (waterfall.isGrounded) {
                return WaterfallFSM.WaterfallStates.Grounded;
            }

            return WaterfallFSM.WaterfallStates.None;
        }

        public override void OnExit(Waterfall waterfall) {
            base.OnExit(waterfall);
        }

    }

    private class WaterfallGroundedState : WaterfallActiveState {
        public override void OnEnter(Waterfall waterfall) {
            base.OnEnter(waterfall);
            waterfall.topParticles.Play();
            waterfall.baseParticles.Play();
            // Applies the minimum drawn length at once instead of waiting for the next base poll.
            waterfall.ScaleWaterfallEnd();
        }

        public override WaterfallFSM.WaterfallStates Update(Waterfall waterfall) {
            return base.Update(waterfall);
        }

        public override WaterfallFSM.WaterfallStates CheckChangeState(Waterfall waterfall) {
            if (!waterfall.gameObject.activeSelf || waterfall.BlockedByCube() || (waterfall.parentFaceFader != null && !waterfall.parentFaceFader.IsFaceUp)) {
                return WaterfallFSM.WaterfallStates.Inactive;
            }

            if (!waterfall.isGrounded) {
                return WaterfallFSM.WaterfallStates.Falling;
            }

            return WaterfallFSM.WaterfallStates.None;
        }

        public override void OnExit(Waterfall waterfall) {
            base.OnExit(waterfall);
        }
    }

    private class WaterfallInactiveState : WaterfallState {
        public override void OnEnter(Waterfall waterfall) {
            waterfall.waterRenderer.enabled = false;
            waterfall.StopWaterfall();
        }

        public override WaterfallFSM.WaterfallStates Update(Waterfall waterfall) {
            return CheckChangeState(waterfall);
        }

        public override WaterfallFSM.WaterfallStates CheckChangeState(Waterfall waterfall) {
            // Only when all three conditions clear is the kept isGrounded used to choose Grounded
            // or Falling.
            if (waterfall.gameObject.activeSelf && !waterfall.BlockedByCube() && (waterfall.parentFaceFader == null || waterfall.parentFaceFader.IsFaceUp)) {
                if (waterfall.isGrounded) {
                    return WaterfallFSM.WaterfallStates.Grounded;
                }
                return WaterfallFSM.WaterfallStates.Falling;
            }
            return WaterfallFSM.WaterfallStates.None;
        }

        public override void OnExit(Waterfall waterfall) {
        }
    }
    #endregion
}
