using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene pieces the level-play tests add to GameScenes' level: further cubes and faces of tiles, trigger objects on
/// tiles, the focus camera of LevelMaster, and the swipe and hold gestures.
/// </summary>
public static class LevelPlayScenes
{
    /// <summary>
    /// Loads GameScenes' level (a row of tiles, the player on the first) plus the test's content (given the row's
    /// nodes) and runs frames until it has started. Cubes carry a kinematic Rigidbody, so that a touch on their
    /// colliders reaches the cube; the Beacon is out of the way.
    /// </summary>
    public static void Load(int tiles, Action<PathfindingNode[]> content)
    {
        UnityHost.RegisterScene(Constants.SCENE_LEVEL_MASTER, BuildLevelMaster);
        LevelConfigData data = GameScenes.MakeLevelData("PlayLevel");
        UnityHost.RegisterScene(data.name, () =>
        {
            GameScenes.BuildLevel(data, tiles);
            GameObject.Find("Beacon").transform.position = new Vector3(0f, -50f, 0f);
            GameObject cube = GameObject.Find(Constants.GAMEOBJECT_CUBE);
            cube.AddComponent<Rigidbody>().isKinematic = true;
            content(cube.GetComponentsInChildren<PathfindingNode>());
        });
        UnityHost.SetBuildScenes("Assets/Scenes/LevelMaster.unity", "Assets/Scenes/PlayLevel.unity");
        SceneLoader.Instance.LoadLevel(data);
        UnityHost.Frames(60 * 7);
    }

    /// <summary>
    /// LevelMaster with the focus camera under the main camera and its window (a button that clears the focus).
    /// </summary>
    static void BuildLevelMaster()
    {
        GameScenes.BuildLevelMaster();
        var window = GameScenes.Make("Focus Window", GameObject.Find("UI").transform, typeof(RectTransform), typeof(CanvasGroup), typeof(Button));
        var image = GameScenes.Make("Focus Image", window.transform, typeof(RectTransform), typeof(RawImage));
        var focus = GameScenes.Make(Constants.GAMEOBJECT_CAMERA_FOCUS, GameObject.Find(Constants.GAMEOBJECT_CAMERA_MAIN).transform,
            typeof(Camera), typeof(Rigidbody), typeof(BoxCollider), typeof(FocusCamera));
        focus.GetComponent<Rigidbody>().isKinematic = true;
        focus.GetComponent<FocusCamera>().focusImage = image.GetComponent<RawImage>();
        window.GetComponent<Button>().onClick.AddListener(focus.GetComponent<FocusCamera>().ClearFocus);
    }

    public static PathfindingNode[] Cube(Vector3 position, int tiles, CubeRotationControl.RotationAllowed rotation)
    {
        PathfindingNode[] nodes = GameScenes.BuildCube(Constants.GAMEOBJECT_CUBE, null, position, tiles);
        CubeRotationControl cube = nodes[0].GetCubeRotationControl();
        cube.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        cube.rotationAllowed = rotation;
        return nodes;
    }

    /// <summary>
    /// A further face of a cube, built as GameScenes builds the top ("Terrain" with a FaceFader, "Cube Face", tiles).
    /// </summary>
    public static PathfindingNode[] Face(CubeRotationControl cube, Vector3 localPosition, Vector3 euler, params Vector2[] places)
    {
        var side = GameScenes.Make("Side", cube.transform);
        side.transform.localPosition = localPosition;
        side.transform.localRotation = Quaternion.Euler(euler);
        var terrain = GameScenes.Make(Constants.GAMEOBJECT_TERRAIN, side.transform, typeof(FaceFader));
        var face = GameScenes.Make("Face", terrain.transform);
        face.tag = Constants.TAG_CUBE_FACE;
        face.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
        GameScenes.Make("Ground", face.transform, typeof(MeshRenderer));
        return Tiles(face.transform, places);
    }

    /// <summary>Tiles at (x, z) places on a face, as GameScenes builds them.</summary>
    public static PathfindingNode[] Tiles(Transform face, params Vector2[] places)
    {
        var nodes = new PathfindingNode[places.Length];
        for (int i = 0; i < places.Length; i++)
        {
            var tile = GameScenes.Make("Tile", face);
            tile.transform.localPosition = new Vector3(places[i].x, 0f, places[i].y);
            var node = GameScenes.Make("Node", GameScenes.Make("Pathfinding", tile.transform).transform, typeof(PathfindingNode));
            var touch = GameScenes.Make("Collider", GameScenes.Make(Constants.GAMEOBJECT_SURFACE_TOUCH_COLLIDER, tile.transform).transform,
                typeof(BoxCollider), typeof(PathfindingInputController));
            touch.layer = Constants.LAYER_ID_MOVEMENT;
            touch.GetComponent<BoxCollider>().size = new Vector3(GameScenes.TILE_SPACING, 0.2f, GameScenes.TILE_SPACING);
            nodes[i] = node.GetComponent<PathfindingNode>();
            nodes[i].Init();
            GameScenes.SetField(touch.GetComponent<PathfindingInputController>(), "selectableNode", nodes[i]);
        }
        return nodes;
    }

    /// <summary>An object with a trigger box where a node is, on the node's surface.</summary>
    public static GameObject OnTile(string name, PathfindingNode node, params Type[] components)
    {
        var go = GameScenes.Make(name, node.GetParentSurfaceTransform(), components);
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.transform.position = node.transform.position;
        return go;
    }

    public static SwitchColor Colour(Color color)
    {
        var switchColor = ScriptableObject.CreateInstance<SwitchColor>();
        switchColor.color = color;
        return switchColor;
    }

    public static Movement Player()
    {
        return GameObject.FindGameObjectWithTag(Constants.TAG_PLAYER).GetComponent<Movement>();
    }

    static Vector2 ToScreen(Vector3 worldPoint)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(worldPoint);
        return new Vector2(screen.x, screen.y);
    }

    /// <summary>Puts a finger down on a world point and drags it some pixels toward another over ten frames.</summary>
    public static void Drag(Vector3 from, Vector3 toward, float pixels)
    {
        Vector2 start = ToScreen(from);
        Vector2 way = ToScreen(toward) - start;
        Vector2 step = way * (pixels / 10f / way.magnitude);
        UnityHost.MouseDown(start);
        UnityHost.Frame();
        for (int i = 1; i <= 10; i++)
        {
            UnityHost.MouseMove(start + step * i);
            UnityHost.Frame();
        }
    }

    /// <summary>Holds a finger still on a world point for some seconds.</summary>
    public static void Hold(Vector3 at, float seconds)
    {
        UnityHost.MouseDown(ToScreen(at));
        UnityHost.Frames((int)(seconds * 60f));
    }

    public static void Release()
    {
        UnityHost.MouseUp(Input.mousePosition);
        UnityHost.Frame();
    }
}
