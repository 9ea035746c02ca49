/*
 * Lets the player page through each level's opening and closing story images, then loads the outro
 * after the last level's closing page. Start builds two parallel lists, configs and unlock flags,
 * from build scenes that have a matching config and aren't excluded. levelConfigPos indexes both
 * lists, and whether a page is opening or closing is read from the sprite name ending in "_A".
 * Every page change fades the image out, swaps sprites and buttons, and fades back in while the UI
 * is not interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;

public class StoryViewer : MonoBehaviour
{
	public Image storyImage, numberImage;
    public CanvasGroup imageCanvasGroup;
    public CanvasGroup numberCanvasGroup;
    public CanvasGroup uiCanvasGroup;

	/// <summary>
	/// Index into both levelConfigs and levelUnlockStatusList; it starts at 0, so the viewer opens
	/// on the first level in build order.
	/// </summary>
	private int levelConfigPos;
	
    private List<LevelConfigData> levelConfigs;
	private GameObject nextImageButton;
	private GameObject previousImageButton;
	private DateTime startPressTime;

	/// <summary>
	/// Entry i says whether level i is unlocked and decides whether the next button shows on that
	/// level's opening page.
	/// </summary>
	private List<bool> levelUnlockStatusList;
	
    public void Start()
	{
		nextImageButton = GameObject.Find("NextImage");
		previousImageButton = GameObject.Find("PreviousImage");

        imageCanvasGroup.alpha = 0;
        imageCanvasGroup.interactable = false;

		DIGUtil.ResizeImageForScreen(storyImage);
        DIGUtil.ResizeImageForScreen(numberImage);
        
        // Scene config names aren't serialized anywhere so we need to sort them here when getting them from the resources folder
		LevelConfigData[] configs = GameConfig.GetLevelConfigs();
		// Final list order comes from the build-index loop below, not from this sort.
		Array.Sort(configs, delegate(LevelConfigData a, LevelConfigData b)
		{
			return a.name.CompareTo(b.name);
		});

        levelConfigs = new List<LevelConfigData>();
        levelUnlockStatusList = new List<bool>();
		
		// Filtering the list of configs for only those in the EditorBuildSettings list in case a level existed in the past but now doesn't
		for(int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
		{
			// Scene paths are reduced to bare names, e.g. Assets/Scenes/Level01.unity gives
			// Level01, and those names are matched against config names.
			string sceneName = Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i));
			if(!Constants.CONFIG_EXCLUSION_LIST.Contains(sceneName))
            {
                LevelConfigData levelConfig = Array.Find(configs, x => x.name == sceneName);
                if (levelConfig != null)
                {
                    levelConfigs.Add(levelConfig);
                    levelUnlockStatusList.Add(PlayerGameState.IsLevelUnlocked(sceneName));
                }
            }
		}

        // Needs at least one config to match a build scene; with an empty list this index 0
        // throws.
        storyImage.sprite = levelConfigs[levelConfigPos].openingStorySprite;
        numberImage.sprite = levelConfigs[levelConfigPos].levelNumberSprite;
        previousImageButton.SetActive(false);

        // A locked first level hides the next button, so its closing page can't be reached.
        if (!levelUnlockStatusList[levelConfigPos])
        {
            nextImageButton.SetActive(false);
        }

        StartCoroutine(OpeningFadeIn());
	}

    private IEnumerator OpeningFadeIn()
    {
        yield return new WaitForSeconds(0.5f);
        imageCanvasGroup.alpha = 0;
        imageCanvasGroup.interactable = false;

        yield return UITweens.FadeCanvasIn(imageCanvasGroup, Constants.LEVEL_SELECTOR_STORY_IMAGE_FADE_DURATION);
        imageCanvasGroup.alpha = 1;
        imageCanvasGroup.interactable = true;
    }

    public void NextImage()
    {
        // Blocks UI input and cancels any running fade or page change, so rapid taps can't run two
        // transitions at once.
        uiCanvasGroup.interactable = false;
        StopAllCoroutines();
        StartCoroutine(NextImageCoroutine());
    }

    private IEnumerator NextImageCoroutine()
    {
        yield return UITweens.FadeCanvasOut(imageCanvasGroup, Constants.LEVEL_SELECTOR_STORY_IMAGE_FADE_DURATION);
        imageCanvasGroup.alpha = 0;
        imageCanvasGroup.interactable = false;

        if (storyImage.sprite.name.EndsWith("_A")) //on opening story page, go to closing story page
        {
            storyImage.sprite = levelConfigs[levelConfigPos].closingStorySprite;
            numberImage.enabled = false;
        }
        else  //on closing story page, go to the next level's opening story page
        {
            // From the last level's closing page there is nothing ahead, so the outro scene loads
            // instead.
            if (levelConfigPos == levelConfigs.Count - 1)
            {
                SceneLoader.Instance.LoadScene("OutroVideo");
                yield break;
            }

            levelConfigPos++;
            if (levelConfigPos >= levelConfigs.Count)
            {
                levelConfigPos = 0;
            }

            storyImage.sprite = levelConfigs[levelConfigPos].openingStorySprite;
            numberImage.sprite = levelConfigs[levelConfigPos].levelNumberSprite;
            numberImage.enabled = true;

            // The next button shows on an opening page only when that level is unlocked.
            if (levelUnlockStatusList[levelConfigPos])
            {
                nextImageButton.SetActive(true);
            }
            else
            {
                nextImageButton.SetActive(false);
            }
        }

        // After moving forward there is always a page behind.
        previousImageButton.SetActive(true);

        yield return UITweens.FadeCanvasIn(imageCanvasGroup, Constants.LEVEL_SELECTOR_STORY_IMAGE_FADE_DURATION);
        imageCanvasGroup.alpha = 1;
        imageCanvasGroup.interactable = true;
        uiCanvasGroup.interactable = true;
    }

    public void PreviousImage()
    {
        uiCanvasGroup.interactable = false;
        StopAllCoroutines();
        StartCoroutine(PreviousImageCoroutine());
    }

    private IEnumerator PreviousImageCoroutine()
    {
        yield return UITweens.FadeCanvasOut(imageCanvasGroup, Constants.LEVEL_SELECTOR_STORY_IMAGE_FADE_DURATION);
        imageCanvasGroup.alpha = 0;
        imageCanvasGroup.interactable = false;
        
        if(storyImage.sprite.name.EndsWith("_A")) //on opening story page, go back to the previous level's closing story page
        {
            // Stepping back before index 0 wraps to the last level.
            levelConfigPos--;
            if (levelConfigPos < 0)
            {
                levelConfigPos = levelConfigs.Count - 1;
            }
            storyImage.sprite = levelConfigs[levelConfigPos].closingStorySprite;
            numberImage.enabled = false;
        }
        else
        {
            storyImage.sprite = levelConfigs[levelConfigPos].openingStorySprite;
            numberImage.sprite = levelConfigs[levelConfigPos].levelNumberSprite;
            numberImage.enabled = true;
            // Level 0's opening page is the first page, so there is nothing to go back to.
            if (levelConfigPos == 0)
            {
                previousImageButton.SetActive(false);
            }
        }

        // Any backward step leaves a page ahead, so next is shown whatever the unlock state.
        nextImageButton.SetActive(true);

        yield return UITweens.FadeCanvasIn(imageCanvasGroup, Constants.LEVEL_SELECTOR_STORY_IMAGE_FADE_DURATION);
        imageCanvasGroup.alpha = 1;
        imageCanvasGroup.interactable = true;
        uiCanvasGroup.interactable = true;
    }

    public void LoadMainMenu()
    {
        StartCoroutine(LoadMainMenuCR());
    }

    public IEnumerator LoadMainMenuCR()
    {
        // The UI fades out over 0.2 s before the main menu scene loads.
        yield return UITweens.FadeCanvasOut(uiCanvasGroup, 0.2f);
        SceneLoader.Instance.LoadScene("MainMenu");
    }
}
