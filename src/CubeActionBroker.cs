/*
 * Moves and rotates a group of cubes when a switch turns on or off. At Start it looks up a
 * CubeRotationControl under each target object, applies the start lock action and works out the
 * active duration. Activate and Deactivate run coroutines that hold the global lock the whole
 * time. Each one optionally reports the change to the session manager, waits for the focus camera,
 * rotates the cubes and plays the move sequence forward or in reverse. It then applies a lock
 * action and unlocks once no cube is busy. The Immediate variants skip the camera and move with
 * zero duration.
 */
using UnityEngine;
using System.Collections;

public class CubeActionBroker : MonoBehaviour,ISwitchActionable, ICheckConfig {
	[Tooltip("Don't use a Focus Target if the Focus Target is already in view / close")]
	public GameObject focusTarget;
	[Header("Camera Focus (Optional)")]
	private bool focusEnabled = true;
	private FocusCamera focusCamera;

	[Space(10)]
	public GameObject[] targetCubeGameObjects;
	/// <summary>
	/// Matches targetCubeGameObjects index for index; an entry stays null when its object is null
	/// or has no CubeRotationControl in its children, and every loop below skips such entries.
	/// </summary>
	private CubeRotationControl[] targetCubeControls;
	public enum LockActions {None,Lock,Unlock}

	[Header("Activation / Deactivation")]
	public LockActions startAction;
	public LockActions activateAction;
	public LockActions deactivateAction;

	[Header("Rotations are Local Space")]
	public CubeRotationControl.RotationType activateRotation;
	public CubeRotationControl.RotationType deactivateRotation;
	public bool oneEightyRotation;

	[Header ("Cube Movement Sequence")]
	public float moveCubeDelay;
	/// <summary>
	/// Offsets added to each cube's parent local position. Activation applies them in order;
	/// deactivation applies their negations in reverse, so {(0,1,0),(2,0,0)} goes up 1 then +2 on
	/// x, and deactivation goes -2 on x then down 1, ending back at the start.
	/// </summary>
	public Vector3[] moveSequence;
	[Range(Constants.CUBE_MOVE_DURATION_MIN,Constants.CUBE_MOVE_DURATION_MAX)]
	public float moveDuration = Constants.CUBE_MOVE_DURATION_DEFAULT;

	[Header ("CAB Chaining")]
	[Tooltip ("Use if you want to chain CAB activations on this object")]
	public int chainId;





	private float activeDuration;
	private LockController lockController;

	public bool FocusEnabled {
		get {
			return focusEnabled;
		}
		set {
			focusEnabled = value;
		}
	}

	public float ActiveDuration {
		get {
			return activeDuration;
		}
	}

	[Header ("Save State ID (Set on Save)")]
	public int cabInstanceID = -1;
	/// <summary>
	/// Only when this is true and a session manager was found do Activate and Deactivate report
	/// cabInstanceID and the new state to TrackCAB.
	/// </summary>
	public bool cabBase;
	private SessionManager sessionManager;

	void Start()
	{
		// Looked up by name; if the object is absent, focusCamera stays null and FocusCR skips
		// focusing.
		GameObject cameraGO = GameObject.Find ("Camera Focus");
		if (cameraGO != null) {
			focusCamera = cameraGO.GetComponent<FocusCamera> ();
			focusEnabled = true;
		}




		sessionManager = ElterenUtil.GetSessionManager ();
		lockController = ElterenUtil.GetLockController ();
		// Must run before SetCubeLock and before any Activate or Deactivate, because all of them
		// read targetCubeControls, which is null until this fills it.
		SetCubeControls ();
		SetCubeLock (startAction);
		CalculateActiveDuration ();


	}


	public void CheckConfigAtLevelSave(){

		if (targetCubeGameObjects == null || targetCubeGameObjects.Length == 0) {
			Debug.LogError ("CubeActionBroker:" + DIGUtil.GetHierarchyPath (transform) + "Need to configure TargetCubeGameObjects", this);
		}




		if (moveDuration < Constants.CUBE_MOVE_DURATION_MIN) {
			Debug.LogError ("CubeActionBroker:" + DIGUtil.GetHierarchyPath (transform) + "MoveDuration less than minimum: "+Constants.CUBE_MOVE_DURATION_MIN, this);
		}

		for (int i = 0; i < targetCubeGameObjects.Length; i++) {
			if (targetCubeGameObjects [i] == null) {
				Debug.LogError ("CubeActionBroker:" + DIGUtil.GetHierarchyPath (transform) + "TargetGameObject[" + i + "] is null", this);
			}
		}




	}

	/// <summary>
	/// The camera and session manager references are only set in Start, so running this check
	/// before Start reports them missing.
	/// </summary>
	public void CheckConfigAtRunTime(){

		if (targetCubeGameObjects == null || targetCubeGameObjects.Length == 0) {
			Debug.LogError ("CubeActionBroker:" + DIGUtil.GetHierarchyPath (transform) + "Need to configure TargetCubeGameObjects", this);
		}

		for (int i = 0; i < targetCubeGameObjects.Length; i++) {
			if (targetCubeGameObjects [i] == null) {
				Debug.LogError ("CubeActionBroker:" + DIGUtil.GetHierarchyPath (transform) + "TargetGameObject[" + i + "] is null", this);
			}
		}

		if (focusCamera == null) {
			Debug.LogWarning  ("CubeActionBroker:" + DIGUtil.GetHierarchyPath (transform) +  "Could not find Focus Camera:Camera Focus", this);
		}

		if(sessionManager == null){
			Debug.LogWarning ("CubeActionBroker:" + DIGUtil.GetHierarchyPath (transform) + "Could not set reference to SessionManager on Cube Manager",this);
		}
			
	}

	/// <summary>
	/// With an empty target array this returns without allocating, leaving targetCubeControls null
	/// so the public actions return early.
	/// </summary>
	private void SetCubeControls()
	{
		if (targetCubeGameObjects.Length > 0) {
			targetCubeControls = new CubeRotationControl[targetCubeGameObjects.Length];
			for (int i = 0; i < targetCubeGameObjects.Length; i++) {
				if (targetCubeGameObjects [i] == null)
					continue;
				CubeRotationControl cubeRotationControl = targetCubeGameObjects [i].GetComponentInChildren<CubeRotationControl> ();
				if (cubeRotationControl != null) {
					targetCubeControls [i] = cubeRotationControl;
				}
			}
		}
	}

	/// <summary>
	/// None leaves every cube's lock as it is; each assignment to RotationLocked also raises that
	/// cube's change event.
	/// </summary>
	void SetCubeLock(LockActions lockAction)
	{
		if (lockAction == LockActions.None || targetCubeControls == null)
			return;
		for (int i = 0; i < targetCubeControls.Length; i++) {
			if (targetCubeControls [i] != null) {
				if (lockAction == LockActions.Lock) {
					targetCubeControls [i].RotationLocked = true;
				} else if (lockAction == LockActions.Unlock) {
					targetCubeControls [i].RotationLocked = false;
				}
			}
		}
	}

	/// <summary>
	/// For example, 3 steps with a 0.5 s move give 1.5 s. An empty sequence gives 0, so
	/// moveDuration alone is used.
	/// </summary>
	void CalculateActiveDuration()
	{
		activeDuration = moveSequence.Length * moveDuration;
		if (activeDuration <= 0) {
			activeDuration = moveDuration;
		}
	}

	/// <summary>
	/// ActivateCR and DeactivateCR poll this each frame; it is true once no cube is rotating,
	/// finishing, shaking, moving or holding an unfinished rotation.
	/// </summary>
	public bool ActionComplete()
	{
		for (int i = 0; i < targetCubeControls.Length; i++) {
			if (targetCubeControls [i] != null && targetCubeControls [i].IsBusy) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A locked cube is unlocked just for this call and locked again afterwards, so its lock state
	/// is unchanged. Each toggle raises its change event.
	/// </summary>
	void RotateCubes(CubeRotationControl.RotationType rotation, bool immediate = false)
	{

		if (rotation == CubeRotationControl.RotationType.None)
			return;		
			
		for (int i = 0; i < targetCubeControls.Length; i++) {
			if (targetCubeControls [i] == null)
				continue;
			bool locked = targetCubeControls [i].RotationLocked;
			if (locked) {
				targetCubeControls [i].RotationLocked = false;
			}

			if (immediate) {
				targetCubeControls [i].RotateCubeImmediate (rotation, oneEightyRotation);
			
			} else {
			    // Starts a partial rotation that a coroutine on the cube then finishes, so the
			    // cube stays busy for several frames.
			    targetCubeControls [i].ActivateCubeControl (rotation, oneEightyRotation, switchAction: true);
			}

			if (locked) {
				targetCubeControls [i].RotationLocked = true;
			}
		}


	}





		
	/// <summary>
	/// Starts every cube's move in the same frame with no stagger; only the Immediate variants use
	/// it.
	/// </summary>
	void MoveCubes(bool activation)
	{
		if (moveSequence != null) {
			for (int i = 0; i < targetCubeControls.Length; i++) {
				if (targetCubeControls [i] != null) {
					targetCubeControls [i].MoveCubes (moveSequence, activation, moveDuration);
									
				}
			}
		}

	}

	/// <summary>
	/// Staggers cube starts by moveCubeDelay, first to last on activation and last to first on
	/// deactivation. It returns once the last move has started; the moves run in each cube's own
	/// coroutines, so callers wait through ActionComplete.
	/// </summary>
	IEnumerator MoveCubesCR(bool activation)
	{
		
		if (moveSequence == null)
			yield break;
		if (activation) {
			for(int i = 0; i < targetCubeControls.Length; i++) {
				if (targetCubeControls [i] != null) {
					targetCubeControls [i].MoveCubes (moveSequence, activation, moveDuration);
					if (moveCubeDelay > 0) {
						yield return new WaitForSeconds (moveCubeDelay);
					}
				}
			}
		} 
		else {
			for (int i = targetCubeControls.Length  - 1; i >= 0; i--) {
				if (targetCubeControls [i] != null) {
					targetCubeControls [i].MoveCubes (moveSequence, activation, moveDuration);
					if (moveCubeDelay > 0) {
						yield return new WaitForSeconds (moveCubeDelay);
					}
				}
			}
		}
		yield return null;
	}

	void ClearTargetCubes()
	{
		for (int i = 0; i < targetCubeControls.Length; i++) {
			targetCubeControls [i] = null;
		}
	}

	void Focus()
	{

		if (focusTarget != null && focusEnabled) {
			focusCamera.StartFocus (focusTarget.transform);
		}

	}

	/// <summary>
	/// Waits until the camera reports ready or the maximum wait runs out, whichever comes first;
	/// with no target, focus disabled or no camera it finishes at once.
	/// </summary>
	IEnumerator FocusCR()
	{		
		if (focusTarget != null && focusEnabled && focusCamera != null) {
			Focus ();
			float timer = Constants.CAMERA_FOCUS_MAX_WAIT_FOR_READY_DURATION;
			while (!focusCamera.IsFocusReady && timer > 0) {
				timer -= Time.deltaTime;
				yield return null;
			}
		}
	}

	/// <summary>
	/// Does nothing before Start has filled targetCubeControls or when there are no targets.
	/// </summary>
	public void Activate()
	{
		if (targetCubeControls == null || targetCubeControls.Length == 0)
			return;
		StartCoroutine (ActivateCR ());
	}

	IEnumerator ActivateCR()
	{
		// The lock is released only after every cube is idle, not when the coroutine's own steps
		// end.
		lockController.Lock ();
		if (sessionManager != null && cabBase) {
			sessionManager.TrackCAB (cabInstanceID, true);
		}
		yield return FocusCR ();
		RotateCubes (activateRotation);
		yield return MoveCubesCR (activation: true);
		SetCubeLock (activateAction);	

		while (!ActionComplete ()) {
			yield return null;
		}

		lockController.Unlock ();
	}


	public void ActivateImmediate()
	{
		if (targetCubeControls == null || targetCubeControls.Length == 0)
			return;
		RotateCubes (activateRotation, immediate: true);
		// With moveDuration briefly set to 0, each cube's move loop is skipped and every offset is
		// applied as a jump. The value is restored before the next line runs, so later animated
		// moves are unaffected.
		float moveDurationCash = moveDuration;
		moveDuration = 0;
		MoveCubes (activation: true);
		moveDuration = moveDurationCash;
		SetCubeLock (activateAction);	

	}



	public void Deactivate()
	{
		if (targetCubeControls == null || targetCubeControls.Length == 0)
			return;
		StartCoroutine (DeactivateCR ());

	}

	IEnumerator DeactivateCR()
	{
		lockController.Lock ();
		if (sessionManager != null && cabBase) {
			sessionManager.TrackCAB (cabInstanceID, false);
		}
		yield return FocusCR ();		
		RotateCubes (deactivateRotation);
		// false makes the cubes move last to first, each with the sequence negated and reversed.
		yield return MoveCubesCR (false);
		SetCubeLock (deactivateAction);	

		while (!ActionComplete ()) {
			yield return null;
		}

		lockController.Unlock ();
	}

	public void DeactivateImmediate()
	{
		if (targetCubeControls == null || targetCubeControls.Length == 0)
			return;
		RotateCubes (deactivateRotation,true);
		float moveDurationCash = moveDuration;
		moveDuration = 0;
		MoveCubes (activation: false);
		moveDuration = moveDurationCash;
		SetCubeLock (deactivateAction);	

	}




}
