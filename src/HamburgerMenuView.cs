using UnityEngine;
using UnityEngine.UI;

public class HamburgerMenuView : MenuView {
    public Toggle musicToggle;
    public Toggle soundToggle;
    public Toggle hintsToggle;

    private CanvasGroup hamburgerBackground;
    private GameStateManager gameStateManager;

    private SwitchIndicatorController[] switchIndicatorControllers;

    // This will be set to true when triggering toggles programmatically instead of via clicking them manually
    private bool skipToggleMessageXAPI = false;

    public override void Start() {
        base.Start();

        gameStateManager = GameObject.Find("Game State Manager").GetComponent<GameStateManager>();

        hamburgerBackground = transform.Find("Background").GetComponent<CanvasGroup>();
        hamburgerBackground.alpha = 0.0f;

        RestoreButtonStates();
    }

    // Restore settings that were previously set
    private void RestoreButtonStates() {
        // Skip sending xAPI messages across for toggles in this initialization method
        skipToggleMessageXAPI = true;

        // Music toggle
        musicToggle.isOn = PlayerGameState.MusicEnabled;
        BackgroundMusicManager.ToggleMute(!musicToggle.isOn); // force state update
        // SFX toggle
        soundToggle.isOn = PlayerGameState.SoundEnabled;
        SFXManager.ToggleMute(!soundToggle.isOn); // force state update
        // Hints toggle
        hintsToggle.isOn = PlayerGameState.HintsEnabled;

        // Reset flag such that future toggles will send xAPI messages
        skipToggleMessageXAPI = false;
    }

    // Inherited from MenuView
    public override void OnEnter() {
        hamburgerBackground.interactable = true;
        hamburgerBackground.blocksRaycasts = true;
        StartCoroutine(UITweens.FadeCanvasIn(hamburgerBackground, 0.5f));

        base.OnEnter();
    }

    public override void OnExit() {
        hamburgerBackground.interactable = false;
        hamburgerBackground.blocksRaycasts = false;
        StartCoroutine(UITweens.FadeCanvasOut(hamburgerBackground, 0.5f));

        base.OnExit();
    }

    public void CacheSwitchIndicatorControllers() {
        switchIndicatorControllers = FindObjectsOfType<SwitchIndicatorController>();
    }

    /*-- SHARED FUNCTIONALITY WITH SETTINGS MENU VIEW --*/
    // Hamburger menu:
    public void LoadMainMenu() {
        gameStateManager.LoadMainMenu();
    }

    public void RestartLevel() {
        gameStateManager.RestartLevel();
    }

    // Both hamburger menu AND settings menu:
    public void ToggleSFXMute() {
        SFXManager.ToggleMute(!soundToggle.isOn);

        // xAPI
        if (!skipToggleMessageXAPI) {
            GBLXAPIInterface.SendToggleStatement("SFX", soundToggle.isOn);
        }
    }

    public void ToggleMusic() {
        BackgroundMusicManager.ToggleMute(!musicToggle.isOn);

        // xAPI
        if (!skipToggleMessageXAPI) {
            GBLXAPIInterface.SendToggleStatement("Music", musicToggle.isOn);
        }
    }

    public void ToggleHints() {
        PlayerGameState.HintsEnabled = hintsToggle.isOn;

        // xAPI
        if (!skipToggleMessageXAPI) {
            GBLXAPIInterface.SendToggleStatement("Hints", hintsToggle.isOn);
        }

        if (switchIndicatorControllers != null) {
            for (int i = 0; i < switchIndicatorControllers.Length; i++){
                if (switchIndicatorControllers[i] != null) {
                    switchIndicatorControllers[i].UpdateIndicators();
                }
            }
        }
    }
}
