/*
 * Checks the flow between scenes: boot through the loader, the main-menu stations and buttons, the
 * level selector, the story viewer and the video scenes. The module initializer and the
 * constructor set the build list and register a builder for each scene: three levels linked
 * through nextLevelData, the main menu, a "DevLevel" config, three video scenes, the selector and
 * the viewer. Each test loads a scene and then polls with RunUntil. Loaded, Press and Page wrap
 * this polling and the reading of the story sprite on screen, and Hold sets up timed presses.
 * recordStore collects the requests J3 expects and is disposed with the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// J1, J3, J6-J9: boot into the main menu, walking to the menu stations, the main-menu buttons, the level selector,
/// the story viewer and the intro and outro videos.
/// </summary>
public class SceneFlowTests : TestWorld, IDisposable
{
    /// <summary>
    /// Kept so that J1 can compare the clip playing with the first entry in the main menu's
    /// playlist.
    /// </summary>
    readonly LevelConfigData mainMenuData;
    readonly TestServer recordStore = new TestServer();

    /// <summary>
    /// This order sets up the nextLevelData chain, each level pointing to the one after it.
    /// </summary>
    static readonly string[] Levels = { "M1L1", "M1L4", Constants.LEVEL_PAYWALL };

    /// <summary>
    /// Order matters: index 0 is the loader that J1 boots with, and the scene after IntroVideo is
    /// the first level, M1L1.
    /// </summary>
    static readonly string[] BuildList = { "MainMenuLoader", "MainMenu", "IntroVideo", "M1L1", "M1L4", Constants.LEVEL_PAYWALL,
        "DevLevel", "OutroVideo", "LevelMaster", "LevelSelector", "StoryViewerIntroVideo", "StoryViewer", "IAPStore" };

    /// <summary>
    /// Constants finds the first level (the scene after IntroVideo in the build list) once per run, as in a build.
    /// </summary>
    [ModuleInitializer]
    internal static void SetGameBuildList()
    {
        UnityHost.SetBuildScenes(Array.ConvertAll(BuildList, name => "Assets/Scenes/" + name + ".unity"));
        // Runs the Constants static constructor now, after the build list is set, so anything it
        // reads from the list sees this one; a class constructor runs at most once, so later calls
        // do nothing.
        RuntimeHelpers.RunClassConstructor(typeof(Constants).TypeHandle);
    }

    /// <summary>
    /// The levels (story pages named "_A" opening, "_B" closing, each level leading to the next), the configs the
    /// lists must leave out, the video, selector and story scenes and the build list.
    /// </summary>
    public SceneFlowTests()
    {
        SetGameBuildList();
        LevelConfigData previous = null;
        foreach (string level in Levels)
        {
            LevelConfigData data = GameScenes.RegisterLevel(level, 2);
            // Sprites are loaded by level name plus "_A" or "_B", the names Page later compares
            // against.
            data.openingStorySprite = Resources.Load<Sprite>("Story/" + level + "_A");
            data.closingStorySprite = Resources.Load<Sprite>("Story/" + level + "_B");
            if (previous != null)
            {
                previous.nextLevelData = data;
            }
            previous = data;
        }
        mainMenuData = MenuScenes.RegisterMainMenu();
        // The config is not in Levels, so it has no story pages; J7 checks that unlocking through
        // the selector never reaches it.
        GameScenes.MakeLevelData("DevLevel");
        // The intro leads to the first level and the outro to the main menu, while the story intro
        // keeps its default next scene, which J8 expects to be the story viewer.
        UnityHost.RegisterScene(Constants.SCENE_INTRO_VIDEO, () => BuildVideo(Constants.SCENE_FIRST_LEVEL));
        UnityHost.RegisterScene(Constants.SCENE_OUTRO_VIDEO, () => BuildVideo(Constants.SCENE_MAIN_MENU));
        UnityHost.RegisterScene(Constants.SCENE_STORY_VIEWER_INTRO_VIDEO, () => BuildVideo(null));
        UnityHost.RegisterScene(Constants.SCENE_LEVEL_SELECTOR, BuildLevelSelector);
        UnityHost.RegisterScene(Constants.SCENE_STORY_VIEWER, BuildStoryViewer);
        UnityHost.RegisterScene(Constants.SCENE_MAIN_MENU_LOADER, () => GameScenes.Make("Loader", null, typeof(MainMenuLoader)));
    }

    void IDisposable.Dispose()
    {
        // The TestServer is disposed before the base Dispose.
        recordStore.Dispose();
        Dispose();
    }

    [Fact]
    public void J1_BootLoadsTheMainMenuWhichPlaysItsMusic()
    {
        SceneManager.LoadScene(0);
        Assert.True(RunUntil(() => Object.FindObjectOfType<BackgroundMusicManager>() != null));

        Assert.True(SceneManager.GetSceneByName(Constants.SCENE_MAIN_MENU).isLoaded);
        Assert.False(SceneManager.GetSceneByName(Constants.SCENE_MAIN_MENU_LOADER).isLoaded);
        AudioSource music = Object.FindObjectOfType<BackgroundMusicManager>().GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Same(mainMenuData.backgroundMusicPlaylist[0], music.clip);
        // Right after the music starts the canvas is not yet interactable.
        Assert.False(GameObject.Find("Canvas").GetComponent<CanvasGroup>().interactable);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J3_WalkingToAStationOpensItsMenu()
    {
        // Points the game's config at recordStore, so the request sent when the Settings station
        // is reached is recorded there.
        TestServer.UseConfig(recordStore.url);
        MainMenu menu = MenuScenes.StartMainMenu();
        Movement player = GameObject.FindGameObjectWithTag("Player").GetComponent<Movement>();
        Assert.True(RunUntil(() => menu.mainView.banner.activeSelf && player.CurrentNode != null));

        menu.WalkToSettings();
        Assert.True(RunUntil(() => menu.settingsView.banner.activeSelf));
        Assert.Same(menu.GetComponent<PlayerMenuMover>().GetNode(MainMenu.MenusEnum.Settings), player.CurrentNode);
        Assert.True(menu.settingsView.banner.GetComponent<Animator>().GetBool("Visible"));
        Assert.False(menu.mainView.banner.GetComponent<Animator>().GetBool("Visible"));
        Assert.True(TestServer.Pump(() => recordStore.Bodies().Any(s => s.Contains("\"Settings\""))));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J6_MenuButtonsLoadTheirSceneAfterTheFade()
    {
        // Each case pairs a click with the scene it should load: on a new game Play opens the
        // intro and Continue opens the level selector, while Play with CurrentLevel set to M1L4
        // opens that level directly.
        var clicks = new (Action<MainMenu> click, string scene)[]
        {
            (menu => menu.OnPlayClick(), Constants.SCENE_INTRO_VIDEO),
            (menu => menu.OnContinueClick(), Constants.SCENE_LEVEL_SELECTOR),
            (menu => { PlayerGameState.CurrentLevel = "M1L4"; menu.OnPlayClick(); }, "M1L4"),
            (menu => menu.OnLevelSelectClick(), Constants.SCENE_LEVEL_SELECTOR),
            (menu => menu.OnStoryClick(), Constants.SCENE_STORY_VIEWER_INTRO_VIDEO),
        };
        foreach ((Action<MainMenu> click, string scene) in clicks)
        {
            // A fresh main menu for each case, so one click's scene load does not carry into the
            // next case.
            MainMenu menu = MenuScenes.StartMainMenu();
            click(menu);
            UnityHost.Frames(60);
            // After 60 frames the overlay has begun to fade (alpha below 1), and the scene may
            // still be loading.
            Assert.True(menu.overlayCanvasGroup.alpha < 1f);
            Assert.True(RunUntil(() => SceneManager.GetSceneByName(scene).isLoaded), scene);
            UnityHost.Frames(2);
        }
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J7_LevelSelectorBrowsesByUnlockStateAndLoadsTheChosenLevel()
    {
        // Only M1L1 is unlocked, so the selector opens on M1L4, the first level not completed, and
        // can go no further.
        PlayerGameState.UnlockLevel("M1L1");
        SceneLoader.Instance.LoadScene(Constants.SCENE_LEVEL_SELECTOR);
        var selector = Loaded<LevelSelector>();
        Assert.True(RunUntil(() => selector.imageCanvasGroup.interactable));

        // Starts on the first level not completed, which is locked: no way on
        Assert.Equal("M1L4_A", Page(selector.storyImage));
        Assert.Null(GameObject.Find("NextLevel"));
        Press("PrevLevel", () => selector.uiCanvasGroup.interactable);
        Assert.Equal("M1L1_A", Page(selector.storyImage));
        Assert.NotNull(GameObject.Find("NextLevel"));
        Assert.Null(GameObject.Find("PrevLevel"));
        Assert.NotNull(GameObject.Find("LevelProgressButton"));

        // Each hold length has the effect the asserts after it check: 11 seconds locks M1L1 again,
        // 16 seconds unlocks through M1L4 but not the paywall level, and 6 seconds unlocks the
        // paywall level but never DevLevel.
        Hold(selector, 11f);
        Assert.False(PlayerGameState.IsLevelUnlocked("M1L1"));
        Assert.Null(GameObject.Find("NextLevel"));
        Hold(selector, 16f);
        Assert.True(PlayerGameState.IsLevelUnlocked("M1L4"));
        Assert.False(PlayerGameState.IsLevelUnlocked(Constants.LEVEL_PAYWALL));
        Hold(selector, 6f);
        Assert.True(PlayerGameState.IsLevelUnlocked(Constants.LEVEL_PAYWALL));
        Assert.False(PlayerGameState.IsLevelUnlocked("DevLevel"));

        Press("NextLevel", () => selector.uiCanvasGroup.interactable);
        Assert.Equal("M1L4_A", Page(selector.storyImage));
        // M1L4 is not the first level, so selecting it loads the level itself and not the intro
        // video.
        selector.SelectLevel();
        Assert.True(RunUntil(() => SceneManager.GetSceneByName("M1L4").isLoaded));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J7_FirstLevelOfANewGameStartsWithTheIntroVideo()
    {
        // Nothing is unlocked, so this is a new game: the selector opens on M1L1, and choosing it
        // goes to the intro video first.
        SceneLoader.Instance.LoadScene(Constants.SCENE_LEVEL_SELECTOR);
        var selector = Loaded<LevelSelector>();
        Assert.True(RunUntil(() => selector.imageCanvasGroup.interactable));
        Assert.Equal("M1L1_A", Page(selector.storyImage));

        selector.SelectLevel();
        Assert.True(RunUntil(() => SceneManager.GetSceneByName(Constants.SCENE_INTRO_VIDEO).isLoaded));
    }

    [Fact]
    public void J8_StoryVideoLeadsToTheStoryViewerWhosePagesEndWithTheOutro()
    {
        // Unlocks every level so the viewer can page through all of them.
        Array.ForEach(Levels, PlayerGameState.UnlockLevel);
        SceneLoader.Instance.LoadScene(Constants.SCENE_STORY_VIEWER_INTRO_VIDEO);
        var viewer = Loaded<StoryViewer>();
        Assert.True(RunUntil(() => viewer.imageCanvasGroup.interactable));

        Assert.Equal("M1L1_A", Page(viewer.storyImage));
        // Going forward and back returns to the first page, where the PreviousImage button is
        // hidden.
        Press("NextImage", () => viewer.uiCanvasGroup.interactable);
        Press("PreviousImage", () => viewer.uiCanvasGroup.interactable);
        Assert.Null(GameObject.Find("PreviousImage"));
        // Each level shows its opening page and then its closing page, in chain order.
        foreach (string page in new[] { "M1L1_B", "M1L4_A", "M1L4_B", "M1L5_A", "M1L5_B" })
        {
            Press("NextImage", () => viewer.uiCanvasGroup.interactable);
            Assert.Equal(page, Page(viewer.storyImage));
        }
        // On the last page NextImage is clicked directly, and this loads the outro video.
        GameObject.Find("NextImage").GetComponent<Button>().onClick.Invoke();
        Assert.True(RunUntil(() => SceneManager.GetSceneByName(Constants.SCENE_OUTRO_VIDEO).isLoaded));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J8_StoryViewerStopsAtALockedLevelAndGoesBackToTheMenu()
    {
        PlayerGameState.UnlockLevel("M1L1");
        SceneLoader.Instance.LoadScene(Constants.SCENE_STORY_VIEWER);
        var viewer = Loaded<StoryViewer>();
        Assert.True(RunUntil(() => viewer.imageCanvasGroup.interactable));

        // The two presses show M1L1_B and then M1L4_A; M1L4 is locked, so NextImage is hidden from
        // here on.
        Press("NextImage", () => viewer.uiCanvasGroup.interactable);
        Press("NextImage", () => viewer.uiCanvasGroup.interactable);
        Assert.Equal("M1L4_A", Page(viewer.storyImage));
        Assert.Null(GameObject.Find("NextImage"));

        viewer.LoadMainMenu();
        Assert.True(RunUntil(() => SceneManager.GetSceneByName(Constants.SCENE_MAIN_MENU).isLoaded));
    }

    [Fact]
    public void J9_IntroLeadsToTheFirstLevelAndOutroToTheCredits()
    {
        SceneLoader.Instance.LoadScene(Constants.SCENE_INTRO_VIDEO);
        // Stopping the intro early still moves on to its next scene, the first level.
        Loaded<StoryVideoPlayer>().Stop();
        Assert.True(RunUntil(() => SceneManager.GetSceneByName("M1L1").isLoaded));

        // The last level leaves the game complete and plays the outro
        PlayerGameState.GameComplete = true;
        SceneLoader.Instance.LoadScene(Constants.SCENE_OUTRO_VIDEO);
        Assert.True(RunUntil(() => SceneManager.GetSceneByName(Constants.SCENE_OUTRO_VIDEO).isLoaded));
        // The outro leads to the main menu, which is expected to open the credits, clear
        // GameComplete and ask for a review exactly once.
        MainMenu menu = Loaded<MainMenu>();
        Assert.True(RunUntil(() => menu.creditsView.banner.activeSelf));
        Assert.False(menu.mainView.banner.activeSelf);
        Assert.False(PlayerGameState.GameComplete);
        Assert.Equal(1, NativeReviewRequest.RequestCount);
        Assert.Empty(UnityHost.Exceptions);
    }

    /// <summary>Runs frames until a component of the type is in a loaded scene, and returns it.</summary>
    static T Loaded<T>() where T : Object
    {
        Assert.True(RunUntil(() => Object.FindObjectOfType<T>() != null));
        return Object.FindObjectOfType<T>();
    }

    /// <summary>The name of the story page an image shows, without its folder.</summary>
    static string Page(Image image)
    {
        // Keeps only the file name part of the sprite name, so a folder prefix does not affect the
        // compare.
        return System.IO.Path.GetFileName(image.sprite.name);
    }

    /// <summary>Clicks a button (only a shown one can be clicked) and runs frames until the condition holds.</summary>
    static void Press(string button, Func<bool> done)
    {
        GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
        Assert.True(RunUntil(done));
    }

    /// <summary>Holds the level selector's hidden lock/unlock button for some seconds (the selector times it by the clock).</summary>
    static void Hold(LevelSelector selector, float seconds)
    {
        selector.StartLockUnlockPress();
        // Backdates the press start through reflection, so the release sees a press held for that
        // many seconds without waiting; the order is start, backdate, then release.
        GameScenes.SetField(selector, "startPressTime", DateTime.Now.AddSeconds(-seconds));
        selector.ReleaseLockUnlockPress();
    }

    /// <summary>A video scene: a VideoPlayer with its clip and the StoryVideoPlayer leading to the next scene (null: its default).</summary>
    static void BuildVideo(string nextScene)
    {
        var video = GameScenes.Make("Video", null, typeof(VideoPlayer), typeof(StoryVideoPlayer));
        // The clip is loaded by the active scene's name, so this builder relies on the video scene
        // being active while it runs.
        video.GetComponent<VideoPlayer>().clip = Resources.Load<VideoClip>("Video/" + SceneManager.GetActiveScene().name);
        var player = video.GetComponent<StoryVideoPlayer>();
        player.canvasGroup = GameScenes.Make("Fade", null, typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        if (nextScene != null)
        {
            // nextScene is private, so it is set through reflection; with null the component keeps
            // its own value.
            GameScenes.SetField(player, "nextScene", nextScene);
        }
    }

    /// <summary>The UI the level selector and the story viewer share: a canvas, the page image with its number and named buttons.</summary>
    static Transform BuildPages(out Image page, out Image number, params string[] buttons)
    {
        Transform ui = GameScenes.Make("UI", null, typeof(RectTransform), typeof(CanvasGroup)).transform;
        // The page and number images each get a CanvasGroup of their own, so they can be faded
        // apart from the UI root's group.
        GameObject image = GameScenes.Make("Page", ui, typeof(RectTransform), typeof(Image), typeof(CanvasGroup));
        page = image.GetComponent<Image>();
        number = GameScenes.Make("Number", image.transform, typeof(RectTransform), typeof(Image), typeof(CanvasGroup)).GetComponent<Image>();
        foreach (string button in buttons)
        {
            // Buttons are made with no listeners; each builder wires the ones it needs, and
            // LevelProgressButton gets none.
            GameScenes.Make(button, ui, typeof(RectTransform), typeof(Button));
        }
        return ui;
    }

    static void BuildLevelSelector()
    {
        var selector = GameScenes.Make("LevelSelector", null, typeof(LevelSelector)).GetComponent<LevelSelector>();
        Transform ui = BuildPages(out selector.storyImage, out selector.numberImage, "NextLevel", "PrevLevel", "LevelProgressButton");
        selector.uiCanvasGroup = ui.GetComponent<CanvasGroup>();
        selector.imageCanvasGroup = selector.storyImage.GetComponent<CanvasGroup>();
        ui.Find("NextLevel").GetComponent<Button>().onClick.AddListener(selector.NextLevel);
        ui.Find("PrevLevel").GetComponent<Button>().onClick.AddListener(selector.PreviousLevel);
    }

    static void BuildStoryViewer()
    {
        var viewer = GameScenes.Make("StoryViewer", null, typeof(StoryViewer)).GetComponent<StoryViewer>();
        Transform ui = BuildPages(out viewer.storyImage, out viewer.numberImage, "NextImage", "PreviousImage");
        viewer.uiCanvasGroup = ui.GetComponent<CanvasGroup>();
        viewer.imageCanvasGroup = viewer.storyImage.GetComponent<CanvasGroup>();
        viewer.numberCanvasGroup = viewer.numberImage.GetComponent<CanvasGroup>();
        ui.Find("NextImage").GetComponent<Button>().onClick.AddListener(viewer.NextImage);
        ui.Find("PreviousImage").GetComponent<Button>().onClick.AddListener(viewer.PreviousImage);
    }
}
