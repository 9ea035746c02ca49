/*
 * Drives whole level flows through the SceneLoader singleton under the UnityHost test host,
 * stepping frames with RunUntil or UnityHost.Frames and asserting on scene objects found by name.
 * Each test registers its level scenes with GameScenes before loading anything. Tests that check
 * xAPI traffic first point the config at a local TestServer, whose received bodies Sent polls.
 * WaitForTheStart and PlayToTheBeacon chain: the level must have loaded and faded its opening
 * panel before the tap that walks the player onto the Beacon. Most tests end by asserting that
 * UnityHost recorded no exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// J10, J21, J22, J29, J31: loading, starting and finishing a level, the in-level menu, the small screens and the
/// runtime configuration checks; then the paywall and the order of the level-load events.
/// </summary>
public class LevelFlowTests : TestWorld, IDisposable
{
    /// <summary>
    /// xUnit builds a new instance of the class for each fact, so each test gets its own record
    /// store; the Dispose below stops it.
    /// </summary>
    readonly TestServer recordStore = new TestServer();

    /// <summary>A record store on this machine (see <see cref="UseRecordStore"/>) and a MainMenu scene where only the load matters.</summary>
    public LevelFlowTests()
    {
        // Registered for every test because several flows end on the main menu: leaving through
        // the in-level menu, the credits button and the promo menu. The scene only builds a "Menu"
        // object.
        UnityHost.RegisterScene(Constants.SCENE_MAIN_MENU, () => GameScenes.Make("Menu", null));
    }

    /// <summary>Points GameConfig's xAPI statements at the record store.</summary>
    void UseRecordStore()
    {
        TestServer.UseConfig(recordStore.url + "statements");
    }

    /// <summary>
    /// Stops this test's record store first, then calls the TestWorld Dispose, since the explicit
    /// interface member can't be called by its simple name.
    /// </summary>
    void IDisposable.Dispose()
    {
        recordStore.Dispose();
        Dispose();
    }

    /// <summary>Runs frames, letting the statements' HTTP through, until one with the verb has arrived.</summary>
    bool Sent(string verb)
    {
        // Returns Pump's result unchanged, so callers assert on it to fail a test whose statement
        // never came.
        return TestServer.Pump(() => recordStore.Got(verb));
    }

    static CanvasGroup Group(string name)
    {
        // GameObject.Find only returns active objects, so an inactive or missing panel leaves
        // GetComponent called on null and throws.
        return GameObject.Find(name).GetComponent<CanvasGroup>();
    }

    static GameObject UI(string name)
    {
        // Transform.Find on the UI root also reaches inactive children, which GameObject.Find
        // would skip. This is how tests can poll activeSelf on buttons that start hidden.
        return GameObject.Find("UI").transform.Find(name).gameObject;
    }

    static bool Loaded(string scene)
    {
        // GetSceneByName gives an invalid scene for a name that isn't loaded, and its isLoaded is
        // false, so unknown or unloaded scenes both answer false.
        return SceneManager.GetSceneByName(scene).isLoaded;
    }

    /// <summary>Runs frames until the level has loaded and its opening panel has gone.</summary>
    static void WaitForTheStart(string level)
    {
        // Alpha is compared exactly with 0, so the fade must have finished, not just come close,
        // within 8 seconds.
        Assert.True(RunUntil(() => Loaded(level) && Group("UI Background").alpha == 0f, 8f));
    }

    /// <summary>Waits out the opening panel, then taps the last tile: the player walks onto the Beacon.</summary>
    static void PlayToTheBeacon(string level)
    {
        WaitForTheStart(level);
        // Used with two-tile levels, where "Tile 1" is the last tile the summary speaks of; the
        // tap aims at the tile's touch collider, not its node.
        GameScenes.Tap(GameObject.Find("Tile 1").transform.Find("TouchColliders/Collider").position);
        // Arrival is seen through PlayerGameState marking the level unlocked, not through the
        // player's position; up to 10 seconds of frames.
        Assert.True(RunUntil(() => PlayerGameState.IsLevelUnlocked(level), 10f));
    }

    [Fact]
    public void J10_LoadedLevelShowsItsOpeningPanelThenStartsWithInputLive()
    {
        // The record store is in use before the load, so the level's "started" statement can be
        // caught.
        UseRecordStore();
        // Three tiles, so "Tile 2" exists for the walk at the end of the test.
        LevelConfigData level = GameScenes.RegisterLevel("M1L2", 3);
        // Unusual lighting values let the asserts below show that the loader applied this level's
        // config to RenderSettings and the directional light.
        level.skyLighting.ambientColor = Color.red;
        level.sceneLightRotation = new Vector3(50f, 330f, 0f);
        SceneLoader.Instance.LoadScene("M1L2");
        // Waiting on the Puzzle Identifier text as well as the load shows the level's UI has been
        // given its name, all within one second.
        Assert.True(RunUntil(() => Loaded("M1L2") && GameObject.Find("Puzzle Identifier").GetComponent<Text>().text == "M1L2", 1f));

        // Right after the load, the opening story panel is fully shown with this level's opening
        // sprite.
        Assert.Equal(1f, Group("StoryImage").alpha);
        Assert.Same(level.openingStorySprite, GameObject.Find("StoryImage").GetComponent<Image>().sprite);
        Assert.Equal(Color.red, RenderSettings.ambientLight);
        Assert.Equal(level.sceneLightRotation, GameObject.Find("Directional Light").transform.eulerAngles);
        // The camera's start is checked only to within 2 units of (-20, 20, -20).
        Assert.True(Vector3.Distance(new Vector3(-20f, 20f, -20f), Camera.main.transform.position) < 2f);
        // 240 frames, four seconds at the 60 frames a second the helpers use. The story image is
        // still shown and no statement has been sent, so the start hasn't happened yet.
        UnityHost.Frames(60 * 4);
        Assert.Equal(1f, Group("StoryImage").alpha);
        Assert.Empty(recordStore.Bodies());

        // The "started" statement arrives only after that wait. Then both panels must fade out
        // within 2 seconds, and the input works.
        Assert.True(Sent("started"));
        Assert.True(RunUntil(() => Group("UI Background").alpha == 0f && Group("StoryImage").alpha == 0f, 2f));
        Movement player = GameObject.FindGameObjectWithTag("Player").GetComponent<Movement>();
        GameScenes.Tap(GameObject.Find("Tile 2").transform.Find("TouchColliders/Collider").position);
        // A node sits under Tile/Pathfinding/Node, so the grandparent's name tells which tile the
        // player stands on.
        Assert.True(RunUntil(() => player.CurrentNode.transform.parent.parent.name == "Tile 2", 5f));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J21_FinishingLevelsShowsTheStoryPanelsLoadsTheNextAndAfterTheLastTheOutro()
    {
        // The first level points at the second through nextLevelData. The second is given no next
        // level, and finishing it leads to the outro.
        LevelConfigData first = GameScenes.RegisterLevel("M2L3", 2);
        first.nextLevelData = GameScenes.RegisterLevel("M2L4", 2);
        // Gives the last step an outro scene to load.
        UnityHost.RegisterScene(Constants.SCENE_OUTRO_VIDEO, () => GameScenes.Make("Video", null));
        SceneLoader.Instance.LoadLevel(first);
        PlayToTheBeacon("M2L3");

        // Finishing plays the levelComplete clip and switches the story image to the level's
        // closing sprite.
        Assert.Contains(UnityHost.PlayedSounds, clip => clip.name == "levelComplete");
        Assert.Same(first.closingStorySprite, GameObject.Find("StoryImage").GetComponent<Image>().sprite);
        Assert.True(RunUntil(() => UI("NextStoryPanelButton").activeSelf, 2f));
        // One native review request after the first level. The same count after the outro shows
        // that finishing the last level adds none.
        Assert.Equal(1, NativeReviewRequest.RequestCount);
        // The first click moves from the closing panel to the next level's opening panel, which
        // shows before NextLevelButton loads that level.
        UI("NextStoryPanelButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(RunUntil(() => UI("NextLevelButton").activeSelf, 2f));
        Assert.Same(first.nextLevelData.openingStorySprite, GameObject.Find("StoryImage").GetComponent<Image>().sprite);
        // Starts the load of M2L4; the next helper waits for it and then plays it through.
        UI("NextLevelButton").GetComponent<Button>().onClick.Invoke();

        PlayToTheBeacon("M2L4");
        // The previous level has been unloaded by the time the player reaches the next Beacon.
        Assert.False(Loaded("M2L3"));
        Assert.True(RunUntil(() => UI("NextStoryPanelButton").activeSelf, 2f));
        // On the last level the story button itself leads on: it loads the outro video scene and
        // marks the game complete.
        UI("NextStoryPanelButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(RunUntil(() => Loaded(Constants.SCENE_OUTRO_VIDEO), 2f));
        Assert.True(PlayerGameState.GameComplete);
        Assert.Equal(1, NativeReviewRequest.RequestCount);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J22_InLevelMenuOpensClosesRestartsTheLevelAndLeavesForTheMainMenu()
    {
        // "reset" and "abandoned" statements go to the record store.
        UseRecordStore();
        SceneLoader.Instance.LoadLevel(GameScenes.RegisterLevel("M1L2", 2));
        WaitForTheStart("M1L2");
        var gameState = Object.FindObjectOfType<GameStateManager>();
        var menu = Object.FindObjectOfType<HamburgerMenuView>();

        // Each call flips the menu. The first shows the banner and sets the animator's Visible
        // flag; the second clears the flag.
        gameState.ToggleHamburger();
        Assert.True(menu.banner.activeSelf && menu.banner.GetComponent<Animator>().GetBool("Visible"));
        gameState.ToggleHamburger();
        Assert.False(menu.banner.GetComponent<Animator>().GetBool("Visible"));

        // Holds the old cube manager so the restart can be seen as a new object. Unity's == makes
        // a destroyed object equal to null.
        GameObject level = GameObject.Find(Constants.GAMEOBJECT_CUBE_MANAGER);
        menu.RestartLevel();
        Assert.True(Sent("reset"));
        // After the reset statement, the old cube manager is gone and a new one exists while M1L2
        // stays loaded, which shows the level reloaded in place.
        Assert.True(RunUntil(() => level == null && GameObject.Find(Constants.GAMEOBJECT_CUBE_MANAGER) != null, 2f));
        Assert.True(Loaded("M1L2"));

        menu = Object.FindObjectOfType<HamburgerMenuView>();
        UnityHost.Frames(2);
        menu.LoadMainMenu();
        // Leaving sends "abandoned", makes MainMenu the active scene and unloads the level.
        Assert.True(Sent("abandoned"));
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == Constants.SCENE_MAIN_MENU, 2f));
        Assert.False(Loaded("M1L2"));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J29_MenuButtonsLoadTheirScenesOpenLinksAndQuit()
    {
        // One object carries all three menu components. DontDestroyOnLoad keeps it, and so the
        // controllers, alive through the scene loads that the buttons start.
        var buttons = GameScenes.Make("Buttons", null, typeof(BonusLevelMenuController), typeof(PromoMenuController), typeof(SocialLink));
        Object.DontDestroyOnLoad(buttons);
        var bonusMenu = buttons.GetComponent<BonusLevelMenuController>();
        // The bonus start level is set through GameScenes.SetField, with a level registered with
        // two tiles.
        GameScenes.SetField(bonusMenu, "bonusLevelStartConfig", GameScenes.RegisterLevel("Bonus1", 2));

        // Credits marks the game complete and loads the main menu.
        bonusMenu.CreditsOnClick();
        Assert.True(PlayerGameState.GameComplete);
        Assert.True(RunUntil(() => Loaded(Constants.SCENE_MAIN_MENU), 1f));
        bonusMenu.PlayBonusLevelsOnClick();
        Assert.True(RunUntil(() => Loaded("Bonus1"), 1f));
        buttons.GetComponent<PromoMenuController>().MainMenuOnClick();
        Assert.True(RunUntil(() => Loaded(Constants.SCENE_MAIN_MENU) && !Loaded("Bonus1"), 1f));
        // The bonus menu's own main-menu button clears GameComplete again.
        bonusMenu.MainMenuOnClick();
        Assert.False(PlayerGameState.GameComplete);

        var social = buttons.GetComponent<SocialLink>();
        social.OpenWebsite();
        social.OpenFacebook();
        social.OpenTwitter();
        social.OpenInstagram();
        // The four social links must be distinct https URLs; their exact values aren't checked.
        Assert.Equal(4, UnityHost.OpenedUrls.Distinct().Count(url => url.StartsWith("https://")));
        // Reads PromoMenuController's private static link fields by reflection, so the expected
        // URLs come from the controller itself.
        Func<string, string> link = name => (string)typeof(PromoMenuController).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        buttons.GetComponent<PromoMenuController>().PreorderOnClick();
        // Skip(4) drops the four social URLs, leaving only the promo buttons' URLs in the order
        // they were opened.
        Assert.Equal(new[] { link("PREORDER_LINK") }, UnityHost.OpenedUrls.Skip(4));
        buttons.GetComponent<PromoMenuController>().LearnMoreOnClick();
        Assert.Equal(new[] { link("PREORDER_LINK"), link("WEBSITE_LINK") }, UnityHost.OpenedUrls.Skip(4));
        // Quit is checked through the host's QuitRequested flag.
        new GameObject("Menu").AddComponent<MainMenu>().Quit();
        Assert.True(UnityHost.QuitRequested);
    }

    [Fact]
    public void J29_CreditsRollAndPanelsShowOneAtATime()
    {
        // Children are made before Credits is added, since AddComponent on an active object runs
        // Awake at once.
        var credits = GameScenes.Make("Credits", null, typeof(RectTransform));
        var first = GameScenes.Make("Programming", credits.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        var second = GameScenes.Make("Art", credits.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        credits.AddComponent<Credits>();
        var rotator = GameScenes.Make("Panels", null);
        GameScenes.Make("Page 1", rotator.transform);
        GameScenes.Make("Page 2", rotator.transform);
        GameScenes.Make("Page 3", rotator.transform);
        rotator.AddComponent<PanelRotator>();
        var popup = GameScenes.Make("Popup", null, typeof(LevelConfirmPopup)).GetComponent<LevelConfirmPopup>();
        // One frame lets Start run on the new components.
        UnityHost.Frame();

        Assert.Equal(0f, first.anchoredPosition.y);
        // 330 frames, five and a half seconds: the first panel has moved up and the second has
        // risen above one panel height below its start.
        UnityHost.Frames(60 * 5 + 30);
        Assert.True(first.anchoredPosition.y > 0f && second.anchoredPosition.y > -first.rect.height);

        // Lists the names of the active pages in order, so a single name means exactly one page is
        // shown.
        Func<string> shown = () => string.Join(",", Enumerable.Range(0, 3).Select(i => rotator.transform.GetChild(i))
            .Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.Equal("Page 1", shown());
        // Previous from Page 1 wraps to Page 3. The two nexts wrap from Page 3 through Page 1 to
        // Page 2.
        rotator.GetComponent<PanelRotator>().ShowPreviousPanel();
        Assert.Equal("Page 3", shown());
        rotator.GetComponent<PanelRotator>().ShowNextPanel();
        rotator.GetComponent<PanelRotator>().ShowNextPanel();
        Assert.Equal("Page 2", shown());

        // The popup starts hidden, and only Display and Close show and hide it.
        Assert.False(popup.gameObject.activeSelf);
        popup.Display();
        Assert.True(popup.gameObject.activeSelf);
        popup.Close();
        Assert.False(popup.gameObject.activeSelf);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J29_VersionTextsTabFocusAndTheFrameRate()
    {
        var version = GameScenes.Make("Version", null, typeof(Text), typeof(VersionText));
        var feedbackVersion = GameScenes.Make("Feedback Version", null, typeof(Text), typeof(EasyFeedback.SetVersionText));
        var setVersion = feedbackVersion.GetComponent<EasyFeedback.SetVersionText>();
        // SetVersionText joins the parts as given: "v" + "1.2" + " beta" gives "v1.2 beta".
        setVersion.Prefix = "v";
        setVersion.VersionNumber = "1.2";
        setVersion.Suffix = " beta";
        // Three fields linked both ways, Title to Body to Steps; the loop joins the pairs 0–1 and
        // 1–2.
        var fields = new[] { "Title", "Body", "Steps" }.Select(name => GameScenes.Make(name, null, typeof(InputField), typeof(EasyFeedback.TabNext))).ToArray();
        for (int i = 0; i < 2; i++)
        {
            fields[i].GetComponent<EasyFeedback.TabNext>().Next = fields[i + 1].GetComponent<InputField>();
            fields[i + 1].GetComponent<EasyFeedback.TabNext>().Previous = fields[i].GetComponent<InputField>();
        }
        GameScenes.Make("FPS", null, typeof(FPSMonitor));
        // A single frame of 0.25 seconds, so the monitor's label is expected to read "FPS: 4", as
        // 1 / 0.25 = 4.
        UnityHost.Frame(0.25f);

        // VersionText shows the application version with the build string appended.
        Assert.Equal(Constants.APPLICATION_VERSION + VersionBuild.build, version.GetComponent<Text>().text);
        Assert.Equal("v1.2 beta", feedbackVersion.GetComponent<Text>().text);
        Assert.Contains("FPS: 4", UnityHost.GuiLabels);

        Func<string> focused = () => string.Join(",", fields.Where(f => f.GetComponent<InputField>().isFocused).Select(f => f.name));
        fields[0].GetComponent<InputField>().ActivateInputField();
        // An InputField takes focus only on the next frame after ActivateInputField, so nothing is
        // focused yet.
        Assert.Equal("", focused());
        UnityHost.Frame();
        // Holds Tab, and LeftShift for going back, over one frame, then releases both keys.
        Action<bool> tab = shift =>
        {
            if (shift) UnityHost.KeyDown(KeyCode.LeftShift);
            UnityHost.KeyDown(KeyCode.Tab);
            UnityHost.Frame();
            UnityHost.KeyUp(KeyCode.Tab);
            UnityHost.KeyUp(KeyCode.LeftShift);
        };
        // Tab from Title goes to Body, then to Steps; Shift+Tab goes back to Body.
        tab(false);
        Assert.Equal("Body", focused());
        tab(false);
        Assert.Equal("Steps", focused());
        tab(true);
        Assert.Equal("Body", focused());
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J31_RuntimeChecksOfTheLevelRunOnceItsObjectsStartedAndWarn()
    {
        LevelConfigData level = GameScenes.RegisterLevel("M1L2", 2);
        // The M1L2 scene gets a CharacterTrigger whose playerCharacters list holds only an object
        // that isn't the player.
        UnityHost.RegisterScene("M1L2", () =>
        {
            GameScenes.BuildLevel(level, 2);
            var trigger = GameScenes.Make("Trigger", null, typeof(MeshRenderer), typeof(CharacterTrigger)).GetComponent<CharacterTrigger>();
            trigger.playerCharacters = new[] { GameScenes.Make("Stranger", null) };
        });
        SceneLoader.Instance.LoadLevel(level);
        // One second of frames, long enough for the level's objects to have started.
        UnityHost.Frames(60);

        // Assert.Single shows that the check warns exactly once, naming the stranger, rather than
        // on every frame.
        Assert.Single(UnityHost.Log, line => line.StartsWith("Warning: CharacterTrigger:") && line.Contains("Stranger"));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void PaywallLevelWithoutTheFullGameLoadsTheStoreWhateverTheShippedConfigSays()
    {
        LevelConfigData paywall = GameScenes.RegisterLevel(Constants.LEVEL_PAYWALL, 2);
        UnityHost.RegisterScene(Constants.SCENE_STORE, () => GameScenes.Make("Store", null));
        // IsFullGame is false in this test world, so loading the paywall level sends the player to
        // the store instead, and the level never loads.
        SceneLoader.Instance.LoadLevel(paywall);

        Assert.True(RunUntil(() => Loaded(Constants.SCENE_STORE), 1f));
        Assert.False(Loaded(Constants.LEVEL_PAYWALL));
        Assert.False(PlayerGameState.IsFullGame);
    }

    [Fact]
    public void LevelLoadStartsBeforeTheLevelIsThereAndCompletesOnceItsObjectsStarted()
    {
        LevelConfigData level = GameScenes.RegisterLevel("M1L2", 2);
        var events = new List<string>();
        // Each event records the level name plus whether certain objects exist at that moment; the
        // bools join the string as True or False.
        SceneLoader.Instance.OnLevelLoadStart += data => events.Add("start " + data.name
            + (GameObject.Find(Constants.GAMEOBJECT_GAME_STATE_MANAGER) != null) + (GameObject.Find("Beacon") != null));
        SceneLoader.Instance.OnLevelLoadComplete += data => events.Add("complete " + data.name
            + (Object.FindObjectOfType<LevelConfig>().TargetBeacon != null));
        SceneLoader.Instance.LoadLevel(level);
        UnityHost.Frames(10);

        // "start" fires while the game state manager exists but the level's Beacon doesn't.
        // "complete" fires once LevelConfig has its TargetBeacon.
        Assert.Equal(new[] { "start M1L2TrueFalse", "complete M1L2True" }, events);
    }
}
