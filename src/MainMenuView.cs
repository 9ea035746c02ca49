/*
 * For a new game, Init points both play-button texts at the "menu_play" key; otherwise their keys
 * stay as serialized.
 */
using UnityEngine;

public class MainMenuView : MenuView {
    [SerializeField]
    private LocalizedText playGameLocalizedText;
    [SerializeField]
    private LocalizedText playGameBackgroundLocalizedText;

    public override void Init() {
        if(PlayerGameState.IsNewGame) {
            playGameLocalizedText.key = playGameBackgroundLocalizedText.key = "menu_play";
        }
    }
}
