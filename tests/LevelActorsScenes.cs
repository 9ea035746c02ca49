using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene pieces for the level-actor tests, placed as a level scene would hold them: characters, non-player
/// characters, trigger zones and waypoints on the row of tiles that GameScenes.BuildLevel makes.
/// </summary>
public static class LevelActorsScenes
{
    /// <summary>
    /// Registers LevelMaster (with what addMaster adds) and a level of one row of tiles with its Beacon moved off the
    /// row (with what addLevel adds), loads the level through SceneLoader and runs frames until it has started.
    /// </summary>
    public static void PlayLevel(int tiles, Action addLevel, Action addMaster = null)
    {
        LevelConfigData data = GameScenes.MakeLevelData("ActorsLevel");
        UnityHost.RegisterScene(Constants.SCENE_LEVEL_MASTER, () =>
        {
            GameScenes.BuildLevelMaster();
            addMaster?.Invoke();
        });
        UnityHost.RegisterScene(data.name, () =>
        {
            GameScenes.BuildLevel(data, tiles);
            GameObject.Find("Beacon").transform.position = new Vector3(0f, -50f, 0f);
            addLevel();
        });
        SceneLoader.Instance.LoadLevel(data);
        UnityHost.Frames(60 * 7);
    }

    /// <summary>The pathfinding node of a tile of the level's row.</summary>
    public static PathfindingNode Row(int tile)
    {
        return GameObject.Find("/Cube Holder/Cube/Top/Terrain/Face/Tile " + tile).GetComponentInChildren<PathfindingNode>();
    }

    /// <summary>Taps the touch collider of the node's tile.</summary>
    public static void TapTile(PathfindingNode node)
    {
        GameScenes.Tap(node.transform.parent.parent.Find("TouchColliders/Collider").position);
    }

    /// <summary>A playable character like the level's player (tag Player, Rigidbody, input and icon) on the node.</summary>
    public static GameObject Character(string name, PathfindingNode node)
    {
        GameObject character = Walker(name, node, typeof(Rigidbody), typeof(BoxCollider), typeof(InputManagerV2), typeof(PlayerIcon));
        character.tag = "Player";
        character.layer = Constants.LAYER_ID_ACTOR;
        character.GetComponent<Rigidbody>().isKinematic = true;
        return character;
    }

    /// <summary>A character that walks the node graph (Pathfinding, Movement, an animated model) on the node.</summary>
    public static GameObject Walker(string name, PathfindingNode node, params Type[] components)
    {
        GameObject walker = GameScenes.Make(name, null, typeof(Pathfinding), typeof(Movement));
        foreach (Type component in components)
        {
            walker.AddComponent(component);
        }
        GameScenes.Make("Model", walker.transform, typeof(Animator), typeof(SkinnedMeshRenderer));
        walker.transform.position = node.transform.position;
        return walker;
    }

    /// <summary>A new object under the parent (none: the scene root) with the other components and T; gives its T.</summary>
    public static T Part<T>(string name, Transform parent, params Type[] others) where T : Component
    {
        return GameScenes.Make(name, parent, others.Append(typeof(T)).ToArray()).GetComponent<T>();
    }

    /// <summary>A trigger zone (box trigger with its marker mesh) on the node's tile.</summary>
    public static T Zone<T>(PathfindingNode node) where T : Component
    {
        T zone = Part<T>(typeof(T).Name, null, typeof(BoxCollider), typeof(MeshRenderer));
        zone.GetComponent<BoxCollider>().isTrigger = true;
        zone.transform.position = node.transform.position;
        return zone;
    }

    /// <summary>A waypoint on the node's tile.</summary>
    public static PathfindingWaypoint Waypoint(PathfindingNode node)
    {
        return Part<PathfindingWaypoint>("Waypoint", node.transform.parent.parent);
    }

    /// <summary>
    /// What LevelMaster's camera holds besides GameScenes' CameraManager: its follow dampening curve, the CameraCuller and
    /// the "Camera Focus" child camera with the focus window it draws into.
    /// </summary>
    public static void AddCameraRig()
    {
        GameObject camera = GameObject.Find(Constants.GAMEOBJECT_CAMERA_MAIN);
        camera.GetComponent<CameraManager>().cameraLerpCurve = AnimationCurve.Constant(0f, 1000f, 0.1f);
        camera.AddComponent<CameraCuller>();
        GameObject window = GameScenes.Make("Focus Window", GameObject.Find("UI").transform, typeof(RectTransform), typeof(CanvasGroup));
        Part<FocusCamera>("Camera Focus", camera.transform, typeof(Camera), typeof(BoxCollider)).focusImage =
            Part<RawImage>("Focus Image", window.transform, typeof(RectTransform));
    }

    /// <summary>Another cube with a row of tiles, under a named root; returns its nodes.</summary>
    public static PathfindingNode[] Island(string name, Vector3 position, int tiles)
    {
        return GameScenes.BuildCube("Cube", GameScenes.Make(name, null).transform, position, tiles);
    }
}
