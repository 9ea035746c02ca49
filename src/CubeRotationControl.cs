/*
 * Rotates and moves a single cube, driven either by live input through RotateOnAxis or by scripted
 * calls. A rotation records a start and an end orientation, 90 or 180 degrees about an axis.
 * FinishCubeRotation then animates it to the end, or back to the start if it has turned too
 * little, scaling the cube along a curve. Moves shift the parent transform by offsets. Each
 * finish, move and shake holds the shared LockController until it ends. Change and completion
 * events are also forwarded to the other controls found under the parent at Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class CubeRotationControl : MonoBehaviour, ICheckConfig {


	public delegate void CubeRotationControlEvent();
	/// <summary>
	/// Raised on enable, on lock changes, at the end of each move step, while input turns the cube,
	/// and when a rotation finishes.
	/// </summary>
	public event CubeRotationControlEvent OnCubeChanged;
	/// <summary>
	/// Raised only when a finish runs forward to the end rotation, not when it springs back.
	/// </summary>
	public event CubeRotationControlEvent OnRotationCompleted;



	public enum SpinAxis{None, Forward, Up, Right};
	public enum RotationType{None, Right, Left, Up, Down, SpinCW, SpinCCW};
	public enum RotationAllowed{None, Spin, All};



	[Header("When changing from NONE, save the scene to generate indicators")]
	public RotationAllowed rotationAllowed;
	public SpinAxis spinAxis;
	public bool IsFinishing  { get; private set;}
	public bool IsRotating { get; private set;}
	public Vector3 SpinAxisVector { get; private set;}

	public static Dictionary<RotationType, Vector3> RotationAxisMap;
	private Vector3 currentRotationAxis = Vector3.zero;

	private float duration;
	/// <summary>
	/// While above zero, input rotation is refused; DecrementPlayer clamps it at zero.
	/// </summary>
	private int playerCount;
	public bool HasPlayer{
		get{ return playerCount > 0; }}	
	
	private bool isShaking;
	/// <summary>
	/// Set when a rotation starts and cleared when its finish ends. FinishCubeRotation exits at
	/// once when it is false, and a move that ends while it is true starts the finish.
	/// </summary>
	private bool isDirty;
	private bool isMoving;
	public bool IsBusy {
		get {
			return IsRotating || isShaking || IsFinishing || isMoving || isDirty;
		}
	}


	/// <summary>
	/// True when idle, or while the cube is still within CUBE_ROTATE_MAX_PF_ANGLE of the rotation
	/// it started from.
	/// </summary>
	public bool IsPathfindingActive{
		get {
			return !IsRotating || Quaternion.Angle (transform.rotation, startRotation) < Constants.CUBE_ROTATE_MAX_PF_ANGLE;
		}
	}

	public bool RotationInputAllowed{
		get { 
			return rotationAllowed != RotationAllowed.None && !RotationLocked && !HasPlayer;
		}
	}


	private float currentStep;
	private Quaternion startRotation;
	private Quaternion endRotation;
	private LockController lockController;
	private CubeRotationControl[] childCubeRotationControls;

	public bool cullingDisabled;

	private bool _rotationLocked;
	public bool RotationLocked  {
		get{ 
			return _rotationLocked;
		}
		set{ 
			_rotationLocked = value;
			SendCubeChangedEvent();
		}
	}

	public int CompletedCubeRotations { get; private set;}

	public int crcInstanceID = -1;
	private SessionManager sessionManager;



	void Awake()
	{
		lockController = ElterenUtil.GetLockController ();

		sessionManager = ElterenUtil.GetSessionManager ();

		// Needs a parent. The result also contains this control, which the event senders skip.
		childCubeRotationControls = transform.parent.GetComponentsInChildren<CubeRotationControl> ();
		SetSpinAxis ();
	}

	void OnEnable()
	{
		SendCubeChangedEvent ();
	}

	/// <summary>
	/// Captures the chosen local axis in world space at call time; later rotations of the cube do
	/// not update it until this runs again.
	/// </summary>
	public void SetSpinAxis()
	{
		switch (spinAxis) {
		case SpinAxis.Forward:
			SpinAxisVector = transform.forward;
			break;
		case SpinAxis.Up:
			SpinAxisVector = transform.up;
			break;
		case SpinAxis.Right:
			SpinAxisVector = transform.right;
			break;
		default:
			SpinAxisVector = Vector3.zero;
			break;
		}
	}



	public void CheckConfigAtLevelSave(){

		if (rotationAllowed != RotationAllowed.None) {
			// Angles are rounded first, so 89.6 becomes 90 and passes, while 45 fails.
			if (Mathf.RoundToInt (transform.parent.eulerAngles.x) % 90 != 0 ||
			    Mathf.RoundToInt (transform.parent.eulerAngles.y) % 90 != 0 ||
			    Mathf.RoundToInt (transform.parent.eulerAngles.z) % 90 != 0) {
				
				Debug.LogWarning ("CubeRotationControl: " + DIGUtil.GetHierarchyPath (transform) + " Cube Chunk *WORLD* Rotation (" + transform.parent.eulerAngles + ") is not a multiple of 90 degress!", transform.parent);

			}
		}


		// Objects tagged WaterCube skip the spin-axis, position and tag checks, but still get the
		// child-tag check below.
		if (!gameObject.CompareTag ("WaterCube")) {
			if (rotationAllowed == RotationAllowed.Spin) {
				if (spinAxis == SpinAxis.None) {
					Debug.LogWarning ("CubeRotationControl: " + DIGUtil.GetHierarchyPath (transform) + "Need to set Spin Axis (shown as black dashed line)", this);
				}
			}

			if (transform.localPosition != Vector3.zero) {
				Debug.LogWarning ("CubeRotationControl: " + DIGUtil.GetHierarchyPath (transform) + "Cube is not at Vector3.zero. <======== This is a big deal!!!!!", this);
			}

			if (!gameObject.CompareTag ("Cube") && !gameObject.CompareTag ("Island")) {
				Debug.LogWarning ("ERROR: CubeRotationControl: " + DIGUtil.GetHierarchyPath (transform) + "Cube needs to have TAG set to: Cube", this);
			}
		}
		Transform[] childrenTransforms = GetComponentsInChildren<Transform> ();
		for (int i = 0; i < childrenTransforms.Length; i++) {
			if (childrenTransforms [i] != transform && childrenTransforms [i].CompareTag ("Cube")) {
				Debug.LogWarning ("ERROR: CubeRotationControl: " + DIGUtil.GetHierarchyPath (childrenTransforms [i]) + "Child is tagged as Cube, which is only for the Cube GameObject. <======== This is a big deal!!!!!", childrenTransforms [i]);
			}
		}
	}


	public void CheckConfigAtRunTime(){
		
	}


	public void IncrementPlayer()
	{
		playerCount++;
	}

	public void DecrementPlayer()
	{
		playerCount--;
		if (playerCount < 0)
			playerCount = 0;

	}

	public void MoveCubes(Vector3[] positions, bool activation, float moveDuration)
	{
		if (activation) {
			StartCoroutine (MoveCubesActivate (positions, moveDuration));
		} else {
			StartCoroutine (MoveCubesDeactivate (positions, moveDuration));
		}
	

	}

	IEnumerator MoveCubesActivate(Vector3[] positions,float moveDuration)
	{
		lockController.Lock ();
		for (int i = 0; i < positions.Length; i++) {
			yield return MoveCubeToPosition (positions [i], moveDuration);
		}
		lockController.Unlock ();
	}

	/// <summary>
	/// Undoes MoveCubesActivate: for offsets A then B it moves by -B then -A.
	/// </summary>
	IEnumerator MoveCubesDeactivate(Vector3[] positions, float moveDuration)
	{
		lockController.Lock ();
		for (int i = positions.Length - 1; i >= 0; i--) {
			yield return MoveCubeToPosition (-positions[i], moveDuration);
		}
		lockController.Unlock ();
	}

	/// <summary>
	/// position is relative to the parent's current local position. Progress follows cubeMoveCurve.
	/// With moveDuration 0 the loop never runs and the parent jumps straight to the end.
	/// </summary>
	IEnumerator MoveCubeToPosition(Vector3 position, float moveDuration)
	{
		Vector3 startPosition = transform.parent.localPosition;
		Vector3 endPosition = transform.parent.localPosition + position;
		isMoving = true;
		float timer = 0;
		while (timer < moveDuration) {
			float step = (timer/moveDuration);
			float lerpAmount = Curves.Instance.cubeMoveCurve.Evaluate (step);
			transform.parent.localPosition = Vector3.Lerp (startPosition, endPosition, lerpAmount);
			timer += Time.deltaTime;
			yield return null;
		}
		transform.parent.localPosition = endPosition;
		SendCubeChangedEvent ();
		isMoving = false;

		if (isDirty) {
			CompleteRotateCubeLive();
		}

		yield return null;
	}

	/// <summary>
	/// Uses local rotation and pre-turns the cube by 0.7/3 (about 0.233) of the way before
	/// finishing. That is about 21 degrees for a 90-degree turn and 42 for 180. Whether the finish
	/// completes or springs back depends on that angle against INPUT_CUBE_ROTATE_BACK_ANGLE. If a
	/// rotation is already in progress, only isDirty is set.
	/// </summary>
	public void ActivateCubeControl(RotationType rotationType, bool oneEighty = false, bool switchAction = false)
	{
		
		isDirty = true;
		if (!IsRotating) {
			IsRotating = true;
			startRotation = transform.localRotation;
			// None maps to the zero vector.
			Vector3 rotationAxis = RotationAxisMap [rotationType];
			if (oneEighty) {
				endRotation = Quaternion.AngleAxis (180f, rotationAxis) * startRotation;
			} else {
				endRotation = Quaternion.AngleAxis (90f, rotationAxis) * startRotation;
			}
			currentStep = 0.7f / 3;
			transform.localRotation = Quaternion.Slerp (startRotation, endRotation, currentStep);


			CompleteRotateCubeLive (useLocal: true);
		} 


	}

	public void ShakeCube(){
		if (!isShaking && gameObject.activeInHierarchy) {
			StartCoroutine (ShakeCubeRoutine ());
		}
	}

	IEnumerator ShakeCubeRoutine()
	{
		lockController.Lock ();
		DIGUtil.GetCameraManager ().IsShaking = true;
		isShaking = true;
		Vector3 originalPosition = transform.localPosition;
		float shakeDuration = 0.0f;
		while(shakeDuration < Constants.CUBE_LOCKED_SHAKE_DURATION) {
			shakeDuration += Time.deltaTime;
			// The amplitude falls linearly to zero, so halfway through the shake the random offset
			// is at most half of CUBE_LOCKED_SHAKE_AMOUNT, applied equally on x and z.
			float shakeAmount = (1.0f - (shakeDuration / Constants.CUBE_LOCKED_SHAKE_DURATION )) * Random.Range(-Constants.CUBE_LOCKED_SHAKE_AMOUNT, Constants.CUBE_LOCKED_SHAKE_AMOUNT);
			transform.localPosition = originalPosition + ( new Vector3(1,0,1) * shakeAmount );
			yield return null;
		}
		transform.localPosition = originalPosition;
		isShaking = false;
		DIGUtil.GetCameraManager ().IsShaking = false;
		lockController.Unlock ();
	}



	private void SendCubeChangedEvent()
	{
		if (OnCubeChanged != null) {
			OnCubeChanged ();
		}
		if (childCubeRotationControls != null) {
			for (int i = 0; i < childCubeRotationControls.Length; i++) {
				if (childCubeRotationControls [i] != this) {
					childCubeRotationControls [i].SendCubeChangedEvent ();
				} 
			}
		}
	}

	/// <summary>
	/// Records this cube's crcInstanceID with the session manager before notifying listeners and
	/// the other controls.
	/// </summary>
	private void SendRotationCompletedEvent()
	{
		if (sessionManager != null) {
			sessionManager.TrackCRC (crcInstanceID);
		}

		if (OnRotationCompleted != null) {
			OnRotationCompleted ();
		}
		for (int i = 0; i < childCubeRotationControls.Length; i++) {
			if (childCubeRotationControls [i] != this) {
				childCubeRotationControls [i].SendRotationCompletedEvent ();
			}
		}
	}




	/// <summary>
	/// Ignored while already shaking or rotating, so repeated refused input does not stack shakes.
	/// </summary>
	private void ShowInvalidRotation ()
	{
		if (isShaking || IsRotating)
			return;

		ShakeCube ();
		ScaleUp ();
		SFXManager.PlaySound ("cubeLocked2");

	}


	/// <summary>
	/// Under Spin, only an axis that DIGUtil.AreVectorsParallel accepts against SpinAxisVector is
	/// allowed; None allows nothing.
	/// </summary>
	private bool IsRotationEnabled(Vector3 rotationAxis)
	{
		switch (rotationAllowed) {

		case RotationAllowed.All:
			return true;

		case RotationAllowed.Spin:
			return DIGUtil.AreVectorsParallel (SpinAxisVector, rotationAxis);

		default:
			return false;

		}
	}


	/// <summary>
	/// Ignores locks and input rules. IsRotating is set and cleared within the same call, so no
	/// other frame sees it true.
	/// </summary>
	public void RotateCubeImmediate(RotationType rotationType, bool oneEighty = false)
	{
		IsRotating = true;

		Vector3 rotationAxis = RotationAxisMap [rotationType];
		float angle = 90;
		if (oneEighty) {
			angle = 180;
		}

		transform.localRotation = Quaternion.AngleAxis (angle, rotationAxis) * transform.localRotation;
		transform.localScale = Vector3.one;

		IsRotating = false;
	}

	/// <summary>
	/// step is progress from 0 to 1 through a 90-degree world-space turn. The first call records
	/// the start and target. Later calls move toward that target, and once the turn passes
	/// INPUT_CUBE_ROTATE_BACK_ANGLE they hand off to the finish.
	/// </summary>
	public void RotateOnAxis(Vector3 rotationAxis, float step)
	{
		
		if (!RotationInputAllowed){
			ShowInvalidRotation ();
			return;
		}
		if (!IsRotationEnabled (rotationAxis))
			return;





		isDirty = true;
		currentStep = Mathf.Clamp (step, 0, 1);
		if (!IsRotating) {
			IsRotating = true;
			startRotation = transform.rotation;
			currentRotationAxis = rotationAxis;
			endRotation = Quaternion.AngleAxis (90f, currentRotationAxis) * startRotation;
			SFXManager.PlaySound ("cubeMove");
		} 

		// An opposite axis (dot product at or below -0.999) re-targets the turn from the same
		// start, so dragging back past the start turns the other way.
		if ((Vector3.Dot (currentRotationAxis, rotationAxis) <= -0.999)) {
			currentRotationAxis = rotationAxis;
			endRotation = Quaternion.AngleAxis (90f, currentRotationAxis) * startRotation;
		}
			
		transform.rotation = Quaternion.Slerp (startRotation, endRotation, currentStep);
		transform.localScale = Curves.Instance.cubeRotationCurve.Evaluate (step) * Vector3.one;

		if (Quaternion.Angle(transform.rotation, startRotation) > Constants.INPUT_CUBE_ROTATE_BACK_ANGLE) {
			CompleteRotateCubeLive ();
		} else {
			SendCubeChangedEvent ();
		}
	}





	/// <summary>
	/// An inactive object cannot start coroutines, and a finish already running is not started
	/// twice.
	/// </summary>
	public void CompleteRotateCubeLive(bool useLocal = false)
	{
		if (!IsFinishing && gameObject.activeInHierarchy) {
			StartCoroutine (FinishCubeRotation (useLocal));
		}
	}

	IEnumerator FinishCubeRotation(bool useLocal = false)
	{
		if (!isDirty)
			yield break;

		lockController.Lock ();
		IsFinishing = true;



		bool completedRotation = false;

		// Resumes from current progress. For example, with step 0.6 and a 0.5 s duration the loop
		// starts at 0.3 s and runs for the remaining 0.2 s.
		duration = currentStep * Constants.CUBE_ROTATION_DURATION;
		Quaternion currentRotation = useLocal ? transform.localRotation : transform.rotation;

		// Too small a turn springs back: start and end are swapped and progress mirrored, so step
		// 0.2 becomes 0.8 of the swapped path, the same orientation, leaving 0.2 of the way to go.
		if (Quaternion.Angle (currentRotation, startRotation) < Constants.INPUT_CUBE_ROTATE_BACK_ANGLE) {
			Quaternion temp = startRotation;
			startRotation = endRotation;
			endRotation = temp;
			duration = Constants.CUBE_ROTATION_DURATION - currentStep * Constants.CUBE_ROTATION_DURATION;
		} else {
			CompletedCubeRotations += 1;
			completedRotation = true;
		}

		while (duration <= Constants.CUBE_ROTATION_DURATION) {

			currentStep = duration / Constants.CUBE_ROTATION_DURATION;
			if (useLocal) {
				transform.localRotation = Quaternion.Slerp (startRotation, endRotation, currentStep);
			} else {
				transform.rotation = Quaternion.Slerp (startRotation, endRotation, currentStep);
			}
			transform.localScale = Curves.Instance.cubeRotationCurve.Evaluate (currentStep) * Vector3.one;
			duration += Time.deltaTime;
			yield return null;
		}

		if (useLocal) {
			transform.localRotation = endRotation;
		} else {
			transform.rotation = endRotation;
		}
		transform.localScale = Vector3.one;

		// State is cleared before the events fire, so listeners see the cube no longer rotating or
		// finishing.
		IsRotating = false;
		currentRotationAxis = Vector3.zero;
		IsFinishing = false;
		isDirty = false;
		currentStep = 0.0f;
		duration = 0.0f;
		if (completedRotation) {
			SendRotationCompletedEvent ();
		}
		SendCubeChangedEvent ();
		lockController.Unlock ();
	}


	/// <summary>
	/// Steps the enumerator once by hand, so RotateCubeImmediate runs at once without
	/// StartCoroutine.
	/// </summary>
	public void RotateCubeFaceEditor(RotationType rotationType)
	{
		IEnumerator routine = RotateCubeFaceManual (rotationType);
		routine.MoveNext ();
	}

	IEnumerator RotateCubeFaceManual(RotationType rotationType)
	{
		RotateCubeImmediate (rotationType, false);
		yield return null;
	}

	void ScaleUp()
	{
		StartCoroutine (ScaleUpCoroutine ());
	}

	/// <summary>
	/// Lerps from the current scale to 1 over about ten frames, at 0.1 per frame, then sets the
	/// scale to exactly 1.
	/// </summary>
	IEnumerator ScaleUpCoroutine()
	{
		float currentScale = transform.localScale.x;
		float step = 0.0f;
		while (step < 1) {
			transform.localScale = Mathf.Lerp (currentScale, 1, step) * Vector3.one;
			step += 0.1f;
			yield return null;
		}
		transform.localScale = Vector3.one;
		
		yield return null;
	}




	#region Script Configuration
	/// <summary>
	/// Opposite directions use negated axes: Right and Left turn about forward, Up and Down about
	/// right, and the spins about up.
	/// </summary>
	static CubeRotationControl()
	{
		RotationAxisMap = new Dictionary<RotationType, Vector3>
		{
			{ RotationType.None, Vector3.zero },
			{ RotationType.Right, -Vector3.forward },
			{ RotationType.Left, Vector3.forward },
			{ RotationType.Up, Vector3.right },
			{ RotationType.Down, -Vector3.right },
			{ RotationType.SpinCW, Vector3.up },
			{ RotationType.SpinCCW, -Vector3.up },

		};
		
	}
	#endregion
}
