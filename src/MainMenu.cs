/*
 * Runs the main menu, where a player character walks between menu stations and panels open and
 * close. Start restores audio settings and initializes the views with toggle reporting switched
 * off, then fades out the background and, after two frames, jumps to the credits if the game was
 * just completed. Walk methods move the player through PlayerMenuMover and close the open panel.
 * Click handlers either open a panel through SetCurrentView or fade in the overlay and load
 * another scene once that fade ends. Toggles and most clicks send statements through
 * GBLXAPIInterface.
 */
using System.Collections;
using UnityEngine;

public class MainMenu : MonoBehaviour, ICheckConfig
{
    public CanvasGroup backgroundCanvasGroup;
    public CanvasGroup overlayCanvasGroup;

    [Header("Menu Panels")]
    public MenuView mainView;
    public MenuView howToPlayView;
    public MenuView creditsView;
    public MenuView settingsView;
    public MenuView moreView;
    public MenuView storyView;

    private PlayerMenuMover menuMover;
    private MenuView currentMenuView;
    /// <summary>
    /// True only while RestoreSettings and InitializeViews run in Start, so toggle handlers called
    /// during that setup send no statements.
    /// </summary>
    private bool skipToggleMessageXAPI;

    /// <summary>
    /// Destinations passed to PlayerMenuMover for walking or placing the player.
    /// </summary>
    public enum MenusEnum
    {
        Main,
        Play,
        Continue,
        HowToPlay,
        Settings,
        More,
        Credits,
        Story
    }

    void Awake()
    {
        menuMover = GetComponent<PlayerMenuMover>();
    }

    public void Start()
    {
        skipToggleMessageXAPI = true;

        RestoreSettings();
        InitializeViews();

        skipToggleMessageXAPI = false;

        StartCoroutine(FadeOutBackgroundCanvas());
        StartCoroutine(SetInitialPlayerPosition());
    }

    IEnumerator FadeOutBackgroundCanvas()
    {
        backgroundCanvasGroup.alpha = 1f;

        // Odd behavior if the startup "camera shift" has not occurred by here, so we pause for a moment.
        mainView.Pause();
        yield return new WaitForSeconds(0.3f);
        mainView.Unpause();

        // The background keeps blocking raycasts until its fade-out finishes.
        StartCoroutine(UITweens.FadeCanvasOut(backgroundCanvasGroup, Constants.MAIN_MENU_FADE_DURATION, () =>
        {
            backgroundCanvasGroup.blocksRaycasts = false;
        }));
    }

    void InitializeViews()
    {
        mainView.Init();
        howToPlayView.Init();
        creditsView.Init();
        settingsView.Init();
    }

    private IEnumerator SetInitialPlayerPosition()
    {
        // Waits for the end of two frames before it checks whether the player should be placed.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if (PlayerGameState.GameComplete)
        {
            mainView.OnExitImmediate();
            menuMover.SetPlayerPosition(MenusEnum.Credits);
            DIGUtil.GetCameraManager().SetCameraForContinue();
            // Cleared after use, so the credits jump and review request happen only once for each
            // completion.
            PlayerGameState.GameComplete = false;

            NativeReviewRequest.RequestReview();
        }

        yield return null;
    }

    #region DIG - check configs

    /// <summary>
    /// Both ICheckConfig members are empty.
    /// </summary>
    public void CheckConfigAtLevelSave()
    {
    }

    public void CheckConfigAtRunTime()
    {
    }

    #endregion

    #region Settings Handling

    private void RestoreSettings()
    {
        // Counted each time the menu scene starts.
        PlayerGameState.GameLaunches++;
        BackgroundMusicManager.ToggleMute(!PlayerGameState.MusicEnabled);
        SFXManager.ToggleMute(!PlayerGameState.SoundEnabled);
    }

    public void Quit()
    {
        Application.Quit();
    }

    #endregion

    #region State Transition

    /// <summary>
    /// Moves the open panel to the first sibling slot, which draws it behind its siblings, and
    /// calls OnExit. Does nothing when no panel is open.
    /// </summary>
    public void TransitionState()
    {
        if (currentMenuView != null)
        {
            currentMenuView.transform.SetAsFirstSibling();
            currentMenuView.OnExit();
            currentMenuView = null;
        }
    }

    #endregion

    #region Player Walking Triggers

    public void WalkToMainMenu()
    {
        menuMover.MovePlayer(MenusEnum.Main);
        TransitionState();
    }

    public void WalkToPlay()
    {
        menuMover.MovePlayer(MenusEnum.Play);
        TransitionState();
    }

    public void WalkToContinue()
    {
        menuMover.MovePlayer(MenusEnum.Continue);
        TransitionState();
    }

    public void WalkToHowToPlay()
    {
        menuMover.MovePlayer(MenusEnum.HowToPlay);
        TransitionState();
    }

    public void WalkToSettings()
    {
        menuMover.MovePlayer(MenusEnum.Settings);
        TransitionState();
    }

    public void WalkToCredits()
    {
        menuMover.MovePlayer(MenusEnum.Credits);
        TransitionState();
    }

    public void WalkToStory()
    {
        menuMover.MovePlayer(MenusEnum.Story);
        TransitionState();
    }

    #endregion

    #region UX Handling

    public void OnMainMenuClick()
    {
        SetCurrentView(mainView);
    }

    public void OnPlayClick()
    {
        // The overlay blocks raycasts at once, so no other button can be pressed during the fade.
        // The scene loads in the fade's completion callback, while the statement below is sent
        // immediately.
        overlayCanvasGroup.blocksRaycasts = true;
        StartCoroutine(UITweens.FadeCanvasIn(overlayCanvasGroup, Constants.MAIN_MENU_FADE_DURATION, () =>
         {
             PlayGame();
         }));

        GBLXAPIInterface.SendGameButtonStatement("New Game");
    }

    public void OnContinueClick()
    {
        overlayCanvasGroup.blocksRaycasts = true;
        StartCoroutine(UITweens.FadeCanvasIn(overlayCanvasGroup, Constants.MAIN_MENU_FADE_DURATION, () =>
         {
             ContinueGame();
         }));

        GBLXAPIInterface.SendGameButtonStatement("Resume");
    }

    public void OnLevelSelectClick()
    {
        overlayCanvasGroup.blocksRaycasts = true;
        StartCoroutine(UITweens.FadeCanvasIn(overlayCanvasGroup, Constants.MAIN_MENU_FADE_DURATION, () =>
         {
             LevelSelect();
         }));

        GBLXAPIInterface.SendGameButtonStatement("New Game");
    }

    public void OnHowToPlayClick()
    {
        GBLXAPIInterface.SendGameButtonStatement("HowToPlay");
        SetCurrentView(howToPlayView);
    }

    public void OnSettingsClick()
    {
        GBLXAPIInterface.SendGameButtonStatement("Settings");
        SetCurrentView(settingsView);
    }

    public void OnCreditsClick()
    {
        SetCurrentView(creditsView);
        GBLXAPIInterface.SendAboutStatement();
    }

    public void OnStoryClick()
    {
        overlayCanvasGroup.blocksRaycasts = true;
        StartCoroutine(UITweens.FadeCanvasIn(overlayCanvasGroup, Constants.MAIN_MENU_FADE_DURATION, () =>
         {
             StoryViewer();
         }));
        GBLXAPIInterface.SendGameButtonStatement("Story");
    }

    public void OnMoreClick()
    {
        SetCurrentView(moreView);
    }

    public void ToggleSFXMute(bool isOn)
    {
        SFXManager.ToggleMute(!isOn);
        if (!skipToggleMessageXAPI)
        {
            GBLXAPIInterface.SendToggleStatement("SFX", isOn);
        }
    }

    public void ToggleMusic(bool isOn)
    {
        BackgroundMusicManager.ToggleMute(!isOn);
        if (!skipToggleMessageXAPI)
        {
            GBLXAPIInterface.SendToggleStatement("Music", isOn);
        }
    }

    public void ToggleHints(bool isOn)
    {
        PlayerGameState.HintsEnabled = isOn;
        if (!skipToggleMessageXAPI)
        {
            GBLXAPIInterface.SendToggleStatement("Hints", isOn);
        }
    }

    public void SetLanguage(string languageCode)
    {
        LocalizationManager.LanguagePreference = languageCode;

        // BroadcastMessage reaches only this GameObject and its children, so only LocalizedText
        // components under it refresh.
        BroadcastMessage("RefreshText");
    }

    #endregion

    private void PlayNewGame()
    {
        PlayerGameState.IsContinuingGame = false;
        SceneLoader.Instance.LoadScene("IntroVideo");
    }

    private void ContinueGame()
    {
        PlayerGameState.IsContinuingGame = true;
        // An empty saved level falls back to the level selector scene.
        var levelName = string.IsNullOrEmpty(PlayerGameState.CurrentLevel) ? "LevelSelector" : PlayerGameState.CurrentLevel;
        SceneLoader.Instance.LoadScene(levelName);
    }

    private void PlayGame()
    {
        // A new game plays the intro video; otherwise play resumes like Continue.
        if (PlayerGameState.IsNewGame)
        {
            PlayNewGame();
        }
        else
        {
            ContinueGame();
        }
    }

    private void LevelSelect()
    {
        SceneLoader.Instance.LoadScene("LevelSelector");
    }

    private void StoryViewer()
    {
        SceneLoader.Instance.LoadScene("StoryViewerIntroVideo");
    }

    /// <summary>
    /// Closes any open panel before the next one enters, so at most one panel is current.
    /// </summary>
    private void SetCurrentView(MenuView nextView)
    {
        if (currentMenuView != null)
        {
            TransitionState();
        }
        currentMenuView = nextView;
        currentMenuView.OnEnter();
    }
}
