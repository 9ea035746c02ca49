/*
 * Gives a Toggle two looks. While on, it uses the sprites captured from the Toggle in Awake. While
 * off, it uses defaultSprite and spriteState from the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleSpriteSwap : MonoBehaviour {
    public Sprite defaultSprite;
    public SpriteState spriteState;

    private Toggle toggle;
    private Image targetGraphic;

    private Sprite origDefaultSprite;
    private SpriteState origSpriteState;

    void Awake( ) {
        toggle = GetComponent<Toggle>();
        targetGraphic = toggle.targetGraphic as Image;

        origDefaultSprite = targetGraphic.sprite;
        origSpriteState = toggle.spriteState;

        // The listener keeps the look in step with every value change; SetSprites can also be
        // called directly.
        toggle.onValueChanged.AddListener(SwapSprites);
    }

    public void SwapSprites(bool origSprites) {
        // The passed value is ignored; the toggle's current isOn decides the look.
        SetSprites();
    }

    public void SetSprites() {
        targetGraphic.sprite = toggle.isOn ? origDefaultSprite : defaultSprite;
        toggle.spriteState   = toggle.isOn ? origSpriteState   : spriteState;
    }
}
