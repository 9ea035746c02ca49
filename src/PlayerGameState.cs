using UnityEngine;

/// <summary>
/// Secures player game state preferences and information between
/// game sessions.
/// </summary>
public static class PlayerGameState
{
    /// <summary>
    /// Gets whether this is a new game for this player session (i.e. a
    /// player that has never played this game before or selected Start
    /// New Game).
    /// </summary>
    /// <value>Whether this is a new game.</value>
    public static bool IsNewGame => IsContinuingGame == false && !IsLevelUnlocked(Constants.SCENE_FIRST_LEVEL);

    /// <summary>
    /// Gets or sets whether we are continuing a saved game.
    /// </summary>
    /// <value>Whether we are continuing a saved game.</value>
    public static bool IsContinuingGame
    {
        get
        {
            return PlayerPrefs.GetInt("PreferenceContinueGame", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("PreferenceContinueGame", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Gets or sets whether this player has completed the game 
    /// for this session.
    /// </summary>
    /// <value>Whether the game is complete.</value>
    public static bool GameComplete { get; set; }

    /// <summary>
    /// Gets or sets whether this user has unlocked the full game.
    /// </summary>
    /// <value>Whether game is unlocked.</value>
    public static bool IsFullGame
    {
        get
        {
            return GameConfig.GetFullGameUnlocked() || PlayerPrefs.GetInt("FullGame", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("FullGame", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Gets or sets number of times a user has launched
    /// the game.
    /// </summary>
    /// <value>Number of launches.</value>
    public static int GameLaunches
    {
        get
        {
            return PlayerPrefs.GetInt("PreferenceLaunches", 0);
        }
        set
        {
            PlayerPrefs.SetInt("PreferenceLaunches", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Gets or sets whether the user wants Music on.
    /// </summary>
    /// <value>Whether user wants music on.</value>
    public static bool MusicEnabled
    {
        get
        {
            return PlayerPrefs.GetInt("PreferenceMusic", 1) > 0;
        }
        set
        {
            PlayerPrefs.SetInt("PreferenceMusic", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Gets or sets whether the user wants sound on.
    /// </summary>
    /// <value>Whether user wants sound on.</value>
    public static bool SoundEnabled
    {
        get
        {
            return PlayerPrefs.GetInt("PreferenceSound", 1) > 0;
        }
        set
        {
            PlayerPrefs.SetInt("PreferenceSound", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Gets or sets whether the user wants Hints on.
    /// </summary>
    /// <value><c>true</c> if hints enabled; otherwise, <c>false</c>.</value>
    public static bool HintsEnabled
    {
        get
        {
            return PlayerPrefs.GetInt("PreferenceHints", 0) > 0;
        }
        set
        {
            PlayerPrefs.SetInt("PreferenceHints", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Gets or sets the language preference. Set to null or empty 
    /// string to clear.
    /// </summary>
    /// <value>The language preference.</value>
    public static string LanguagePreference
    {
        get
        {
            return PlayerPrefs.GetString("PreferenceLanguage", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("PreferenceLanguage", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Gets or sets the current level, if this level is in progress.
    /// </summary>
    /// <value>The current level name.</value>
    public static string CurrentLevel
    {
        get
        {
            return PlayerPrefs.GetString("PreferenceSaveStateLevel", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("PreferenceSaveStateLevel", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Gets or sets the save state's build version.
    /// </summary>
    /// <value>The build version of the game when the state was saved.</value>
    public static int Save_BuildVersion
    {
        get
        {
            return PlayerPrefs.GetInt("PreferenceSaveStateBuild", VersionBuild.build);
        }
        set
        {
            PlayerPrefs.SetInt("PreferenceSaveStateBuild", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Gets or sets the save state data.
    /// </summary>
    /// <value>JSON formatted state to set the environment back to the user's
    /// saved state.</value>
    public static string Save_StateData
    {
        get
        {
            return PlayerPrefs.GetString("PreferenceSaveStateData", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("PreferenceSaveStateData", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Gets or sets the save state player CAB ID.
    /// </summary>
    /// <value>The CAB ID of the player controlled bot in the save state.</value>
    public static int Save_PlayerCABID
    {
        get
        {
            return PlayerPrefs.GetInt("PreferenceSaveStatePlayerCabID", -1);
        }
        set
        {
            PlayerPrefs.SetInt("PreferenceSaveStatePlayerCabID", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Gets or sets the save state rotation data.
    /// </summary>
    /// <value>The save state rotation data.</value>
    public static string Save_RotationData
    {
        get
        {
            return PlayerPrefs.GetString("PreferenceSaveStateRotation", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("PreferenceSaveStateRotation", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Gets or sets the UUID from the LMS.
    /// </summary>
    public static string GBLXAPI_UUID
    {
        get
        {
            return PlayerPrefs.GetString("GBLXAPI_UUID", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("GBLXAPI_UUID", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Gets or sets the time the user has been playing the
    /// current level without completing it.  This may discount
    /// time away from the level.
    /// </summary>
    public static int GBLXAPI_SavedDuration
    {
        get
        {
            return PlayerPrefs.GetInt("PreferenceSavedLevelDuration", 0);
        }
        set
        {
            PlayerPrefs.SetInt("PreferenceSavedLevelDuration", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Unlocks a level.
    /// </summary>
    /// <param name="levelName">Level name.</param>
    public static void UnlockLevel(string levelName)
    {
        var levelKey = "PreferenceUnlockedLevel" + levelName;
        PlayerPrefs.SetInt(levelKey, Constants.PREF_VALUE_LEVEL_UNLOCKED);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Locks a level (use if a level were to be reset).
    /// </summary>
    /// <param name="levelName">Level name.</param>
    public static void LockLevel(string levelName)
    {
        var levelKey = "PreferenceUnlockedLevel" + levelName;
        PlayerPrefs.SetInt(levelKey, Constants.PREF_VALUE_LEVEL_LOCKED);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Determines whether the specified level is unlocked.
    /// </summary>
    /// <returns><c>true</c> if the specified level is unlocked;
    /// otherwise, <c>false</c>.</returns>
    /// <param name="levelName">Level name.</param>
    public static bool IsLevelUnlocked(string levelName)
    {
        var levelKey = "PreferenceUnlockedLevel" + levelName;
        return PlayerPrefs.GetInt(levelKey, Constants.PREF_VALUE_LEVEL_LOCKED) == Constants.PREF_VALUE_LEVEL_UNLOCKED;
    }
}
