using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes and levels. A level is loaded on top of a fresh LevelMaster scene (the
/// GameStateManager and UI), which is told through OnLevelLoadStart and OnLevelLoadComplete.
/// Persists between scenes.
/// </summary>
public class SceneLoader : MonoBehaviour
{
    public delegate void LevelLoadEvent(LevelConfigData configData);

    /// <summary>
    /// Raised once LevelMaster is loaded, before the level itself is loaded.
    /// </summary>
    public event LevelLoadEvent OnLevelLoadStart;

    /// <summary>
    /// Raised once the loaded scene's objects have started; the data is null for a scene
    /// that is not loaded as a level (e.g. the main menu).
    /// </summary>
    public event LevelLoadEvent OnLevelLoadComplete;

    private static SceneLoader instance;

    /// <summary>
    /// The SceneLoader in the scene, or one made on its own GameObject on first use; kept
    /// across scenes.
    /// </summary>
    public static SceneLoader Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SceneLoader>();
                if (instance == null)
                {
                    instance = new GameObject("SceneLoader").AddComponent<SceneLoader>();
                }
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    /// <summary>
    /// Loads a scene by name: a level goes through LoadLevel, any other scene replaces
    /// the loaded ones. The paywall level loads the store instead without the full game.
    /// </summary>
    /// <param name="sceneName">Scene name.</param>
    public void LoadScene(string sceneName)
    {
        if (IsBehindPaywall(sceneName))
        {
            sceneName = Constants.SCENE_STORE;
        }

        // The main menu has a level config too, but is loaded as a scene of its own
        if (sceneName != Constants.SCENE_MAIN_MENU)
        {
            LevelConfigData config = Array.Find(GameConfig.GetLevelConfigs(), x => x.name == sceneName);
            if (config != null)
            {
                LoadLevel(config);
                return;
            }
        }

        StartCoroutine(LoadSceneCR(sceneName));
    }

    /// <summary>
    /// Loads LevelMaster afresh and the level's scene on top of it. The paywall level
    /// loads the store instead without the full game.
    /// </summary>
    /// <param name="config">The level's configuration.</param>
    public void LoadLevel(LevelConfigData config)
    {
        if (IsBehindPaywall(config.name))
        {
            LoadScene(Constants.SCENE_STORE);
            return;
        }

        StartCoroutine(LoadLevelCR(config));
    }

    private static bool IsBehindPaywall(string sceneName)
    {
        return sceneName == Constants.LEVEL_PAYWALL && !PlayerGameState.IsFullGame;
    }

    private IEnumerator LoadSceneCR(string sceneName)
    {
        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);

        // Let the scene's objects start
        yield return null;

        RunConfigChecks(sceneName);

        if (OnLevelLoadComplete != null)
        {
            OnLevelLoadComplete(null);
        }
    }

    private IEnumerator LoadLevelCR(LevelConfigData config)
    {
        yield return SceneManager.LoadSceneAsync(Constants.SCENE_LEVEL_MASTER, LoadSceneMode.Single);

        if (OnLevelLoadStart != null)
        {
            OnLevelLoadStart(config);
        }

        yield return SceneManager.LoadSceneAsync(config.name, LoadSceneMode.Additive);

        // Let the level's objects start (LevelConfig finds its Beacon in Start)
        yield return null;

        RunConfigChecks(config.name);

        if (OnLevelLoadComplete != null)
        {
            OnLevelLoadComplete(config);
        }
    }

    /// <summary>
    /// Runs the runtime configuration checks of every ICheckConfig in the scene.
    /// </summary>
    private static void RunConfigChecks(string sceneName)
    {
        Scene scene = SceneManager.GetSceneByName(sceneName);
        if (!scene.IsValid())
        {
            return;
        }

        foreach (GameObject root in scene.GetRootGameObjects())
        {
            foreach (ICheckConfig checkConfig in root.GetComponentsInChildren<ICheckConfig>())
            {
                checkConfig.CheckConfigAtRunTime();
            }
        }
    }
}
