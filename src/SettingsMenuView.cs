using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SettingsMenuView : MenuView {
    [SerializeField] private Toggle musicToggle;
    [SerializeField] private Toggle soundToggle;
    [SerializeField] private Toggle hintsToggle;

    [SerializeField] private Transform languagePanel;

    [SerializeField] private TextMeshProUGUI versionText;

    // Configure on init since settings objects only change when the game is started
    public override void Init() {
        musicToggle.isOn = PlayerGameState.MusicEnabled;
        soundToggle.isOn = PlayerGameState.SoundEnabled;
        hintsToggle.isOn = PlayerGameState.HintsEnabled;

        versionText.text = "Version " + Application.version;
        versionText.text = versionText.text + " - Build " + GameConfig.GetAndroidBundleVersionCode();

        ToggleLanguageSettings(false);
    }

    // Configure each time the menu appears because:
    //      1) New languages could be downloaded and made available
    //      2) Toggle states can be changed by another UI element (e.g. the hamburger menu)
    public override void OnEnter() {
        base.OnEnter();

        musicToggle.GetComponent<ToggleSpriteSwap>().SetSprites();
        soundToggle.GetComponent<ToggleSpriteSwap>().SetSprites();
        hintsToggle.GetComponent<ToggleSpriteSwap>().SetSprites();

        ToggleLanguageSettings(false);
    }

    public void ToggleLanguageSettings(bool visible) {
        languagePanel.gameObject.SetActive(visible);
    }
}
