using UnityEngine;

/// <summary>
/// The game's settings asset, loaded once from Resources at Constants.GAME_CONFIG_PATH.
/// </summary>
public class GameConfig : ScriptableObject
{
    [SerializeField] private bool feedbackEnabled;
    [SerializeField] private bool fullGameUnlocked;
    [SerializeField] private int androidBundleVersionCode;

    /// <summary>
    /// URL of the learning record store that xAPI statements are posted to; empty sends nothing.
    /// </summary>
    [SerializeField] private string xAPIEndpoint = string.Empty;

    // Resources folder holding one LevelConfigData per level (see LevelConfig's header)
    private const string LEVEL_CONFIGS_PATH = "Config/LevelConfig";

    private static GameConfig instance;

    private static GameConfig Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<GameConfig>(Constants.GAME_CONFIG_PATH);
            }
            return instance;
        }
    }

    /// <summary>
    /// Whether the feedback form is shown.
    /// </summary>
    public static bool GetFeedbackEnabled()
    {
        return Instance.feedbackEnabled;
    }

    /// <summary>
    /// Whether this build comes with the full game unlocked.
    /// </summary>
    public static bool GetFullGameUnlocked()
    {
        return Instance.fullGameUnlocked;
    }

    /// <summary>
    /// The build's bundle version code, shown in the settings menu.
    /// </summary>
    public static int GetAndroidBundleVersionCode()
    {
        return Instance.androidBundleVersionCode;
    }

    /// <summary>
    /// The URL that xAPI statements are posted to, or an empty string.
    /// </summary>
    public static string GetXAPIEndpoint()
    {
        return Instance.xAPIEndpoint;
    }

    /// <summary>
    /// All level configurations in the Resources folder, in no set order (callers sort or
    /// match them by name).
    /// </summary>
    public static LevelConfigData[] GetLevelConfigs()
    {
        return Resources.LoadAll<LevelConfigData>(LEVEL_CONFIGS_PATH);
    }
}
