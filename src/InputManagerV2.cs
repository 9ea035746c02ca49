using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Handles player touch input for both player movement and cube rotation
/// </summary>
[RequireComponent(typeof(Movement))]
[SelectionBase]
[DisallowMultipleComponent]
public class InputManagerV2 : MonoBehaviour
{
    private enum InputStates { None, Cleanup, Down, Held, Up };
    private const float SWIPE_DIRECTION_TOLERANCE = 0.7071f;     // 45 Degree direction tolerance

    public bool IsActivePlayer { get; set; }

    public bool IsSwipe { get; private set; }

    public Transform PlayerSurfaceTransform
    {
        get
        {
            Transform playerSurface = playerMovement.CurrentNode.GetTouchColliderTransform();

            if (playerSurface == null || playerMovement.CurrentNode.isLadder)
            {
                playerSurface = playerMovement.CurrentNode.transform;
            }

            return playerSurface;
        }
    }

    private bool IsCubeControlSelected { get { return (selectedCubeRotationControl != null); } }

    private ParticleSystem touchParticles;
    private ParticleSystem.EmissionModule touchParticlesEmission;
    private Material particleMaterial;
    private Movement playerMovement;
    private Camera mainCamera;
    private RaycastHit raycastHit;
    private CubeRotationControl selectedCubeRotationControl;
    private Vector3 selectedNormal;
    private Vector2 startTouchPosition;
    private float inputDuration;
    private float heldDuration;
    private bool isHeld;
    private bool touchConsumed;
    private bool pendingActivation;
    private int activatedFrame;
    private LockController lockController;

    private void Start()
    {
        mainCamera = DIGUtil.GetMainCamera();

        GameObject touchParticlesObject = GameObject.Find("TouchParticles");
        touchParticles = touchParticlesObject.GetComponent<ParticleSystem>();
        touchParticles.transform.localScale = Vector3.one; // AutoScale doesn't work
        touchParticlesEmission = touchParticles.emission;
        touchParticlesEmission.enabled = false;
        particleMaterial = touchParticlesObject.GetComponent<ParticleSystemRenderer>().material;

        playerMovement = gameObject.GetComponent<Movement>();
        lockController = ElterenUtil.GetLockController();
    }

    /// <summary>
    /// Specified to become the player for input in the next Update frame
    /// We delay for Player's Eternal Flame to finish initializing
    /// </summary>
    public void SetActivePlayer()
    {
        pendingActivation = true;
        activatedFrame = Time.frameCount;
    }


    private void Update()
    {
        // Delay and set active player in the next frame
        if (pendingActivation && activatedFrame < Time.frameCount)
        {
            pendingActivation = false;
            IsActivePlayer = true;
        }

        // Ignore input if player is not active
        if (!IsActivePlayer)
        {
            return;
        }

        // Player is not interacting with UI, g'head, proceed with Game Logic
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            // Player has control, process the inputs
            if (!lockController.IsLocked)
            {
                ProcessInputs();
            }
            // Screen focus took control away from player | force finish selected cube
            else if (selectedCubeRotationControl != null && selectedCubeRotationControl.IsFinishing)
            {
                selectedCubeRotationControl = null;
            }
        }
    }

    private void GetPlayerInput(out InputStates state, out Vector2 touchPosition, out int touches)
    {
        // Defaults
        state = InputStates.None;
        touchPosition = Vector2.zero;
        touches = 0;

        // We have touch input, but touch is interacting with UI
        for (int j = 0; j < Input.touchCount; j++)
        {
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(j).fingerId))
            {
                return;
            }
        }

        if (Input.touchCount > 0)
        {
            touches = Input.touchCount;

            Touch touch = Input.GetTouch(0);
            touchPosition = touch.position;
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    state = InputStates.Down;
                    break;
                case TouchPhase.Stationary:
                    state = InputStates.Held;
                    break;
                case TouchPhase.Moved:
                    state = InputStates.Held;
                    break;
                case TouchPhase.Ended:
                    state = InputStates.Up;
                    break;
            }
        }
        // Mouse Fallback (for editor)
        else
        {
            touchPosition = Input.mousePosition;
            if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
            {
                touches = 1;
                if (Input.GetMouseButtonDown(0))
                {
                    state = InputStates.Down;
                }
                else if (Input.GetMouseButton(0))
                {
                    state = InputStates.Held;
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    state = InputStates.Up;
                }
            }
        }

        // We don't have any input and need to cleanup rotation
        if (touches == 0 && IsCubeControlSelected)
        {
            state = InputStates.Cleanup;
        }
    }

    private void ProcessInputs()
    {
        InputStates state;
        Vector2 touchPosition;
        int touches;
        GetPlayerInput(out state, out touchPosition, out touches);

        if (state == InputStates.None)
        {
            return;
        }

        if (touchConsumed && state != InputStates.Down)
        {
            state = InputStates.None;
        }

        // No input cleanup
        if (touches == 0 || state == InputStates.Cleanup)
        {
            // Turn off cube rotation controls - if user Let Go without selecting anything
            FinishRotatingSelectedCube();
        }

        // One finger input
        else if (touches == 1)
        {
            // NOTE: This is a hack around a silly bug where for some reason the state becomes
            //       Held on the first frame (not Down).
            if (state == InputStates.Held && selectedCubeRotationControl == null && !IsSwipe)
            {
                state = InputStates.Down;
            }

            if (state == InputStates.Down)
            {
                inputDuration = 0f;
                heldDuration = 0f;
                isHeld = false;
                IsSwipe = false;
                touchConsumed = false;

                startTouchPosition = touchPosition;             // The "Down" position
                RaycastTouch(startTouchPosition);               // Reset all previous cube selections and raycast walls at "Down" position
                SelectCube();                                   // Grabs the selected cube at "Down" position and retrieve its normal, if wall was hit
            }
            else if (state == InputStates.Held)
            {
                inputDuration += Time.deltaTime;
                SetSwipeState(touchPosition);                   // Checks if we are not swiping and checks if we should be swiping
                SetHoldState();                                 // Checks if we are making note of a hold position or restart tracking if swipe

                // Cube is a live rotation and we're processing the rotation axis to feed it
                if (IsCubeControlSelected)
                {
                    Vector3 rotationAxis = Vector3.zero;
                    Vector2 swipeProgressPosition = Vector2.zero;

                    if (isHeld)
                    {
                        rotationAxis = selectedNormal;
                        swipeProgressPosition = startTouchPosition + Vector2.left * inputDuration * Constants.INPUT_CUBE_SPIN_RATE;             // Sweep the direction left over time
                    }
                    else if (IsSwipe)
                    {
                        rotationAxis = GetRotationAxis(touchPosition);
                        swipeProgressPosition = touchPosition;
                    }

                    RotateCubeOnAxis(rotationAxis, swipeProgressPosition);
                }
            }
            else if (state == InputStates.Up)
            {
                FinishRotatingSelectedCube();

                // Player is tapping with one finger of the screen. NOT HOLDING IN PLACE OR MOVING THROUGH THE AIR
                if (!isHeld && !IsSwipe)
                {
                    HandleTapTouch();
                }
            }
        }
    }

    /// <summary>
    /// Evaluate swipe intentionality based on additional resistance if our current position is different from "Down" 
    /// </summary>
    /// <param name="currentPosition"></param>
    private void SetSwipeState(Vector2 currentPosition)
    {
        // Stubbornly stay in our current state even if we're just slightly swiping for hold detection 
        if (!IsSwipe && Vector2.Distance(currentPosition, startTouchPosition) > Constants.INPUT_SWIPE_DISTANCE_MIN)
        {
            IsSwipe = true;
            isHeld = false;
        }
    }

    private void SetHoldState()
    {
        if (!IsSwipe)
        {
            heldDuration += Time.deltaTime;

            if (!isHeld && heldDuration > Constants.INPUT_HOLD_DURATION)
            {
                inputDuration = 0f;
                isHeld = true;
            }
        }
        else
        {
            heldDuration = 0f;

            if (isHeld)
            {
                isHeld = false;
            }
        }
    }

    private void RaycastTouch(Vector2 currentPosition)
    {
        // Reset previous position
        selectedCubeRotationControl = null;
        selectedNormal = Vector3.zero;

        // Do your raycasts baby!
        Ray ray = mainCamera.ScreenPointToRay(currentPosition);
        Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, Constants.LAYER_MASK_UI_MOVEMENT_PUZZLE, QueryTriggerInteraction.Ignore);
    }

    private void SelectCube()
    {
        if (raycastHit.transform == null)
        {
            return;
        }

        if (raycastHit.collider.transform.gameObject.layer == Constants.LAYER_ID_UI || raycastHit.collider.transform.gameObject.layer == Constants.LAYER_ID_MOVEMENT)
        {
            selectedNormal = raycastHit.normal;
            selectedCubeRotationControl = raycastHit.transform.GetComponent<CubeRotationControl>();

            // ASSUMPTION: If this is a cube face, we really need to move the selected axis a bit to counter the face norm facing OUT
            if (IsCubeControlSelected)
            {
                Transform cubeFaceTransform = DIGUtil.FindParentWithTag(raycastHit.collider.transform, "Cube Face");
                
                if(cubeFaceTransform != null)
                {
                    selectedNormal = cubeFaceTransform.up;
                }
            }
        }
    }

    private RaycastHit SelectSlidePuzzleCube()
    {
        if (raycastHit.transform != null)
        {
            if (raycastHit.transform.gameObject.layer == Constants.LAYER_ID_SLIDE_PUZZLE)
            {
                return raycastHit;
            }
        }
        return new RaycastHit();
    }

    private Vector3 GetRotationAxis(Vector2 currentPosition)
    {
        // Compute plane representing Touch Down point
        Plane touchPlane = new Plane(selectedNormal, selectedCubeRotationControl.transform.position);

        // Compute 3D world space for mouse Down and current position
        Ray startRay = mainCamera.ScreenPointToRay(startTouchPosition);
        Ray currentRay = mainCamera.ScreenPointToRay(currentPosition);

        // Calculate World Space Version of Where the user touched and the current position
        float enter = 0.0f;
        Vector3 touchOrigin = touchPlane.Raycast(startRay, out enter) ? startRay.GetPoint(enter) : Vector3.zero;
        Vector3 touchCurrent = touchPlane.Raycast(currentRay, out enter) ? currentRay.GetPoint(enter) : Vector3.zero;

        // Normalized direction of the touch movement
        Vector3 touchDifferential = (touchCurrent - touchOrigin).normalized;

        // Move in this general direction
        Vector3 rotationAxis = Vector3.zero;
        if (Mathf.Abs(touchDifferential.x) >= SWIPE_DIRECTION_TOLERANCE)
        {
            rotationAxis.x = 1f * Mathf.Sign(touchDifferential.x);
        }
        else if (Mathf.Abs(touchDifferential.y) >= SWIPE_DIRECTION_TOLERANCE)
        {
            rotationAxis.y = 1f * Mathf.Sign(touchDifferential.y);
        }
        else if (Mathf.Abs(touchDifferential.z) >= SWIPE_DIRECTION_TOLERANCE)
        {
            rotationAxis.z = 1f * Mathf.Sign(touchDifferential.z);
        }

        Vector3 swipeAxis = Vector3.Cross(selectedNormal, rotationAxis);    // Combining rotation plane normal and touch direction gets us on-axis for rotation

        return swipeAxis;
    }

    private void RotateCubeOnAxis(Vector3 rotationAxis, Vector2 swipeProgress)
    {
        if(selectedCubeRotationControl == null || rotationAxis == Vector3.zero)
        {
            return;
        }

        // Calc swipe distance
        // Max length of swipe amount
        float swipeDistance = Mathf.Clamp(Vector2.Distance(swipeProgress, startTouchPosition), 0f, Constants.INPUT_CUBE_ROTATION_DISTANCE);
        float percentChange = Mathf.Clamp(swipeDistance / Constants.INPUT_CUBE_ROTATION_DISTANCE, 0f, 1f);

        // Turn off cube rotation controls - if the cube is already finishing its rotation
        if (selectedCubeRotationControl.IsFinishing)
        {
            FinishRotatingSelectedCube();
        }
        else
        {
            selectedCubeRotationControl.RotateOnAxis(rotationAxis, percentChange);
        }
    }

    private void FinishRotatingSelectedCube()
    {
        if (IsCubeControlSelected)
        {
            selectedCubeRotationControl.CompleteRotateCubeLive(false);
        }

        selectedCubeRotationControl = null;
        touchConsumed = true;
    }

    private void HandleTapTouch()
    {
        // Nothing hit through raycast
        if (raycastHit.transform == null)
        {
            return;
        }

        // Slide puzzle cubes take the tap first
        RaycastHit slideCubeHit = SelectSlidePuzzleCube();
        if (slideCubeHit.transform != null)
        {
            SlidePuzzleCube slidePuzzleCube = slideCubeHit.transform.gameObject.GetComponent<SlidePuzzleCube>();
            if (slidePuzzleCube != null && slidePuzzleCube.slidePuzzle != null && slidePuzzleCube.slidePuzzle.gameObject.activeSelf)
            {
                slidePuzzleCube.slidePuzzle.MoveCube(slidePuzzleCube.transform.parent.gameObject);
                return; // Do not pass go
            }
        }

        // Find a PathfindingInputController for selection
        PathfindingInputController inputController = raycastHit.collider.transform.parent.parent.GetComponentInChildren<PathfindingInputController>();
        if (inputController == null)
        {
            return;
        }

        // Play Touch Particle
        PathfindingNode focusedNode = inputController.GetNodeSelection();
        playerMovement.ActivateEndNode(focusedNode);
        if (playerMovement.NewPathFound())
        {
            particleMaterial.color = Color.white;
        }
        else
        {
            particleMaterial.color = Color.red;
        }

        // Aligned Touch Particle
        touchParticles.transform.position = focusedNode.transform.position;
        touchParticles.transform.rotation = focusedNode.transform.rotation * Quaternion.AngleAxis(90f, Vector3.right);
        touchParticlesEmission.enabled = true;
        touchParticles.Play();

        // Confirmation of selection
        SFXManager.PlaySound("touch");
    }
}
