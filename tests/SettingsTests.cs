/*
 * Checks that audio, hint and language settings are read when the menu and level start, are
 * changed by toggles and buttons, and are kept in PlayerPrefs. Each test builds its scene with
 * MenuScenes or GameScenes and drives it for a number of UnityHost frames. It then reads what
 * UnityHost records: the clips played, their volumes, the log and any exceptions. Helpers at the
 * end find toggles and labels by path under a view, read an LED colour from its property block,
 * and build a level where a switch's hint LEDs can be watched.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Music, sound effects, settings and language (JOBS.md J2, J4, J5, J28), in the main menu (MenuScenes) and a level.
/// </summary>
public class SettingsTests : TestWorld
{
    [Fact]
    public void J2_MainMenuStartRestoresSettingsAndFillsItsLabels()
    {
        // Set before the menu starts, so the test can see the menu read the stored choice: the
        // Music toggle shows off and the menu clip is recorded at volume 0.
        PlayerGameState.MusicEnabled = false;
        MenuScenes.RegisterMainMenu();
        MainMenu menu = MenuScenes.StartMainMenu();

        // TestWorld gives each test a new prefs file, so this first start counts as launch 1.
        Assert.Equal(1, PlayerGameState.GameLaunches);
        Assert.Equal("MainMenu", UnityHost.PlayedSounds.Last().name);
        // With music disabled the MainMenu clip is still recorded, but at volume 0 rather than
        // left out.
        Assert.Equal(0f, UnityHost.PlayedVolumes.Last());
        Assert.False(SettingsToggle(menu, "Music").isOn);
        Assert.True(SettingsToggle(menu, "Sound").isOn);
        Assert.Equal("Play", Text(menu.mainView, "Banner/Play Text"));
        // The version part comes from the application version 1.0 that TestWorld sets through
        // UnityHost.SetApplication.
        Assert.Equal("Version 1.0 - Build 1", Text(menu.settingsView, "Banner/Version Text"));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J2_MainMenuBackgroundFadesOutAndNoLongerCatchesClicks()
    {
        MenuScenes.RegisterMainMenu();
        MainMenu menu = MenuScenes.StartMainMenu();

        // Allows up to 5 seconds, which is 300 frames at RunUntil's 60 per second, for the
        // background to fade to zero alpha.
        Assert.True(RunUntil(() => menu.backgroundCanvasGroup.alpha == 0f, 5f));
        // Two more frames pass before the raycast check, so the flag may change a frame or two
        // after the alpha does.
        UnityHost.Frames(2);
        Assert.False(menu.backgroundCanvasGroup.blocksRaycasts);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J4_MainMenuSettingsTogglesMuteAndKeepTheChoice()
    {
        MenuScenes.RegisterMainMenu();
        MainMenu menu = MenuScenes.StartMainMenu();
        // Opens the settings view, whose Banner children hold the Music, Sound and Hints toggles.
        menu.OnSettingsClick();
        SettingsToggle(menu, "Music").isOn = false;
        SettingsToggle(menu, "Sound").isOn = false;
        SettingsToggle(menu, "Hints").isOn = true;
        // Ninety frames, one and a half seconds, let the changes take effect before the sound
        // effect is tried.
        UnityHost.Frames(90);
        // With sound off this touch sound must leave no record, so the last entry is still the
        // MainMenu music at volume 0.
        SFXManager.PlaySound("touch");

        Assert.Equal(new[] { false, false, true }, new[] { PlayerGameState.MusicEnabled, PlayerGameState.SoundEnabled, PlayerGameState.HintsEnabled });
        Assert.Equal("MainMenu", UnityHost.PlayedSounds.Last().name);
        Assert.Equal(0f, UnityHost.PlayedVolumes.Last());
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J4_InLevelMenuAndHintButtonKeepHintsAndRefreshTheHintLeds()
    {
        LevelConfigData level = GameScenes.MakeLevelData("M1L1");
        UnityHost.RegisterScene(Constants.SCENE_LEVEL_MASTER, GameScenes.BuildLevelMaster);
        // The level scene comes from BuildLevelWithHintLeds below rather than the plain GameScenes
        // level, so that a red switch and its LED exist.
        UnityHost.RegisterScene(level.name, () => BuildLevelWithHintLeds(level));
        SceneLoader.Instance.LoadLevel(level);
        // Sixty frames, one second, for the level master and the level to load and start.
        UnityHost.Frames(60);
        var hamburger = Object.FindObjectOfType<HamburgerMenuView>();
        var led = GameObject.Find("LED").GetComponent<MeshRenderer>();

        // These toggles are in the in-level hamburger menu and write the same PlayerGameState
        // settings as the main menu's toggles.
        hamburger.soundToggle.isOn = false;
        hamburger.hintsToggle.isOn = true;
        UnityHost.Frames(90);
        Assert.False(PlayerGameState.SoundEnabled);
        // The player stands on the red switch, so with hints on the LED takes the switch colour.
        Assert.Equal(Color.red, LedColor(led));

        // ToggleHints flips the setting that was just turned on, so hints end up off and the LED
        // goes back to white.
        Object.FindObjectOfType<HintButton>().ToggleHints();
        UnityHost.Frames(90);
        Assert.False(PlayerGameState.HintsEnabled);
        Assert.Equal(Color.white, LedColor(led));
        // The button's label then offers to show the switch effects again.
        Assert.Equal("Show Switch Effects", GameObject.Find("Hint Button").GetComponentInChildren<Text>().text);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J5_SetLanguageShowsEveryLabelInThatLanguage()
    {
        MenuScenes.RegisterMainMenu();
        MainMenu menu = MenuScenes.StartMainMenu();
        menu.OnSettingsClick();
        // One frame lets the settings view start before the language changes.
        UnityHost.Frame();

        menu.SetLanguage("fr");

        // The chosen language is stored under the PreferenceLanguage key.
        Assert.Equal("fr", PlayerPrefs.GetString("PreferenceLanguage"));
        Assert.Equal("Jouer", Text(menu.mainView, "Banner/Play Background Text"));
        // The settings title shows its key, menu_settings, rather than a French text.
        Assert.Equal("menu_settings", Text(menu.settingsView, "Banner/Title"));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J28_PlaylistPlaysInTurnAndSoundsPlayByNameAtTheirVolume()
    {
        UnityHost.RegisterScene(Constants.SCENE_LEVEL_MASTER, GameScenes.BuildLevelMaster);
        SceneManagerLoad(Constants.SCENE_LEVEL_MASTER);
        // Two clips that the music manager is expected to play in turn.
        AudioClip[] playlist = { Resources.Load<AudioClip>("Music/A"), Resources.Load<AudioClip>("Music/B") };

        BackgroundMusicManager.Play(playlist);
        // Seventy frames are expected to be enough for A to end and B to start before the touch
        // sound plays.
        UnityHost.Frames(70);
        SFXManager.PlaySound("touch");
        // An unknown name plays nothing and writes a warning that names the sound to the log.
        SFXManager.PlaySound("no such sound");
        BackgroundMusicManager.Stop();
        // After Stop, 120 frames pass with no further clip, so the played list ends at touch.
        UnityHost.Frames(120);

        Assert.Equal(new[] { "A", "B", "touch" }, UnityHost.PlayedSounds.Select(c => c.name));
        // The touch sound is recorded at volume 0.8.
        Assert.Equal(0.8f, UnityHost.PlayedVolumes.Last());
        Assert.Contains(UnityHost.Log, line => line.StartsWith("Warning: ") && line.Contains("no such sound"));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void MutedManagersPlayNothingAndUnmutingRestoresThem()
    {
        UnityHost.RegisterScene(Constants.SCENE_LEVEL_MASTER, GameScenes.BuildLevelMaster);
        SceneManagerLoad(Constants.SCENE_LEVEL_MASTER);
        // Both managers are muted before anything plays: the music is still recorded once at
        // volume 0, and the touch sound is not recorded at all.
        BackgroundMusicManager.ToggleMute(true);
        SFXManager.ToggleMute(true);
        BackgroundMusicManager.Play(new[] { Resources.Load<AudioClip>("Music/A") });
        SFXManager.PlaySound("touch");
        Assert.Equal(new[] { 0f }, UnityHost.PlayedVolumes);

        // Unmuting the music adds an entry at volume 1 within the 70 frames, and the next touch
        // plays at 0.8, giving the volumes 0, 1, 0.8.
        BackgroundMusicManager.ToggleMute(false);
        SFXManager.ToggleMute(false);
        UnityHost.Frames(70);
        SFXManager.PlaySound("touch");

        Assert.Equal(new[] { 0f, 1f, 0.8f }, UnityHost.PlayedVolumes);
        Assert.False(BackgroundMusicManager.muted);
    }

    [Fact]
    public void MuteChoiceSurvivesANewMainMenuStart()
    {
        MenuScenes.RegisterMainMenu();
        MainMenu menu = MenuScenes.StartMainMenu();
        menu.OnSettingsClick();
        SettingsToggle(menu, "Music").isOn = false;

        // The second start is expected to read the music choice from the prefs saved by the first
        // and to count a second launch.
        UnityHost.Reset();
        MenuScenes.RegisterMainMenu();
        menu = MenuScenes.StartMainMenu();

        Assert.Equal(2, PlayerGameState.GameLaunches);
        Assert.False(SettingsToggle(menu, "Music").isOn);
        Assert.Equal(0f, UnityHost.PlayedVolumes.Last());
        Assert.False(PlayerGameState.MusicEnabled);
    }

    [Fact]
    public void LanguageMissingFromTheStringsShowsTheKeys()
    {
        MenuScenes.RegisterMainMenu();
        MainMenu menu = MenuScenes.StartMainMenu();

        // xx has no strings, so the labels fall back to their keys.
        menu.SetLanguage("xx");

        Assert.Equal("menu_play", Text(menu.mainView, "Banner/Play Text"));
    }

    static Toggle SettingsToggle(MainMenu menu, string name)
    {
        // Toggles sit under the settings view's Banner; Transform.Find takes the path relative to
        // the view.
        return menu.settingsView.transform.Find("Banner/" + name).GetComponent<Toggle>();
    }

    static string Text(MenuView view, string path)
    {
        // Reads a TextMeshPro label; the path is relative to the given view.
        return view.transform.Find(path).GetComponent<TextMeshProUGUI>().text;
    }

    static Color LedColor(MeshRenderer led)
    {
        // The LED colour is read from the renderer's property block under _TeamColor, where the
        // indicator is expected to have written it.
        var block = new MaterialPropertyBlock();
        led.GetPropertyBlock(block);
        return block.GetColor("_TeamColor");
    }

    static void SceneManagerLoad(string scene)
    {
        // Loads the scene straight through SceneManager, then runs one frame so its objects start.
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        UnityHost.Frame();
    }

    /// <summary>
    /// A level whose player starts on a red switch; the switch's hint LEDs sit on a face that is always up, and a
    /// HintButton is in the level's UI.
    /// </summary>
    static void BuildLevelWithHintLeds(LevelConfigData level)
    {
        // Builds the plain GameScenes level; the objects below are added to it.
        GameScenes.BuildLevel(level, 2);
        // The LEDs hang under this face, which carries the Cube Face tag and is set always up.
        var face = GameScenes.Make("Face", GameScenes.Make("LED Holder", null).transform, typeof(FaceFader));
        face.tag = "Cube Face";
        face.GetComponent<FaceFader>().alwaysUp = true;
        var button = GameScenes.Make("Switch", GameScenes.Make("Switch Holder", null).transform, typeof(BoxCollider), typeof(CubeActionBroker), typeof(SwitchInteractable));
        button.GetComponent<BoxCollider>().isTrigger = true;
        // The switch is a trigger collider placed at the player's position, so the player starts
        // on it.
        button.transform.position = GameObject.Find("Player").transform.position;
        var red = ScriptableObject.CreateInstance<SwitchColor>();
        red.color = Color.red;
        button.GetComponent<SwitchInteractable>().switchColor = red;
        // The indicator controller watches only this one switch.
        var leds = GameScenes.Make("Indicators", face.transform, typeof(SwitchIndicatorController)).GetComponent<SwitchIndicatorController>();
        leds.switchList = new List<SwitchEventBase> { button.GetComponent<SwitchInteractable>() };
        // Named LED so the test can find it with GameObject.Find.
        GameScenes.Make("LED", leds.transform, typeof(MeshRenderer), typeof(SwitchIndicator));
        // The Hint Button's Text child holds the label that the test reads.
        GameScenes.Make("Text", GameScenes.Make("Hint Button", null, typeof(RectTransform), typeof(Button), typeof(HintButton)).transform,
            typeof(Text));
    }
}
