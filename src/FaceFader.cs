using UnityEngine;
using System.Collections;

public class FaceFader : MonoBehaviour, ICheckConfig {
	
	public delegate void FaceStateEvent();
	public event FaceStateEvent OnIsUp;
	public event FaceStateEvent OnIsDown;

	private bool isMoving = false;
	public bool IsMoving {
		get {
			return isMoving;
		}
	}

	// Properties
	public Transform attractor;

	[Tooltip("Parent Cube MUST be set to RotationType = None if alwaysUp is true")]
	public bool alwaysUp = false;
	public bool scaleImmediate = false;

	private bool lockWhileChanging = false;
	
	private LockController lockController;
	private Transform parentTransform;
	private MeshRenderer primaryMeshRenderer;

	private bool isUp = false;
	public bool IsFaceUp {
		get {
			return isUp;
		}
	}
	private bool skipFixedUpdate;
	private bool isInit = false;

	void Start() {
		parentTransform = transform.parent;
		lockController = ElterenUtil.GetLockController();
		skipFixedUpdate = (UnityEngine.Random.Range(0f, 1f) < 0.5f);

		FindPrimaryMeshRenderer();

		if (gameObject.activeSelf && enabled) {
			if (!alwaysUp) {
				transform.localScale = Constants.CUBE_MESH_FADER_SCALE_MIN;
				// the face of cube is facing upwards, which is the same
				// direction as the current world up direction
				float dot = Vector3.Dot(-parentTransform.forward, CameraManager.GetWorldUpTransform().up);
				if (dot >= Constants.FACE_UP_DOT_THRESHOLD) {
					// Snap the state to be facing up.
					StartScaleUp();
				} else {
					// The current face is down, and the world up is not
					// the same direction as the face on a cube
					StartScaleDown();
				}
			}
		}
		isInit = true;
	}

	void OnEnable() {
		if (isInit) {
			// Skip a FixedUpdate
			skipFixedUpdate = true;
			ScaleDownImmediate();
			if (OnIsDown != null) {
				OnIsDown();
			}
		}
	}

	void OnDisable() {
		// A scale coroutine stops here before its Unlock: release its lock (OnEnable scales down afresh)
		if (isMoving && lockWhileChanging) {
			lockController.Unlock();
		}
	}

	public void EnableLockWhileChanging() {
		lockWhileChanging = true;
	}

	void FindPrimaryMeshRenderer() {
		// Get all MeshRenders
		MeshRenderer[] meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
		if (meshRenderers.Length > 0) {
			// Search for top visible mesh renderer, which is not a Cube Face
			for (int i = 0; i < meshRenderers.Length; i++) {
				if (meshRenderers[i].enabled) {
					var go = meshRenderers[i].gameObject;
					if (go.layer != Constants.LAYER_ID_ACTOR && go.layer != Constants.LAYER_ID_OBJECT && go.layer != Constants.LAYER_ID_PATHFINDING && go.layer != Constants.LAYER_ID_MOVEMENT) {
						primaryMeshRenderer = meshRenderers[i];
						return;
					}
				}
			}
		}
	}

	public void CheckConfigAtLevelSave() {
		// Check Children
		if (transform.childCount > 0) {
			for (int i = 0; i < transform.childCount; i++) {
				if (!transform.GetChild(i).gameObject.activeSelf) {
					Debug.LogWarning("FadeFacer: " + DIGUtil.GetHierarchyPath(transform) + "Child is NOT set active. Please verify and remove if unnecessary.", this);
				}
				if (transform.GetChild(i).CompareTag("Cube Face")) {
					// Check Position
					if (transform.GetChild(i).localPosition != Vector3.zero) {
						// Special Case: Check for editor GameObjects
						if (transform.GetChild(i).GetComponent<Ladder>() == null) {
							Debug.LogWarning("FadeFacer: " + transform.GetChild(i).name + " --> " + DIGUtil.GetHierarchyPath(transform) + "Position of Child is NOT at Vector3.zero. <======== This is a big deal!!!!!", this);
						}
					}
					// Check Scale
					if (transform.GetChild(i).localScale != Vector3.one) {
						Debug.LogWarning("FadeFacer: " + transform.GetChild(i).name + " --> " + DIGUtil.GetHierarchyPath(transform) + "Scale of Child is NOT at Vector3.one. <======== This is a big deal!!!!!", this);
					}
				}

			}
		}
		// Check Position
		if (transform.localPosition != Vector3.zero) {
			Debug.LogWarning("FadeFacer: " + DIGUtil.GetHierarchyPath(transform) + "Position is NOT at Vector3.zero. <======== This is a big deal!!!!!", this);
		}
		// Check Scale
		if (transform.localScale != Vector3.one) {
			Debug.LogWarning("FadeFacer: " + DIGUtil.GetHierarchyPath(transform) + "Scale is NOT at Vector3.one. <======== This is a big deal!!!!!", this);
		}
		// STALE GameObject
		if (transform.parent.Find("Move") != null) {
			Debug.LogWarning("FadeFacer: " + DIGUtil.GetHierarchyPath(transform) + "Need to remove Move GameObject", this);
		}
	}

	public void CheckConfigAtRunTime() {
		
	}

	#region Visibility
	private bool IsVisible() {
		if (primaryMeshRenderer != null) {
			return primaryMeshRenderer.isVisible;
		} else {
			return true;
		}
	}
	#endregion

	#region Update Loop Functions
	void FixedUpdate() {
		if (IsVisible()) {
			// Skips every other FixedUpdate Call to optimize performance
			skipFixedUpdate = !skipFixedUpdate;
			if (!skipFixedUpdate) {
				UpdateFaceState();
			}
		}
	}

	void UpdateFaceState() {
		// the face of cube is facing upwards, which is the same
		// direction as the current world up direction
		float dot = Vector3.Dot(-parentTransform.forward, CameraManager.GetWorldUpTransform().up);
		if (alwaysUp || dot >= Constants.FACE_UP_DOT_THRESHOLD) {
			if (!isUp) {
				StartScaleUp();
			}
		} else if (ExpandTowardsAttractor()) {
			if (!isUp) {
				StartScaleUp();
			}
		} else if (dot <= Constants.FACE_UP_DOT_THRESHOLD && isUp) {
			StartScaleDown();
		}
	}
	#endregion

	#region Expand when Near Effect
	// Face Faders optionally scale towards an attractor, such as the player
	private bool ExpandTowardsAttractor() {
		if (attractor != null) {
			float sqrDistance = DIGUtil.DistanceSquared(transform.position, attractor.position);
			if (sqrDistance <= Constants.CUBE_MESH_FADER_ATTRACTOR_DISTANCE_SQ) {
				return true;
			}
		}
		return false;
	}
	#endregion


	#region Scale Down
	private void ScaleDownImmediate() {
		transform.localScale = Constants.CUBE_MESH_FADER_SCALE_MIN;
		isUp = false;
		isMoving = false;
		if (OnIsDown != null) {
			OnIsDown();
		}
	}

	void StartScaleDown() {
		if (!isMoving) {
			StopAllCoroutines();
			if (scaleImmediate) {
				// Skip Animation, just Scale it Immediate
				ScaleDownImmediate();
			} else {
				StartCoroutine(ScaleDown());
			}
		}
	}

	IEnumerator ScaleDown() {
		// Set boolean regardless to ensure it is set correctly
		isUp = false;
		isMoving = true;
		var startingScale = transform.localScale;
		var timer = 0f;
		var step = 0f;
		if (lockWhileChanging) {
			lockController.Lock();
		}
		while (step < 1) {
			timer += Time.deltaTime;
			step = timer / Constants.CUBE_MESH_FADER_DOWN_DURATION;
			transform.localScale = Vector3.Lerp(startingScale, Constants.CUBE_MESH_FADER_SCALE_MIN, step);
			yield return null;
		}
		if (OnIsDown != null) {
			OnIsDown();
		}
		if (lockWhileChanging) {
			lockController.Unlock();
		}
		transform.localScale = Constants.CUBE_MESH_FADER_SCALE_MIN;
		// Release Lock
		isMoving = false;
	}
	#endregion

	#region Scale Up
	void StartScaleUp() {
		if (!isMoving) {
			StopAllCoroutines();
			if (scaleImmediate) {
				// Skip Animation, just Scale it Immediate
				ScaleUpImmediate();
			} else {
				// Lock in CR:ScaleUp()
				StartCoroutine(ScaleUp());
			}
		}
	}

	private void ScaleUpImmediate() {
		// Scale to Max
		transform.localScale = Constants.CUBE_MESH_FADER_SCALE_MAX;

		// Scale all children, Ladder, HandTriggers, Extras, etc.
		if (transform.childCount >= 1) {
			for (int i = 1; i < transform.childCount; i++) {
				Transform child = transform.GetChild(i);
				child.localScale = Constants.CUBE_MESH_FADER_SCALE_MAX;
			}
		}

		// Set Boolean Variables
		isUp = true;
		isMoving = false;
		if (OnIsUp != null) {
			OnIsUp();
		}
	}

	// Additional FX off of primary Fade Facer
	void ScaleUpAllChildren() {
		if (transform.childCount >= 1) {
			for (int i = 1; i < transform.childCount; i++) {
				Transform child = transform.GetChild(i);
				StartCoroutine(ScaleUpTransform(child));
			}
		}
	}

	IEnumerator ScaleUpTransform(Transform targetTransform) {
		// Randomize start positions for a more interesting effect
		Vector3 lerpVector = Constants.CUBE_MESH_FADER_SCALE_MIN_CHILD;
		targetTransform.localScale = lerpVector;
		var startDelay = UnityEngine.Random.Range(Constants.CUBE_MESH_FADER_CHILD_DELAY_MIN, Constants.CUBE_MESH_FADER_CHILD_DELAY_MAX);
		yield return new WaitForSeconds(startDelay);
		
		var timer = 0f;
		var step = 0f;
		while (step < 1) {
			timer += Time.deltaTime;
			step = timer / Constants.CUBE_MESH_FADER_UP_DURATION;
			lerpVector.y = Constants.CUBE_MESH_FADER_SCALE_MAX.y * Curves.Instance.faceFaderCurve.Evaluate(step);
			targetTransform.localScale = lerpVector;
			yield return null;
		}
		targetTransform.localScale = Constants.CUBE_MESH_FADER_SCALE_MAX;
	}

	IEnumerator ScaleUp() {
		// Set boolean regardless to ensure it is set correctly
		isUp = true;
		isMoving = true;
		if (lockWhileChanging) {
			lockController.Lock();
		}
		ScaleUpAllChildren();
		var timer = 0f;
		var step = 0f;
		Vector3 lerpVector = transform.localScale;
		while (step < 1) {
			timer += Time.deltaTime;
			step = timer / Constants.CUBE_MESH_FADER_UP_DURATION;
			lerpVector.z = Constants.CUBE_MESH_FADER_SCALE_MAX.z * Curves.Instance.faceFaderCurve.Evaluate(step);
			transform.localScale = lerpVector;
			yield return null;
		}
		transform.localScale = Constants.CUBE_MESH_FADER_SCALE_MAX;
		if (OnIsUp != null) {
			OnIsUp();
		}
		if (lockWhileChanging) {
			lockController.Unlock();
		}
		// Release Lock
		isMoving = false;
	}
	#endregion
}
