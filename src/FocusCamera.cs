using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class FocusCamera : MonoBehaviour, ICheckConfig {

	private CameraManager cameraManager;

	private Camera focusCamera;
	private int cameraWidth = Constants.CAMERA_FOCUS_WINDOW_WIDTH;
	private int cameraHeight = Constants.CAMERA_FOCUS_WINDOW_HEIGHT;

	private Transform mainCameraTransform;
	private Vector3 startLocalPosition;
	private bool dismissWindow;
	private bool focusReady = false;

	private GameObject focusUI;
	private Transform focusTransform;
	private Transform worldUpTransform;
	private RenderTexture renderTexture;
	public RawImage focusImage;
	private Rect imageRect;
	private Vector2 imageRectTransformSize;
	private CanvasGroup canvasGroup;

	private BoxCollider focusCollider;

	[Range(Constants.CAMERA_FOCUS_OPEN_WINDOW_MIN_DURATION, Constants.CAMERA_FOCUS_OPEN_WINDOW_MAX_DURATION)]
	public float windowOpenCloseDuration = 0.75f;
	[Range(Constants.CAMERA_FOCUS_DOLLY_MIN_DURATION, Constants.CAMERA_FOCUS_DOLLY_MAX_DURATION)]
	public float dollyDuration = 1f;
	[Range(Constants.CAMERA_FOCUS_DOLLY_MIN_DISTANCE, Constants.CAMERA_FOCUS_DOLLY_MAX_DISTANCE)]
	public float dollyDistanceMultiplier = 2f;

	private float focusCameraFollowHeight = Constants.CAMERA_HEIGHT;
	private float focusCameraFollowDistance = Constants.CAMERA_DISTANCE;
	private Vector3 focusCameraUp = Vector3.zero;
	private Vector3 focusCameraBack = Vector3.zero;

	private LockController lockController;

	private bool focusCameraSetupComplete = false;

	public bool IsFocusReady {
		get {
			return focusReady;
		}
	}

	void Awake() {
		mainCameraTransform = DIGUtil.GetMainCamera().transform;
		focusCamera = gameObject.GetComponent<Camera>();
		startLocalPosition = transform.localPosition;
		canvasGroup = focusImage.GetComponentInParent<CanvasGroup>();
		focusUI = focusImage.transform.parent.gameObject;
		focusCollider = gameObject.GetComponent<BoxCollider>();
		focusCollider.enabled = false;
		SetWindowSizeForAspect();
		imageRect = focusImage.uvRect;
		imageRect.height = 1;
		imageRectTransformSize = new Vector2(cameraWidth, cameraHeight);
		focusImage.rectTransform.sizeDelta = imageRectTransformSize;
		focusUI.SetActive(false);
		focusCamera.enabled = false;
	}

	void SetWindowSizeForAspect() {
		var aspect = Camera.main.aspect;
		if (aspect <= 1.34f){
			cameraWidth = 900;
			cameraHeight = 650;
		} else if (aspect < 1.78f) {
			cameraWidth = 1080;
			cameraHeight = 560;
		} else if (aspect < 2.17f) {
			cameraWidth = 1200;
			cameraHeight = 500;
		} else {
			cameraWidth = Constants.CAMERA_FOCUS_WINDOW_WIDTH;
			cameraHeight = Constants.CAMERA_FOCUS_WINDOW_HEIGHT;
		}
	}

	public void CheckConfigAtLevelSave() {
		if (focusImage == null) {
			Debug.LogWarning("FocusCamera: " + DIGUtil.GetHierarchyPath(transform) + "Unable to find Focus Image. Please configure it for Focus Camera. FATAL Error", this);
		}
	}

	public void CheckConfigAtRunTime() {
		
	}

	public void SetupCamera() { // from CameraManager, after finding the manager
		cameraManager = DIGUtil.GetCameraManager();
		GameObject worldUp = GameObject.Find("World Up");
		if (worldUp) {
			worldUpTransform = worldUp.transform;
		}
		lockController = ElterenUtil.GetLockController();
		SetupRenderTexture();
	}

	void SetupRenderTexture() {
		if (renderTexture == null || !renderTexture.IsCreated()) {
			renderTexture = new RenderTexture(cameraWidth, cameraHeight, 16, RenderTextureFormat.ARGB32);
			renderTexture.filterMode = FilterMode.Bilinear;
			renderTexture.name = "Focus Camera RenderTexture";
			renderTexture.Create();
			focusCamera.targetTexture = renderTexture;
			focusUI.SetActive(false);
			focusImage.texture = renderTexture;
		}
	}

	public void StartFocus(Transform newFocusTarget) {
		StopAllCoroutines();
		StartCoroutine(FocusOnTarget(newFocusTarget));
	}

	public void ClearFocus() {
		if (focusReady) {
			dismissWindow = true;
		}
	}

	void UpdateImageHeight(float newHeight) {
		imageRect.height = Mathf.Clamp01(newHeight / cameraHeight);
		imageRect.y = 0.5f - 0.5f * Mathf.Clamp01(newHeight / cameraHeight);
		focusImage.uvRect = imageRect;
		imageRectTransformSize.y = newHeight;
		focusImage.rectTransform.sizeDelta = imageRectTransformSize;
		canvasGroup.alpha = imageRect.height;
	}

	// Focus Camera Position is set by CameraPositioner via Trigger Collider Entry
	// Otherwise, it sets its position once (on StartFocus) and remains in place (parent might not be Main Camera)

	public void OnTriggerEnter(Collider collider) {
		if (!focusCameraSetupComplete) {
			CameraPositioner cameraPositioner = collider.gameObject.GetComponentInParent<CameraPositioner>();
			if (cameraPositioner != null && cameraManager != null && worldUpTransform != null) {
				focusCamera.fieldOfView = cameraPositioner.cameraFOV;
				focusCameraFollowHeight = cameraPositioner.cameraHeight;
				focusCameraFollowDistance = cameraPositioner.cameraDistance;

				cameraManager.OverrideWorldUp(cameraPositioner.transform.rotation);
				transform.SetParent(cameraPositioner.transform);

				// Setup Vectors For Dolly Position
				focusCameraUp = cameraPositioner.FocusTransform.up;
				focusCameraBack = -cameraPositioner.FocusTransform.forward;
				SetFocusCameraView(focusCameraFollowHeight * dollyDistanceMultiplier, focusCameraFollowDistance * dollyDistanceMultiplier);

				focusCameraSetupComplete = true;
			}
		}
	}

	// currentHeight and Distance are from focus transform, currentUp and currentBack are vectors of orientation of camera
	void SetFocusCameraView(float currentHeight, float currentDistance) { 
		transform.position = focusTransform.position + currentHeight * focusCameraUp + currentDistance * focusCameraBack;
		transform.LookAt(focusTransform.position + Constants.CAMERA_LOOK_AT_OFFSET_AMOUNT*focusCameraUp, focusCameraUp);
	}

	IEnumerator FocusOnTarget(Transform newFocusTarget) {
		// Setup Navigation Values
		focusCamera.enabled = true;
		focusCollider.enabled = true;
		focusTransform = newFocusTarget;
		focusCameraSetupComplete = false;
		focusReady = false;
		transform.position = focusTransform.position;

		// Wait 10 frames for OnTriggerEnter to be called and Dolly Positioning to be Set. Otherwise default dolly 
		int frameCounter = Constants.CAMERA_FOCUS_WAIT_FOR_POSITIONER_FRAMES;
		while (frameCounter > 0 && !focusCameraSetupComplete) {
			frameCounter--;
			yield return null;
		}
		SetFocusCameraView(focusCameraFollowHeight * dollyDistanceMultiplier, focusCameraFollowDistance * dollyDistanceMultiplier);

		// Should Lock Now, after a 10 frame window to check for Camera Positioner to set values via a Trigger Collider,
		// But Before Displaying Image and Beginning Window Expansion
		if (lockController != null) {
			lockController.Lock();
		}
		
		focusUI.SetActive(true);
		canvasGroup.alpha = 0;
		canvasGroup.interactable = true;
		float currentCameraHeight = 1;
		float openTime = 0;

		while (currentCameraHeight < cameraHeight) { // expand window
			currentCameraHeight = Mathf.Clamp((openTime / windowOpenCloseDuration) * cameraHeight, 1, cameraHeight);
			UpdateImageHeight(currentCameraHeight);
			openTime += Time.deltaTime;
			yield return null;
		}

		float timer = 0;
		while (timer < dollyDuration) { // dolly
			float progress = timer / dollyDuration;
			float currentFollowHeight = Mathf.Lerp(focusCameraFollowHeight * dollyDistanceMultiplier, focusCameraFollowHeight, progress);
			float currentFollowDistance = Mathf.Lerp(focusCameraFollowDistance * dollyDistanceMultiplier, focusCameraFollowDistance, progress);
			SetFocusCameraView(currentFollowHeight, currentFollowDistance);

			timer += Time.deltaTime;
			yield return null;
		}

		focusReady = true;
		dismissWindow = false;

		while (!dismissWindow) { // wait for dismissal
			yield return null;
		}

		// Restore World Up to Main Camera (and Cube Manager as a parent of camera positioners)
		focusReady = false;
		cameraManager.RestoreWorldUp();

		// again, unless dismissed during expansion, height should be max
		// The focus camera and thus Rendered Image will stay at main camera values, till restored below to default
		// This allows the Image to gracefully close
		float closeTime = 0;
		while (currentCameraHeight > 1) { // close window
			currentCameraHeight = Mathf.Clamp(cameraHeight - (closeTime / windowOpenCloseDuration) * cameraHeight, 1, cameraHeight);
			UpdateImageHeight(currentCameraHeight);
			closeTime += Time.deltaTime;
			yield return null;
		}
		canvasGroup.alpha = 0;
		canvasGroup.interactable = false;
		focusUI.SetActive(false);

		// Restore FocusCamera back to a Childof DIG and set it back to its original position
		transform.SetParent(mainCameraTransform);
		transform.localPosition = startLocalPosition;

		focusCollider.enabled = false;
		focusCamera.enabled = false;

		// Restore Lock at very end
		if (lockController != null) {
			lockController.Unlock();
		}
	}
}
