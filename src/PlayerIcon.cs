/*
 * Gives each player a clickable UI icon that comes from a shared prefab. The icon slides on and
 * off screen, fades its enabled image over the disabled one, and lists collected key icons.
 * CreatePlayerIcon must run first, because it builds the icon and caches the images, button and
 * key list that the other members use. AddPlayerIcon and RemovePlayerIcon slide the images
 * container and set IsActive. ActivatePlayerIcon and DeactivatePlayerIcon only fade the enabled
 * image, though ActivatePlayerIcon also sets IsActive. Clicking the icon asks PlayerManager to
 * focus this player.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public class PlayerIcon : MonoBehaviour
{
    public Sprite enabledIconSprite;
    public Sprite disabledIconSprite;

    public AnimationCurve tweenAnimationCurve;
    
    /// <summary>
    /// Static, so the prefab is loaded from Resources once and shared by all instances.
    /// </summary>
    private static Object playerIconPrefab;
    private GameObject playerIconGO;
    public GameObject PlayerIconGO
    {
        get 
		{
			return playerIconGO;	 
		}
    }

    private RectTransform imagesRectTransform;
    private Image iconDisabledImage;
    private Image iconEnabledImage;
    
    private Button iconButton;
    
    private PlayerManager playerManager;
    
    private bool isActive = false;
    public bool IsActive
    {
        get 
		{
			return isActive;	 
		}
    }

	// Keys
    public GameObject keyIconPrefab;
	private Transform keyListTransform;
    /// <summary>
    /// Holds one icon per key color, and AddKey ignores colors already present.
    /// </summary>
    private Dictionary<SwitchColor, GameObject> keyIcons;

    public void CreatePlayerIcon()
    {
        if (playerIconPrefab == null)
        {
            playerIconPrefab = Resources.Load("Prefabs/Player Icon", typeof(Object));
        }

        GameObject playerIconsGO = GameObject.Find("Player Icons");

        if (!playerIconsGO)
        {
            Debug.LogWarning("PlayerIcon: Created outside the UI. " + "Player Icons is missing and required in LevelMaster.");
        }

        // When "Player Icons" is missing, the icon is placed at the scene root.
        playerIconGO = (GameObject)Object.Instantiate(playerIconPrefab, playerIconsGO ? playerIconsGO.transform : null);
        playerIconGO.name = name + " Icon";

        if (playerIconsGO != null)
        {
            playerIconGO.transform.SetParent(playerIconsGO.transform);
        }

        // Configure vars
        imagesRectTransform = playerIconGO.transform.GetChild(0).GetComponent<RectTransform>();

        iconButton = playerIconGO.GetComponent<Button>();
        iconButton.onClick.AddListener(() => 
            {
                SelectIcon();
            });

        iconDisabledImage = playerIconGO.transform.Find("Images/Disabled Image").GetComponent<Image>();
        iconEnabledImage = playerIconGO.transform.Find("Images/Enabled Image").GetComponent<Image>();
        iconDisabledImage.sprite = disabledIconSprite;
        iconEnabledImage.sprite = enabledIconSprite;

        // for keys
        keyListTransform = playerIconGO.transform.GetChild(0).Find("Keys").transform;
        keyIcons = new Dictionary<SwitchColor, GameObject>();

        // Icons are resized only when both sprites are assigned.
        if (enabledIconSprite != null && disabledIconSprite != null)
        {
            iconEnabledImage.rectTransform.sizeDelta = new Vector2(Constants.PLAYER_SELECT_ICON_SIZE, Constants.PLAYER_SELECT_ICON_SIZE);
            iconDisabledImage.rectTransform.sizeDelta = new Vector2(Constants.PLAYER_SELECT_ICON_SIZE, Constants.PLAYER_SELECT_ICON_SIZE);
        }
        else
        {
            Debug.LogWarning("PlayerIcon: Please set sprites for PlayerIcon in the inspector.");
        }

        // enabled by default but disabled
        SetAsDisabled();
    }

    /// <summary>
    /// Finds PlayerManager on the object named "Cube Manager" on first use, then passes this
    /// GameObject so the manager can look up its index.
    /// </summary>
    public void SelectIcon()
    {
        if (playerManager == null)
        {
            playerManager = GameObject.Find("Cube Manager").GetComponent<PlayerManager>();
        }

        if (playerManager != null)
        {
            playerManager.FocusPlayer(gameObject);
        }
    }

    public void ActivatePlayerIcon()
    {
        isActive = true;
        StartCoroutine(FadeIconIn());
    }

    public void DeactivatePlayerIcon()
    {
        StartCoroutine(FadeIconOut());
    }

    public void AddPlayerIcon()
    {
        if (!isActive)
        {
            isActive = true;
            StartCoroutine(MoveIconIn());
        }
    }

    public void RemovePlayerIcon()
    {
        if (isActive)
        {
            isActive = false;
            StartCoroutine(MoveIconOut());
        }
    }

    // key for color
    public void AddKey(ObjectKey key)
    {
        if (keyIcons.ContainsKey(key.KeyColor))
        {
            return;
        }

        GameObject go = Instantiate(keyIconPrefab, keyListTransform);
        keyIcons.Add(key.KeyColor, go);
        go.GetComponent<Image>().sprite = key.keyIcon;
    }

    public void RemoveKey(SwitchColor key)
    {
        if (!keyIcons.ContainsKey(key))
        {
            return;
        }

        Destroy(keyIcons[key]);
        keyIcons.Remove(key);
    }

    /// <summary>
    /// Lowers alpha by PLAYER_ICON_FADE_RATE each frame. The last step can go below zero, so
    /// SetIconFaded then sets it to exactly 0. With a rate of 0.25, alpha runs 1, 0.75, 0.5, 0.25,
    /// 0 over four frames.
    /// </summary>
    private IEnumerator FadeIconOut()
    {
        if (iconEnabledImage != null)
        {
            Color fadeColor = iconEnabledImage.color;
            while (fadeColor.a > 0f)
            {
                fadeColor.a -= Constants.PLAYER_ICON_FADE_RATE;
                iconEnabledImage.color = fadeColor;
                yield return null;
            }

            SetIconFaded();
        }
    }

    /// <summary>
    /// Raises alpha each frame until it reaches at least 1.
    /// </summary>
    private IEnumerator FadeIconIn()
    {
        if (iconEnabledImage != null)
        {
            Color fadeColor = iconEnabledImage.color;
            while (fadeColor.a < 1f)
            {
                fadeColor.a += Constants.PLAYER_ICON_FADE_RATE;
                iconEnabledImage.color = fadeColor;
                yield return null;
            }
        }
    }

    public void SetAsActive()
    {
        iconEnabledImage.color = Color.white;
        playerIconGO.SetActive(true);
    }

    public void SetAsDisabled()
    {
        SetIconFaded();
        playerIconGO.SetActive(false);
    }

    private void SetIconFaded()
    {
        Color color = Color.white;
        color.a = 0f;
        iconEnabledImage.color = color;
    }

    /// <summary>
    /// The disabled image is cleared for the first frame after activation, so it is not drawn at
    /// its old position. The tween then places it at PLAYER_ICON_OFFSCREEN_X and slides it to
    /// PLAYER_ICON_ONSCREEN_X.
    /// </summary>
    private IEnumerator MoveIconIn()
    {
        if (iconDisabledImage != null)
        {
            playerIconGO.SetActive(true);
            iconButton.interactable = true;

            Color lastColor = iconDisabledImage.color;
            iconDisabledImage.color = Color.clear;

            yield return null;

            iconDisabledImage.color = lastColor;

            Vector3 startPos = imagesRectTransform.localPosition;
            startPos.x = Constants.PLAYER_ICON_OFFSCREEN_X;

            Vector3 endPos = imagesRectTransform.localPosition;
            endPos.x = Constants.PLAYER_ICON_ONSCREEN_X;
            yield return StartCoroutine(TweenIcon(startPos, endPos));
        }
    }

    /// <summary>
    /// Snaps the icon off-screen and deactivates it at once, leaving IsActive unchanged.
    /// </summary>
    public void HideIcon()
    {
        Vector3 iconPosition = imagesRectTransform.localPosition;
        iconPosition.x = Constants.PLAYER_ICON_OFFSCREEN_X;
        imagesRectTransform.localPosition = iconPosition;
        playerIconGO.SetActive(false);
        iconButton.interactable = false;
    }
    
    private IEnumerator MoveIconOut()
    {
        iconButton.interactable = false;

        Vector3 startPos = imagesRectTransform.localPosition;
        Vector3 endPos = imagesRectTransform.localPosition;
        endPos.x = Constants.PLAYER_ICON_OFFSCREEN_X;

        yield return StartCoroutine(TweenIcon(startPos, endPos));
        // If AddPlayerIcon ran during the slide, IsActive is true again and the icon stays active.
        if (!isActive)
        {
            playerIconGO.SetActive(false);
        }
    }

    /// <summary>
    /// Maps elapsed time over PLAYER_ICON_TWEEN_DURATION through the curve, and Vector3.Lerp clamps
    /// the result to the segment. The last step stays below 1, so the final line snaps the icon to
    /// endPos. A 0.5 s duration at 60 fps takes about 30 frames.
    /// </summary>
    private IEnumerator TweenIcon(Vector3 startPos, Vector3 endPos)
    {
        float time = Constants.PLAYER_ICON_TWEEN_DURATION;
        float timer = 0f;
        while (timer < time)
        {
            float step = timer / time;
            float lerpAmount = tweenAnimationCurve.Evaluate(step);
            imagesRectTransform.localPosition = Vector3.Lerp(startPos, endPos, lerpAmount);
            timer += Time.deltaTime;
            yield return null;
        }

        imagesRectTransform.localPosition = endPos;
    }
}
