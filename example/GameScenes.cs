using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects that the game's scene files would hold (the scenes themselves are not part of
/// this project): the LevelMaster scene (game state manager, camera and UI) and small levels made of one cube
/// with a row of pathfinding tiles, a player and a Beacon. The example and the tests register these with the
/// Unity stand-in.
/// </summary>
public static class GameScenes
{
    public const float TILE_SPACING = 2f;

    /// <summary>
    /// Creates a GameObject under a parent, with the given components.
    /// </summary>
    public static GameObject Make(string name, Transform parent, params System.Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    /// <summary>
    /// Registers LevelMaster and the build list, and adds the level's configuration under Resources/Config/LevelConfig.
    /// </summary>
    public static LevelConfigData RegisterLevel(string levelName, int tiles)
    {
        UnityHost.RegisterScene(Constants.SCENE_LEVEL_MASTER, BuildLevelMaster);
        LevelConfigData data = MakeLevelData(levelName);
        UnityHost.RegisterScene(levelName, () => BuildLevel(data, tiles));
        return data;
    }

    public static LevelConfigData MakeLevelData(string levelName)
    {
        var data = ScriptableObject.CreateInstance<LevelConfigData>();
        data.name = levelName;
        data.skyLighting = ScriptableObject.CreateInstance<SkyLighting>();
        data.backgroundMusicPlaylist = new[] { Resources.Load<AudioClip>("Music/" + levelName) };
        data.openingStorySprite = Resources.Load<Sprite>("Story/" + levelName + " Opening");
        data.levelNumberSprite = Resources.Load<Sprite>("Story/" + levelName + " Number");
        data.closingStorySprite = Resources.Load<Sprite>("Story/" + levelName + " Closing");
        UnityHost.AddAsset("Config/LevelConfig/" + levelName, data);
        return data;
    }

    /// <summary>
    /// The LevelMaster scene: what GameStateManager, CameraManager, InputManagerV2, PlayerIcon and the menus look up.
    /// </summary>
    public static void BuildLevelMaster()
    {
        Make("EventSystem", null, typeof(EventSystem));
        var camera = Make(Constants.GAMEOBJECT_CAMERA_MAIN, null, typeof(Camera), typeof(CameraManager));
        camera.tag = "MainCamera";
        camera.GetComponent<CameraManager>().cameraLerpCurve = AnimationCurve.Constant(0f, 1000f, 0.1f);

        var sfx = Make("SFX", null, typeof(AudioSource), typeof(SFXManager)).GetComponent<SFXManager>();
        sfx.sfxClips = new[] { Clip("touch"), Clip("levelComplete"), Clip("cubeLocked2"), Clip("portalTeleport"),
            Clip("switchActivate"), Clip("firebreak") };

        Transform canvas = Make("UI", null, typeof(RectTransform), typeof(Canvas)).transform;
        Make("UI Background", canvas, typeof(RectTransform), typeof(CanvasGroup));
        Make("StoryImage", canvas, typeof(RectTransform), typeof(Image), typeof(CanvasGroup));
        Make("NumberImage", canvas, typeof(RectTransform), typeof(Image));
        Make("Puzzle Identifier", canvas, typeof(RectTransform), typeof(Text));
        Make("LoadingText", canvas, typeof(RectTransform), typeof(Text));
        Make("Player Icons", canvas, typeof(RectTransform));
        var touchParticles = Make("TouchParticles", null, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
        touchParticles.GetComponent<ParticleSystemRenderer>().material = new Material(Shader.Find("Particles/Additive"));

        var worldControls = Make(Constants.GAMEOBJECT_WORLD_CONTROLS, canvas, typeof(RectTransform), typeof(WorldControls));
        worldControls.GetComponent<WorldControls>().spinButtonsEnabled = true;
        var left = Make("Left", worldControls.transform, typeof(RectTransform), typeof(Image), typeof(Button));
        var right = Make("Right", worldControls.transform, typeof(RectTransform), typeof(Image), typeof(Button));

        var hamburger = Make("HamburgerView", canvas, typeof(RectTransform), typeof(HamburgerMenuView)).GetComponent<HamburgerMenuView>();
        hamburger.banner = Make("Banner", hamburger.transform, typeof(RectTransform), typeof(Animator));
        Make("Background", hamburger.transform, typeof(RectTransform), typeof(CanvasGroup));
        hamburger.musicToggle = Make("Music", hamburger.banner.transform, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
        hamburger.soundToggle = Make("Sound", hamburger.banner.transform, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
        hamburger.hintsToggle = Make("Hints", hamburger.banner.transform, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();

        Make("Feedback", canvas, typeof(RectTransform), typeof(EasyFeedback.FeedbackForm));

        var gsm = Make(Constants.GAMEOBJECT_GAME_STATE_MANAGER, null, typeof(GameStateManager)).GetComponent<GameStateManager>();
        Make("NextStoryPanelButton", canvas, typeof(RectTransform), typeof(Button)).GetComponent<Button>().onClick.AddListener(gsm.NextStoryPanelButtonPressed);
        Make("NextLevelButton", canvas, typeof(RectTransform), typeof(Button)).GetComponent<Button>().onClick.AddListener(gsm.NextLevelButtonPressed);
        left.GetComponent<Button>().onClick.AddListener(worldControls.GetComponent<WorldControls>().SpinWorldLeft);
        right.GetComponent<Button>().onClick.AddListener(worldControls.GetComponent<WorldControls>().SpinWorldRight);
        hamburger.musicToggle.onValueChanged.AddListener(on => hamburger.ToggleMusic());
        hamburger.soundToggle.onValueChanged.AddListener(on => hamburger.ToggleSFXMute());
        hamburger.hintsToggle.onValueChanged.AddListener(on => hamburger.ToggleHints());
    }

    static SFXClip Clip(string name)
    {
        return new SFXClip { name = name, clip = Resources.Load<AudioClip>("Audio/" + name), volume = 0.8f };
    }

    /// <summary>
    /// A level: "Cube Manager" (LevelConfig, SceneLighting, WorldFlip, PlayerManager), one cube whose top face holds a
    /// row of tiles (each a pathfinding node and a touch collider), a player on the first tile and the Beacon on the last.
    /// </summary>
    public static void BuildLevel(LevelConfigData data, int tiles)
    {
        var cubeManager = Make(Constants.GAMEOBJECT_CUBE_MANAGER, null, typeof(LevelConfig), typeof(SceneLighting),
            typeof(WorldFlip), typeof(PlayerManager), typeof(LockController), typeof(SessionManager));
        var light = Make("Directional Light", null, typeof(Light));
        var cameraStart = Make("Camera Start", null);
        cameraStart.transform.position = new Vector3(-20f, 20f, -20f);
        var levelConfig = cubeManager.GetComponent<LevelConfig>();
        levelConfig.levelConfigData = data;
        levelConfig.cameraStartingPosition = cameraStart.transform;

        PathfindingNode[] nodes = BuildCube("Cube", null, Vector3.zero, tiles);

        var player = Make("Player", null, typeof(Rigidbody), typeof(BoxCollider), typeof(Pathfinding), typeof(Movement),
            typeof(InputManagerV2), typeof(PlayerIcon));
        player.tag = "Player";
        player.layer = Constants.LAYER_ID_ACTOR;
        player.GetComponent<Rigidbody>().isKinematic = true;
        Make("Model", player.transform, typeof(Animator));
        player.GetComponent<PlayerIcon>().enabledIconSprite = Resources.Load<Sprite>("Icons/Player");
        player.GetComponent<PlayerIcon>().disabledIconSprite = Resources.Load<Sprite>("Icons/Player Disabled");
        player.transform.position = nodes[0].transform.position;
        cubeManager.GetComponent<PlayerManager>().playerGameObjects = new[] { player };

        var beacon = Make("Beacon", null, typeof(BoxCollider), typeof(Beacon));
        beacon.GetComponent<BoxCollider>().isTrigger = true;
        Make("Mesh", beacon.transform, typeof(MeshRenderer));
        beacon.transform.position = nodes[nodes.Length - 1].transform.position;
    }

    /// <summary>
    /// A cube whose top face ("Top"/"Terrain" with its FaceFader, then the "Cube Face") holds a row of tiles along x.
    /// Each tile has "Pathfinding/Node" (PathfindingNode, trigger sphere on layer 9) and "TouchColliders/Collider"
    /// (box on layer 10 with the PathfindingInputController that selects the node). The nodes are set up as the
    /// editor leaves them (PathfindingNode.Init).
    /// </summary>
    public static PathfindingNode[] BuildCube(string name, Transform parent, Vector3 position, int tiles)
    {
        var holder = Make(name + " Holder", parent);
        holder.transform.position = position;
        var cube = Make(name, holder.transform, typeof(BoxCollider), typeof(CubeRotationControl));
        cube.layer = Constants.LAYER_ID_MOVEMENT;
        cube.GetComponent<BoxCollider>().size = new Vector3(tiles * TILE_SPACING, TILE_SPACING, TILE_SPACING);
        cube.GetComponent<BoxCollider>().enabled = false;
        var top = Make(Constants.GAMEOBJECT_TOP, cube.transform);
        top.transform.localPosition = new Vector3(0f, TILE_SPACING / 2f, 0f);
        top.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
        var terrain = Make(Constants.GAMEOBJECT_TERRAIN, top.transform, typeof(FaceFader));
        var face = Make("Face", terrain.transform);
        face.tag = "Cube Face";
        face.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
        Make("Ground", face.transform, typeof(MeshRenderer));

        var nodes = new PathfindingNode[tiles];
        for (int i = 0; i < tiles; i++)
        {
            var tile = Make("Tile " + i, face.transform);
            tile.transform.localPosition = new Vector3((i - (tiles - 1) / 2f) * TILE_SPACING, 0f, 0f);
            var node = Make("Node", Make("Pathfinding", tile.transform).transform, typeof(PathfindingNode));
            var touch = Make("Collider", Make(Constants.GAMEOBJECT_SURFACE_TOUCH_COLLIDER, tile.transform).transform,
                typeof(BoxCollider), typeof(PathfindingInputController));
            touch.layer = Constants.LAYER_ID_MOVEMENT;
            touch.GetComponent<BoxCollider>().size = new Vector3(TILE_SPACING, 0.2f, TILE_SPACING);
            nodes[i] = node.GetComponent<PathfindingNode>();
            nodes[i].Init();
            SetField(touch.GetComponent<PathfindingInputController>(), "selectableNode", nodes[i]);
        }
        return nodes;
    }

    /// <summary>
    /// Sets a serialized private field, as the scene file would.
    /// </summary>
    public static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic |
            System.Reflection.BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>
    /// Taps the screen where a world point shows (mouse down, a frame, mouse up, a frame).
    /// </summary>
    public static void Tap(Vector3 worldPoint)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(worldPoint);
        var point = new Vector2(screen.x, screen.y);
        UnityHost.MouseMove(point);
        UnityHost.MouseDown(point);
        UnityHost.Frame();
        UnityHost.MouseUp(point);
        UnityHost.Frame();
    }
}
