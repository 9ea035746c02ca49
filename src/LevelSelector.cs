/*
 * Lets the player page through the playable levels, shown as a story image and a number image, and
 * start the chosen one. Start builds the level list once from the build-settings scenes that are
 * not excluded and have a matching config, then CycleToLastUnlockedLevel picks the starting index.
 * NextLevel and PreviousLevel disable the UI group, fade the image group out, move levelConfigPos,
 * refresh sprites and arrows through SetCurrentViewedLevel, and fade back in. The length of a
 * press on the lock control picks one of three unlock or lock actions, and each action tints the
 * story image.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelector : MonoBehaviour
{
    public Image storyImage;
    public Image numberImage;
    public CanvasGroup imageCanvasGroup;
    public CanvasGroup uiCanvasGroup;

    /// <summary>
    /// Index into levelConfigs, shared by every navigation and selection method.
    /// </summary>
    private int levelConfigPos = 0;
    private List<LevelConfigData> levelConfigs = null;
    private GameObject nextLevelButton = null;
    private GameObject prevLevelButton = null;
    private GameObject levelProgressButton = null;
    private DateTime startPressTime;

    // Use this for initialization
    public void Start()
    {
        // GameObject.Find only returns active objects, so these buttons must be active when the
        // scene starts; UpdateLevelArrowButtons later toggles them through these references.
        nextLevelButton = GameObject.Find("NextLevel");
        prevLevelButton = GameObject.Find("PrevLevel");
        levelProgressButton = GameObject.Find("LevelProgressButton");
        imageCanvasGroup.alpha = 0f;
        imageCanvasGroup.interactable = false;

        DIGUtil.ResizeImageForScreen(storyImage);
        DIGUtil.ResizeImageForScreen(numberImage);

        // Generate static list of level configs
        // This is done at Scene launch and the list is static
        // There are no changes to the level list in this app, so we can cache from the start.

        levelConfigs = new List<LevelConfigData>();
        LevelConfigData[] allLevelConfigs = GameConfig.GetLevelConfigs();
        // Iterating by build index makes the list order follow the build settings, not the order
        // of the config array.
        for (int sceneIdx = 0; sceneIdx < SceneManager.sceneCountInBuildSettings; sceneIdx++)
        {
            string levelName = Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(sceneIdx));
            if (Constants.CONFIG_EXCLUSION_LIST.Contains(levelName) == false)
            {
                // Array.Find returns the first config with this name, and a scene without a config
                // is left out of the list.
                LevelConfigData tmpLevelConfig = Array.Find(allLevelConfigs, x => x.name == levelName);
                if (tmpLevelConfig != null)
                    levelConfigs.Add(tmpLevelConfig);
            }
        }

        // Chooses the starting level and sets its sprites while the image group is still at alpha
        // 0.
        CycleToLastUnlockedLevel();

        StartCoroutine(OpeningFadeIn());
    }

    /// <summary>
    /// Walks forward while the current level is unlocked, stopping at the first locked level or at
    /// the last index. With four levels where only the first two are unlocked, starting at 0 it
    /// stops at 2; with all four unlocked it stops at 3.
    /// </summary>
    private void CycleToLastUnlockedLevel()
    {
    	while (levelConfigPos < levelConfigs.Count)
	    {
	        if (PlayerGameState.IsLevelUnlocked(levelConfigs[levelConfigPos].name)
                && levelConfigPos != levelConfigs.Count-1)
	        {
	        	print("CycleToLastUnlockedLevel: checking levelConfigPos " + levelConfigPos);
	            levelConfigPos++;
	        }
	        else
	        {
	            break;
	        }
	    }
	    SetCurrentViewedLevel();
    }

    private IEnumerator OpeningFadeIn()
    {
        yield return new WaitForSeconds(0.5f);

        // Alpha and interactable are set before and after the tween, so the end state does not
        // depend on where the tween leaves them.
        imageCanvasGroup.alpha = 0f;
        imageCanvasGroup.interactable = false;

        yield return UITweens.FadeCanvasIn(imageCanvasGroup);

        imageCanvasGroup.alpha = 1f;
        imageCanvasGroup.interactable = true;
    }

    public void StartLockUnlockPress()
    {
        startPressTime = DateTime.Now;
    }

    /// <summary>
    /// The branches are tested from the paywall threshold down, so the first threshold the hold
    /// exceeds wins. If the thresholds were 2, 4 and 6 seconds, a 5-second hold would lock all
    /// levels, and a hold under the unlock threshold would do nothing.
    /// </summary>
    public void ReleaseLockUnlockPress()
    {
        TimeSpan elapased = DateTime.Now - startPressTime;
        float holdTime = (float)elapased.TotalSeconds;
        if (holdTime > Constants.LEVEL_SELECTOR_UNLOCK_TO_PAYWALL_SECONDS_THRESHOLD)
        {
            UnlockToPaywall();
        }   
        else if (holdTime > Constants.LEVEL_SELECTOR_LOCK_HOLD_SECONDS_THRESHOLD)
        {
            LockAllLevels();
        }
        else if (holdTime > Constants.LEVEL_SELECTOR_UNLOCK_HOLD_SECONDS_THRESHOLD)
        {
            UnlockAllLevels();
        }   
    }

    /// <summary>
    /// Unlocks levels in list order until it reaches "M1L5", leaving that level and every later one
    /// unchanged; if no level has that name, every level is unlocked.
    /// </summary>
    public void UnlockToPaywall()
    {
        for (int i = 0; i < levelConfigs.Count; i++)
        {
            if (levelConfigs[i].name == "M1L5")
            {
                break;
            }
            PlayerGameState.UnlockLevel(levelConfigs[i].name);
        }

        // The next arrow depends on whether the current level is unlocked, so it is refreshed
        // after the lock state changes.
        UpdateLevelArrowButtons();
        StartCoroutine(FlashUnlock(Color.yellow));
    }

    public void UnlockAllLevels()
    {
        for (int i = 0; i < levelConfigs.Count; i++)
        {
            PlayerGameState.UnlockLevel(levelConfigs[i].name);
        }    

        UpdateLevelArrowButtons();
        StartCoroutine(FlashUnlock(Color.green));
    }

    public void LockAllLevels()
    {
        for (int i = 0; i < levelConfigs.Count; i++)
        {
            PlayerGameState.LockLevel(levelConfigs[i].name);
        }    

        UpdateLevelArrowButtons();
        StartCoroutine(FlashUnlock(Color.red));
    }

    /// <summary>
    /// Tints storyImage from white to the target color and back, each half lasting
    /// LEVEL_SELECTOR_FLASH_DURATION. Color.Lerp clamps the step, so a last frame where duration
    /// overshoots still lands on the end color.
    /// </summary>
    IEnumerator FlashUnlock(Color targetColor) 
    {
        float duration = 0;   
        Color startColor = Color.white;
        Color endColor = targetColor;
        while(duration < Constants.LEVEL_SELECTOR_FLASH_DURATION)
        {
            duration += Time.deltaTime;
            float step = duration/Constants.LEVEL_SELECTOR_FLASH_DURATION;
            storyImage.color = Color.Lerp(startColor, endColor, step);
            yield return null;
        }

        duration = 0;   
        startColor = targetColor;
        endColor = Color.white;
        while(duration < Constants.LEVEL_SELECTOR_FLASH_DURATION)
        {
            duration += Time.deltaTime;
            float step = duration/Constants.LEVEL_SELECTOR_FLASH_DURATION;
            storyImage.color = Color.Lerp(startColor, endColor, step);
            yield return null;
        }
    }

    public void NextLevel()
    {
        uiCanvasGroup.interactable = false;
        // Stops any fade, flash or earlier page turn on this component, so only one coroutine
        // moves levelConfigPos at a time.
        StopAllCoroutines();
        StartCoroutine(NextLevelCR());
    }
    private IEnumerator NextLevelCR()
    {
        yield return UITweens.FadeCanvasOut(imageCanvasGroup);

        imageCanvasGroup.alpha = 0f;
        imageCanvasGroup.interactable = false;

        levelConfigPos++;


        // Wraps from the last level to the first: with five levels, index 4 becomes 5 and then 0.
        if (levelConfigPos >= levelConfigs.Count)
            levelConfigPos = 0;

        SetCurrentViewedLevel();
        yield return UITweens.FadeCanvasIn(imageCanvasGroup);

        imageCanvasGroup.alpha = 1f;
        imageCanvasGroup.interactable = true;

        uiCanvasGroup.interactable = true;
    }

    /// <summary>
    /// The next arrow is shown only when the current level is unlocked; at index 0 the progress
    /// button takes the place of the previous arrow.
    /// </summary>
    private void UpdateLevelArrowButtons()
    {
        bool isUnlocked = PlayerGameState.IsLevelUnlocked(levelConfigs[levelConfigPos].name);
        nextLevelButton.SetActive(isUnlocked);

        if(levelConfigPos == 0)
        {
            prevLevelButton.SetActive(false);
            levelProgressButton.SetActive(true);
        }
        else
        {
            prevLevelButton.SetActive(true);
            levelProgressButton.SetActive(false);
        }
    }

    private void SetCurrentViewedLevel()
    {
        storyImage.sprite = levelConfigs[levelConfigPos].openingStorySprite;
        numberImage.sprite = levelConfigs[levelConfigPos].levelNumberSprite;
        UpdateLevelArrowButtons();
    }

    public void PreviousLevel()
    {
        uiCanvasGroup.interactable = false;
        StopAllCoroutines();
        StartCoroutine(PrevLevelCR());
    }
    private IEnumerator PrevLevelCR()
    {
        yield return UITweens.FadeCanvasOut(imageCanvasGroup);

        imageCanvasGroup.alpha = 0f;
        imageCanvasGroup.interactable = false;

        levelConfigPos--;

        // Stepping back from index 0 does not wrap to the end. The index is reset to 0 and then
        // moved forward to the last unlocked level.
        if (levelConfigPos < 0)
        {
            levelConfigPos = 0;
            CycleToLastUnlockedLevel();
        }
		else
		{
			SetCurrentViewedLevel();
		}
        
        yield return UITweens.FadeCanvasIn(imageCanvasGroup);

        imageCanvasGroup.alpha = 1f;
        imageCanvasGroup.interactable = true;

        uiCanvasGroup.interactable = true;
    }

    public void SelectLevel()
    {
        // Cleared before the scene loads, so a level chosen here starts fresh and does not resume.
        PlayerGameState.IsContinuingGame = false;
        StartCoroutine(SelectLevelCR());
    }
    private IEnumerator SelectLevelCR()
    {
        yield return UITweens.FadeCanvasOut(uiCanvasGroup);

        BackgroundMusicManager.Stop();
        string levelName = levelConfigs[levelConfigPos].name;
        // On a new game the first level goes through the intro video scene; any other choice loads
        // the level's scene directly.
        if (levelName == Constants.SCENE_FIRST_LEVEL && PlayerGameState.IsNewGame)
            SceneLoader.Instance.LoadScene("IntroVideo");
        else
            SceneLoader.Instance.LoadScene(levelConfigs[levelConfigPos].name);
    }

    public void LoadMainMenu()
    {
        StartCoroutine(LoadMainMenuCR());
    }
    public IEnumerator LoadMainMenuCR()
    {
        // Fades the whole UI group before the scene change.
        yield return UITweens.FadeCanvasOut(uiCanvasGroup);
        SceneLoader.Instance.LoadScene("MainMenu");
    }
}
