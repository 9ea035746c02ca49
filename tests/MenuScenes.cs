using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects the MainMenu scene would hold, for every test that needs the main menu:
/// RegisterMainMenu() then StartMainMenu() (or SceneLoader.Instance.LoadScene("MainMenu") and frames).
/// The scene holds the LevelMaster objects (GameScenes.BuildLevelMaster: GameStateManager, camera, SFX, hamburger
/// menu); a "Cube Manager" whose LevelConfig holds the "MainMenu" level config; a "Menu Cube" hallway of tiles with,
/// beside every other tile, a one-tile "[Menu] Cube" for each MainMenu.MenusEnum value holding its "[Menu] Station"
/// (a PlayerTrigger with that tile's node, opening that menu), so that a walk between two stations crosses no other;
/// the "Player" on the Main station; and the "Canvas" (CanvasGroup, MainMenu, PlayerMenuMover) holding "Background",
/// "Overlay" and the views. Each view is "[Menu] View" with a "Banner" (Animator) holding a "Title" LocalizedText
/// (key "menu_[menu]"); the main banner holds "Play Text" and "Play Background Text" (key "menu_continue" until a
/// new game sets it), the settings banner the "Music", "Sound" and "Hints" toggles (wired to MainMenu.ToggleMusic,
/// ToggleSFXMute and ToggleHints), "Language Panel" and "Version Text".
/// </summary>
public static class MenuScenes
{
    /// <summary>
    /// Registers the MainMenu scene and adds its level config; start it with
    /// <c>SceneLoader.Instance.LoadScene(Constants.SCENE_MAIN_MENU)</c> (or <see cref="StartMainMenu"/>).
    /// </summary>
    public static LevelConfigData RegisterMainMenu()
    {
        LevelConfigData data = GameScenes.MakeLevelData(Constants.SCENE_MAIN_MENU);
        UnityHost.RegisterScene(Constants.SCENE_MAIN_MENU, () => BuildMainMenu(data));
        return data;
    }

    /// <summary>
    /// Loads the registered MainMenu through SceneLoader, as MainMenuLoader does, and runs frames until its
    /// GameStateManager has started the menu (music playing, "Canvas" locked); returns the scene's MainMenu.
    /// </summary>
    public static MainMenu StartMainMenu()
    {
        SceneLoader.Instance.LoadScene(Constants.SCENE_MAIN_MENU);
        GameObject canvas = null;
        for (int i = 0; i < 300 && (canvas == null || canvas.GetComponent<CanvasGroup>().interactable); i++)
        {
            UnityHost.Frame();
            canvas = GameObject.Find("Canvas");
        }
        return Object.FindObjectOfType<MainMenu>();
    }

    public static void BuildMainMenu(LevelConfigData data)
    {
        Transform canvas = GameScenes.Make("Canvas", null, typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup),
            typeof(MainMenu), typeof(PlayerMenuMover)).transform;
        var menu = canvas.GetComponent<MainMenu>();
        menu.backgroundCanvasGroup = GameScenes.Make("Background", canvas, typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        menu.overlayCanvasGroup = GameScenes.Make("Overlay", canvas, typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        menu.overlayCanvasGroup.alpha = 0f;
        menu.overlayCanvasGroup.blocksRaycasts = false;

        menu.mainView = View<MainMenuView>(canvas, "Main");
        GameScenes.SetField(menu.mainView, "playGameLocalizedText", Label(menu.mainView.banner.transform, "Play Text", "menu_continue"));
        GameScenes.SetField(menu.mainView, "playGameBackgroundLocalizedText", Label(menu.mainView.banner.transform, "Play Background Text", "menu_continue"));
        menu.howToPlayView = View<HowToPlayMenuView>(canvas, "How To Play");
        menu.creditsView = View<CreditsMenuView>(canvas, "Credits");
        menu.moreView = View<MoreMenuView>(canvas, "More");
        menu.storyView = View<StoryMenuView>(canvas, "Story");
        menu.settingsView = View<SettingsMenuView>(canvas, "Settings");
        Transform settings = menu.settingsView.banner.transform;
        GameScenes.SetField(menu.settingsView, "musicToggle", SettingToggle(settings, "Music", menu.ToggleMusic));
        GameScenes.SetField(menu.settingsView, "soundToggle", SettingToggle(settings, "Sound", menu.ToggleSFXMute));
        GameScenes.SetField(menu.settingsView, "hintsToggle", SettingToggle(settings, "Hints", menu.ToggleHints));
        GameScenes.SetField(menu.settingsView, "languagePanel", GameScenes.Make("Language Panel", settings, typeof(RectTransform)).transform);
        GameScenes.SetField(menu.settingsView, "versionText", GameScenes.Make("Version Text", settings, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());

        GameScenes.BuildLevelMaster();

        var cubeManager = GameScenes.Make(Constants.GAMEOBJECT_CUBE_MANAGER, null, typeof(LevelConfig), typeof(SceneLighting),
            typeof(WorldFlip), typeof(PlayerManager), typeof(LockController), typeof(SessionManager));
        var cameraStart = GameScenes.Make("Camera Start", null);
        cameraStart.transform.position = new Vector3(-20f, 20f, -20f);
        var levelConfig = cubeManager.GetComponent<LevelConfig>();
        levelConfig.levelConfigData = data;
        levelConfig.cameraStartingPosition = cameraStart.transform;

        var stations = (MainMenu.MenusEnum[])System.Enum.GetValues(typeof(MainMenu.MenusEnum));
        GameScenes.BuildCube("Cube", null, Vector3.zero, 2 * stations.Length - 1)[0].transform.root.name = "Menu Cube";
        var clicks = new Dictionary<MainMenu.MenusEnum, UnityAction>
        {
            { MainMenu.MenusEnum.Main, menu.OnMainMenuClick }, { MainMenu.MenusEnum.Play, menu.OnPlayClick },
            { MainMenu.MenusEnum.Continue, menu.OnContinueClick }, { MainMenu.MenusEnum.HowToPlay, menu.OnHowToPlayClick },
            { MainMenu.MenusEnum.Settings, menu.OnSettingsClick }, { MainMenu.MenusEnum.More, menu.OnMoreClick },
            { MainMenu.MenusEnum.Credits, menu.OnCreditsClick }, { MainMenu.MenusEnum.Story, menu.OnStoryClick }
        };
        var triggers = new PlayerTrigger[stations.Length];
        for (int i = 0; i < stations.Length; i++)
        {
            float x = (2 * i - (stations.Length - 1)) * GameScenes.TILE_SPACING;
            PathfindingNode node = GameScenes.BuildCube("Cube", null, new Vector3(x, 0f, -GameScenes.TILE_SPACING), 1)[0];
            node.transform.root.name = stations[i] + " Cube";
            var station = GameScenes.Make(stations[i] + " Station", node.transform.parent.parent, typeof(BoxCollider), typeof(PlayerTrigger));
            station.GetComponent<BoxCollider>().isTrigger = true;
            triggers[i] = station.GetComponent<PlayerTrigger>();
            triggers[i].menu = stations[i];
            triggers[i].node = node;
            triggers[i].TriggerEnterEvent = new UnityEvent();
            triggers[i].TriggerEnterEvent.AddListener(clicks[stations[i]]);
        }
        GameScenes.SetField(menu.GetComponent<PlayerMenuMover>(), "menuTriggers", triggers);

        var player = GameScenes.Make("Player", null, typeof(Rigidbody), typeof(BoxCollider), typeof(Pathfinding), typeof(Movement),
            typeof(InputManagerV2), typeof(PlayerIcon));
        player.tag = "Player";
        player.layer = Constants.LAYER_ID_ACTOR;
        player.GetComponent<Rigidbody>().isKinematic = true;
        GameScenes.Make("Model", player.transform, typeof(Animator));
        player.transform.position = triggers[0].node.transform.position;
        cubeManager.GetComponent<PlayerManager>().playerGameObjects = new[] { player };
    }

    static T View<T>(Transform canvas, string menu) where T : MenuView
    {
        var view = GameScenes.Make(menu + " View", canvas, typeof(RectTransform), typeof(T)).GetComponent<T>();
        view.banner = GameScenes.Make("Banner", view.transform, typeof(RectTransform), typeof(Animator));
        Label(view.banner.transform, "Title", "menu_" + menu.ToLowerInvariant().Replace(" ", "_"));
        return view;
    }

    static LocalizedText Label(Transform parent, string name, string key)
    {
        var label = GameScenes.Make(name, parent, typeof(TextMeshProUGUI), typeof(LocalizedText)).GetComponent<LocalizedText>();
        label.key = key;
        return label;
    }

    static Toggle SettingToggle(Transform parent, string name, UnityAction<bool> onChange)
    {
        var go = GameScenes.Make(name, parent, typeof(Image), typeof(Toggle), typeof(ToggleSpriteSwap));
        var toggle = go.GetComponent<Toggle>();
        toggle.targetGraphic = go.GetComponent<Image>();
        toggle.isOn = true;
        toggle.onValueChanged.AddListener(onChange);
        go.GetComponent<ToggleSpriteSwap>().defaultSprite = Resources.Load<Sprite>("UI/" + name + " Off");
        return toggle;
    }
}
