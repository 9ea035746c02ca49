/*
 * Button handlers for the bonus-level menu. One loads the level described by the
 * inspector-assigned config. The other two load the MainMenu scene, after setting or clearing
 * PlayerGameState.GameComplete.
 */
using UnityEngine;

public class BonusLevelMenuController : MonoBehaviour {
    [SerializeField] private LevelConfigData bonusLevelStartConfig;

    public void PlayBonusLevelsOnClick() {
        SceneLoader.Instance.LoadLevel(bonusLevelStartConfig);
    }

    public void CreditsOnClick() {
        PlayerGameState.GameComplete = true;
        SceneLoader.Instance.LoadScene("MainMenu");
    }

    public void MainMenuOnClick() {
        PlayerGameState.GameComplete = false;
        SceneLoader.Instance.LoadScene("MainMenu");
    }
}
