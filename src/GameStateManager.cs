using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using gov.lorvavex.sylaria.dalterex.DIG;

/// <summary>
/// Handles switching between world simulation and cube placement states.
/// Persists between scenes.
/// </summary>
/// 
public class GameStateManager : MonoBehaviour
{
	CanvasGroup bgCanvasGroup;
	Text puzzleIdentifier;
	string levelName = string.Empty;
	LevelConfig levelConfig;

	Image storyImage, numberImage;
	CanvasGroup storyCanvasGroup;
	Sprite storyClosingSprite, storyNextSprite, nextNumberSprite;

	private SessionManager sessionManager;
	private LevelConfigData currentLevelData;
	private GameObject loadingText;
	private GameObject nextStoryPanelButton;
	private GameObject nextLevelButton;
	private HamburgerMenuView hamburgerView;
	private bool levelComplete;
	private Beacon targetBeacon;


	void Awake ()
	{
		// Set target frame rate to 60 or 30 fps depending on device's processor performance
		var perfClass = DeviceInfo.GetProcessorPerformanceClass ();
		Application.targetFrameRate = ((int)perfClass <= (int)DeviceInfo.ProcessorPerformanceClass.Medium ? Constants.APP_TARGET_FRAME_RATE_SLOW : Constants.APP_TARGET_FRAME_RATE);// Even level 1 can't run 60fps on some phones. Cap the fps to prevent them from overheating
		Resources.UnloadUnusedAssets();

        bgCanvasGroup = GameObject.Find ("UI Background").GetComponent<CanvasGroup> ();
		storyImage = GameObject.Find ("StoryImage").GetComponent<Image> ();
		numberImage = GameObject.Find ("NumberImage").GetComponent<Image>();
		storyCanvasGroup = storyImage.GetComponent<CanvasGroup> ();
		puzzleIdentifier = GameObject.Find ("Puzzle Identifier").GetComponent<Text> ();
		loadingText = GameObject.Find("LoadingText");
		nextStoryPanelButton = GameObject.Find("NextStoryPanelButton");
		nextLevelButton = GameObject.Find ("NextLevelButton");
	    hamburgerView = GameObject.Find("HamburgerView").GetComponent<HamburgerMenuView>();

		// Ensure we start with full black background
		bgCanvasGroup.alpha = 1.0f;

		// Story image starts transparent
		storyCanvasGroup.alpha = 0.0f;
	}

	void Start ()
	{
		// Show feedback form according to GameConfig settings
		FindObjectOfType<EasyFeedback.FeedbackForm>().gameObject.SetActive(GameConfig.GetFeedbackEnabled());

		// Show loading text by default
		loadingText.SetActive(true);

		// Disable buttons by default
		nextStoryPanelButton.SetActive(false);
		nextLevelButton.SetActive(false);

		// Close hamburger menu by default
		hamburgerView.OnExit();

		// Set image size based on screen overlap
		DIGUtil.ResizeImageForScreen(storyImage);
		DIGUtil.ResizeImageForScreen(numberImage);
	}

	void OnEnable ()
	{
		SceneLoader.Instance.OnLevelLoadStart += StartLoadingLevel;
		SceneLoader.Instance.OnLevelLoadComplete += InitializeLoadedLevel;
	}

	void OnDisable ()
	{
		if (SceneLoader.Instance != null)
		{
			SceneLoader.Instance.OnLevelLoadStart -= StartLoadingLevel;
			SceneLoader.Instance.OnLevelLoadComplete -= InitializeLoadedLevel;
		}
	}

	void StartLoadingLevel (LevelConfigData configData)
	{
		if (configData.openingStorySprite != null)
		{
			storyImage.sprite = configData.openingStorySprite;
			numberImage.sprite = configData.levelNumberSprite;
			DIGUtil.ResizeImageForScreen(storyImage);
			DIGUtil.ResizeImageForScreen(numberImage);
			storyCanvasGroup.alpha = 1.0f;
		}
	}

	void InitializeLoadedLevel (LevelConfigData configData)
	{
		currentLevelData = configData;

		// If we've loaded the main menu directly, the LevelConfigData isn't assigned
		if (levelConfig == null)
		{
			var cubeManager = GameObject.Find ("Cube Manager");
			if (cubeManager != null)
			{
				levelConfig = cubeManager.GetComponent<LevelConfig> ();
				currentLevelData = levelConfig.levelConfigData; // necessary because of the main menu
				sessionManager = cubeManager.GetComponent<SessionManager> ();
			}
		}

		// Start music
		BackgroundMusicManager.Play (levelConfig.BackgroundMusicPlaylist);

		// Camera - Initiate CameraManager first to get the proper reference
		var cameraManager = DIGUtil.GetCameraManager ();
		cameraManager.InitCamera ();
		cameraManager.SetupCamera (levelConfig.cameraStartingPosition);
		cameraManager.SetPostProcessing (levelConfig.levelConfigData.skyLighting.postProcessing);
		var cameraCuller = cameraManager.GetComponent<CameraCuller> ();
		if (cameraCuller != null)
		{
			cameraCuller.SetupCameraCuller ();
		}

		// Get FocusCamera and set it up
		var focusCameraObject = GameObject.Find ("Camera Focus");
		if (focusCameraObject != null)
		{
			var focusCamera = focusCameraObject.GetComponent<FocusCamera> ();
			focusCamera.SetupCamera ();
		}

		// Initialize world controls with new camera reference
		var worldControls = GameObject.Find ("WorldControls").GetComponent<WorldControls> ();
		if (worldControls != null)
		{
			worldControls.UpdateReferences ();
		}

		// Subscribe to win state
		levelComplete = false;
		targetBeacon = levelConfig.TargetBeacon;
		if (targetBeacon)
		{
			targetBeacon.OnTrigger += LevelComplete;
		}

		// Story panel sprites
		storyClosingSprite = levelConfig.ClosingStorySprite;
		storyNextSprite = (levelConfig.NextLevelData != null ? levelConfig.NextLevelData.openingStorySprite : null);
		nextNumberSprite = (levelConfig.NextLevelData != null ? levelConfig.NextLevelData.levelNumberSprite : null);

		// Story fade in/out
		puzzleIdentifier.text = currentLevelData.name;
		levelName = currentLevelData.name;

		// Play level
		if (currentLevelData.name == "MainMenu")
		{
			StartMainMenu ();
		} else {
			StartCoroutine (ShowStoryOpeningPanel());
		}

		// Rebuild custom switch indicator controllers
		hamburgerView.CacheSwitchIndicatorControllers();
	}

	void UnloadCurrentLevel ()
	{
		// Unload current bots
		var playerIcons = GameObject.Find ("Player Icons");
		if (playerIcons != null)
		{
			var iconCount = playerIcons.transform.childCount;
			for (var i = iconCount - 1; i >= 0; i--)
			{
				Destroy (playerIcons.transform.GetChild (i).gameObject);
			}
		}

		// Unsubscribe to win state
		if (targetBeacon)
		{
			targetBeacon.OnTrigger -= LevelComplete;
		}
	}

	public void LoadNextLevel ()
	{
		UnloadCurrentLevel ();

		// Set scene to next scene
		if(currentLevelData.nextLevelData != null) 
		{
			currentLevelData = currentLevelData.nextLevelData;
			SceneLoader.Instance.LoadLevel(currentLevelData);
		} 
		else 
		{
			PlayerGameState.GameComplete = true;
			loadingText.SetActive(false);
			storyCanvasGroup.alpha = 0;
			string nextScene = string.IsNullOrEmpty(currentLevelData.nextScene) ? "OutroVideo" : currentLevelData.nextScene;
			SceneLoader.Instance.LoadScene(nextScene);
		}
	}

	//hamburger menu screen button
	public void ToggleHamburger () 
	{ 
		hamburgerView.Toggle();
	}

	public void RestartLevel ()
	{
		// Send GBLxAPI RESET statement before the level is unloaded and reloaded
		GBLXAPIInterface.SendResetStatement(Constants.GBLXAPI_SLOT_APP, currentLevelData.name);

		StartCoroutine (RestartLevelCR ());
	}
	
	IEnumerator RestartLevelCR ()
	{
		// Show loading text and story image
		bgCanvasGroup.alpha = 0.0f;
		storyCanvasGroup.alpha = 1.0f;
		loadingText.SetActive(true);

		yield return UITweens.FadeCanvasIn (bgCanvasGroup, Constants.STORY_UI_FADE_DURATION);

		SceneLoader.Instance.LoadLevel(currentLevelData);
	}

	public void LoadMainMenu ()
	{
		// Send GBLxAPI ABANDONED statement before leaving the level
		GBLXAPIInterface.SendLevelAbandonedStatement(Constants.GBLXAPI_SLOT_APP, currentLevelData.name);

		StartCoroutine (LoadMainMenuCR ());
	}
	
	IEnumerator LoadMainMenuCR ()
	{
		// Hide story image and show loading text
		bgCanvasGroup.alpha = 0.0f;
		storyCanvasGroup.alpha = 0.0f;
		loadingText.SetActive(true);

		yield return UITweens.FadeCanvasIn (bgCanvasGroup, Constants.STORY_UI_FADE_DURATION);

		SceneLoader.Instance.LoadScene ("MainMenu");
	}

	void StartMainMenu ()
	{
		// Fade in
		bgCanvasGroup.alpha = 0f;

		// Start music
		BackgroundMusicManager.Stop ();
		BackgroundMusicManager.Play (levelConfig.BackgroundMusicPlaylist);

		// Lock out main menu interaction
		var mainMenuCanvas = GameObject.Find ("Canvas").GetComponent<CanvasGroup> ();
		mainMenuCanvas.interactable = false;
		mainMenuCanvas.alpha = 0f;
	}

	void StartLevel ()
	{
		GBLXAPIInterface.SendLevelStartedStatement(Constants.GBLXAPI_SLOT_APP, currentLevelData.name);

		if (currentLevelData.name != "MainMenu")
		{
			var cameraManager = DIGUtil.GetCameraManager ();
			cameraManager.PositionCameraAtStart ();
			if (sessionManager != null && sessionManager.IsContinuing) {
				cameraManager.SetCameraForContinue ();
			}
		}

		// Play music
		BackgroundMusicManager.Play (levelConfig.BackgroundMusicPlaylist);
	}

	void LevelComplete ()
	{
		// Prevent multiple triggers
		if (levelComplete)
			return;
		else
			levelComplete = true;

		// Audio
		SFXManager.PlaySound("levelComplete");
		BackgroundMusicManager.Stop ();

		// First things first: save progress!
		UnlockCompletedLevel ();

		// Halt other coroutines
		StopAllCoroutines ();

		// Run story screen
		StartCoroutine (ShowStoryClosingPanel ());

		// Set this up here because it doesn't seem to get set after winning
		SetSaveToNextLevel();
	}

	/// <summary>
	/// Unlocks the completed level so it's available in the main menu.
	/// </summary>
	void UnlockCompletedLevel ()
	{
		if (currentLevelData != null) {
			PlayerGameState.UnlockLevel (currentLevelData.name);
		}
	}

  void SetSaveToNextLevel() {
    if (sessionManager != null) {
      var nextLevelData = currentLevelData.nextLevelData;
		string nextLevel = nextLevelData != null ? nextLevelData.name : string.Empty;
			sessionManager.SetSaveToNextLevel(nextLevel);
			}
	}

    IEnumerator ShowStoryOpeningPanel ()
	{
		// Pause so story image is clearly upfront
		yield return new WaitForSeconds (Constants.STORY_UI_SHOW_DURATION);

		StartLevel ();

		yield return UITweens.FadeCanvasOut (bgCanvasGroup, Constants.STORY_UI_FADE_DURATION);

		// Change our canvas groups so the loading text and story image disappear completely
		// "Next Level" should fade in at this point
		bgCanvasGroup.alpha = 0.0f;
		storyCanvasGroup.alpha = 0.0f;
	}

	IEnumerator ShowStoryClosingPanel ()
	{
		GBLXAPIInterface.SendLevelCompletedStatement(Constants.GBLXAPI_SLOT_APP, currentLevelData.name);

		numberImage.enabled = false;

		// Disable loading text
		loadingText.SetActive(false);

		bgCanvasGroup.alpha = 0.0f;
		storyCanvasGroup.alpha = 1.0f;
		storyImage.sprite = storyClosingSprite;
		DIGUtil.ResizeImageForScreen(storyImage);

		// Start next level's background music
		if (levelConfig.NextLevelData != null) 
		{
			BackgroundMusicManager.Play(levelConfig.NextLevelData.backgroundMusicPlaylist);
		}

		yield return new WaitForSeconds(Constants.GAME_OVER_DELAY_DURATION);

        // Ask for a review if this level is a review enabled level
        for (var i = 0; i < Constants.LEVELS_FOR_REVIEW_PROMPTS.Length; i++)
        {
            if (levelName.Equals(Constants.LEVELS_FOR_REVIEW_PROMPTS[i]))
            {
                NativeReviewRequest.RequestReview();
                break;
            }
        }

		nextStoryPanelButton.SetActive(true);

        yield return UITweens.FadeCanvasIn(bgCanvasGroup, Constants.STORY_UI_FADE_DURATION);
	}

	public void NextStoryPanelButtonPressed ()
	{
		StartCoroutine (FadeClosingToOpeningStoryPanel ());
	}

    IEnumerator FadeClosingToOpeningStoryPanel ()
	{
		// Fade out closing story image
		yield return UITweens.FadeCanvasOut (storyCanvasGroup, Constants.STORY_UI_FADE_DURATION);

		storyCanvasGroup.alpha = 0f;
		nextStoryPanelButton.SetActive (false);

		// Reveal the number image again (may have been disabled)
		numberImage.enabled = true;

		// Fade in next level's opening story image
		if(storyNextSprite != null) 
		{
			storyImage.sprite = storyNextSprite;
			numberImage.sprite = nextNumberSprite;
			DIGUtil.ResizeImageForScreen(storyImage);
			DIGUtil.ResizeImageForScreen(numberImage);

			nextLevelButton.SetActive (true);

			yield return UITweens.FadeCanvasIn (storyCanvasGroup, Constants.STORY_UI_FADE_DURATION);
		} 
		else 
		{
			LoadNextLevel ();
		}
	}

	public void NextLevelButtonPressed ()
	{
		// Disable button
		nextLevelButton.SetActive (false);

		loadingText.SetActive (true);

		LoadNextLevel ();
	}
}
