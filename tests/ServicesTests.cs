/*
 * Checks the shared services in isolation, each test building only the objects it needs: settings
 * that survive a host reset, the typed getters of JSONParser and what they return on a wrong type
 * or missing key, LocalizationManager lookups, how ReportSection renders, ElterenUtil finding
 * controllers on the object named as the cube manager, LockController's lock count, and a UITweens
 * fade that advances frame by frame.
 */
using System.Collections.Generic;
using EasyFeedback;
using UnityEngine;
using Xunit;

/// <summary>
/// J32: the services other jobs call (PlayerGameState, JSONParser, LocalizationManager, ReportSection,
/// ElterenUtil, LockController) and the frame-driven behaviour they rest on.
/// </summary>
public class ServicesTests : TestWorld
{
    [Fact]
    public void J32_PlayerGameStateKeepsSettingsAcrossARestart()
    {
        // The defaults of a fresh profile.
        Assert.True(PlayerGameState.MusicEnabled);
        Assert.True(PlayerGameState.SoundEnabled);
        Assert.False(PlayerGameState.HintsEnabled);
        Assert.True(PlayerGameState.IsNewGame);

        PlayerGameState.MusicEnabled = false;
        PlayerGameState.HintsEnabled = true;
        PlayerGameState.UnlockLevel(Constants.SCENE_FIRST_LEVEL);
        // Resetting the host and loading the same prefs file stands in for a restart, so the
        // values after it can only come from what was written.
        UnityHost.Reset();
        UnityHost.SetPrefsFile(prefsFile);

        Assert.False(PlayerGameState.MusicEnabled);
        Assert.True(PlayerGameState.HintsEnabled);
        // The stored value is 0, and the default of 1 makes a missing key fail the assert.
        Assert.Equal(0, PlayerPrefs.GetInt(Constants.PREFS_MUSIC_ENABLED, 1));
        Assert.True(PlayerGameState.IsLevelUnlocked(Constants.SCENE_FIRST_LEVEL));
        // Unlocking the first level ends the new-game state.
        Assert.False(PlayerGameState.IsNewGame);
        Assert.False(PlayerGameState.IsFullGame);
    }

    [Fact]
    public void J32_JSONParserGettersReturnValuesOfTheirTypeAndFallBackOtherwise()
    {
        // One key for each value type, plus a list of objects that each hold a single key-value
        // pair.
        UnityHost.AddAsset("data/sample", new TextAsset(
            "{\"s\":\"text\",\"i\":2,\"f\":1.5,\"b\":true,\"o\":{\"k\":1},\"a\":[1,\"x\"],\"kv\":[{\"1\":\"Yes\"},{\"2\":\"No\"}]}"));
        var parser = new JSONParser("data/sample");
        var json = parser.parsedJson;

        Assert.Equal("text", parser.getString(json, "s"));
        Assert.Equal(2, parser.getInt(json, "i"));
        Assert.Equal(1.5f, parser.getFloat(json, "f"));
        Assert.True(parser.getBool(json, "b"));
        Assert.Equal(1, parser.getInt(parser.getObject(json, "o"), "k"));
        // Mixed elements come back as strings, so the number 1 becomes "1".
        Assert.Equal(new List<string> { "1", "x" }, parser.getArray(json, "a"));
        // By default each pair is joined as "key. value"; the call after it passes the separator
        // explicitly, and with its last flag true it gets the keys alone.
        Assert.Equal(new List<string> { "1. Yes", "2. No" }, parser.getListKeyValuePair(json, "kv", true));
        Assert.Equal(new List<string> { "1", "2" }, parser.getListKeyValuePair(json, "kv", true, ". ", true));

        // Wrong type or missing key: the documented fallbacks
        Assert.Equal(string.Empty, parser.getString(json, "i"));
        Assert.Equal(0f, parser.getFloat(json, "i"));
        Assert.Equal(0, parser.getInt(json, "missing"));
        Assert.False(parser.getBool(json, "s"));
        Assert.Null(parser.getObject(json, "a"));
        Assert.Null(parser.getArray(json, "o"));
        Assert.False(parser.isArray(json, "missing"));
    }

    [Fact]
    public void J32_LocalizationGetFallsBackToTheKey()
    {
        // A known language returns the text, and an unknown key falls back to the key itself; with
        // an unknown language every key falls back the same way.
        LocalizationManager.LanguagePreference = "en";
        Assert.Equal("Play", LocalizationManager.Instance.Get("menu_play"));
        Assert.Equal("no_such_key", LocalizationManager.Instance.Get("no_such_key"));

        LocalizationManager.LanguagePreference = "xx";
        Assert.Equal("menu_play", LocalizationManager.Instance.Get("menu_play"));
    }

    [Fact]
    public void J32_ReportSectionRendersAHeadingAndItsText()
    {
        // Level 3 renders the heading with "###".
        var section = new ReportSection("System", 3);
        section.Append("OS");
        section.AppendLine(" 1");
        // Carriage returns are removed, so the compare holds whichever line ending the platform
        // uses.
        Assert.Equal("### System\nOS 1\n\n", section.ToString().Replace("\r", ""));
        section.SetText("new");
        Assert.Equal("### System\nnew\n", section.ToString().Replace("\r", ""));
    }

    [Fact]
    public void J32_ElterenUtilAddsControllersToTheCubeManagerOfTheCurrentLevel()
    {
        // The name matters: ElterenUtil finds the cube manager by this name and adds the
        // controllers to it.
        var first = new GameObject(Constants.GAMEOBJECT_CUBE_MANAGER);
        LockController lockController = ElterenUtil.GetLockController();
        Assert.Same(first.GetComponent<LockController>(), lockController);
        SessionManager sessionManager = ElterenUtil.GetSessionManager();
        Assert.Same(first.GetComponent<SessionManager>(), sessionManager);

        // A new level: the destroyed controller of the old one counts as gone
        Object.DestroyImmediate(first);
        var second = new GameObject(Constants.GAMEOBJECT_CUBE_MANAGER);
        lockController = ElterenUtil.GetLockController();
        Assert.Same(second.GetComponent<LockController>(), lockController);
    }

    [Fact]
    public void J32_LockControllerCountsLocksAndNeverGoesBelowZero()
    {
        var lockController = new GameObject(Constants.GAMEOBJECT_CUBE_MANAGER).AddComponent<LockController>();
        lockController.Lock();
        lockController.Lock();
        lockController.Unlock();
        Assert.True(lockController.IsLocked);
        lockController.Unlock();
        // The extra Unlock at zero leaves the count at zero, so a single Lock after it locks
        // again.
        lockController.Unlock();
        Assert.False(lockController.IsLocked);
        lockController.Lock();
        Assert.True(lockController.IsLocked);
        lockController.ClearAllLocks();
        Assert.False(lockController.IsLocked);
    }

    [Fact]
    public void UITweensFadeACanvasInOverFrames()
    {
        var canvas = new GameObject("Panel").AddComponent<CanvasGroup>();
        // The LockController only serves as a MonoBehaviour to run the coroutine on.
        var runner = new GameObject("Runner").AddComponent<LockController>();
        canvas.alpha = 0f;
        runner.StartCoroutine(UITweens.FadeCanvasIn(canvas, 0.5f));
        // After 10 frames alpha is partway up, and 30 frames later the fade has reached 1 and made
        // the canvas interactable.
        UnityHost.Frames(10);
        Assert.InRange(canvas.alpha, 0.01f, 0.99f);
        UnityHost.Frames(30);
        Assert.Equal(1f, canvas.alpha);
        Assert.True(canvas.interactable);
        Assert.Empty(UnityHost.Exceptions);
    }
}
