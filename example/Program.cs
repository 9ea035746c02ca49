using System;
using UnityEngine;

/// <summary>
/// The start: plays one small level the way a player would. It registers LevelMaster and a level of three tiles,
/// loads the level through SceneLoader, taps the last tile, runs frames until the Beacon completes the level and
/// prints what happened.
/// </summary>
public static class Program
{
    public static int Main()
    {
        // A fresh player: no saved preferences
        string prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "example-prefs.json");
        System.IO.File.Delete(prefs);
        UnityHost.SetPrefsFile(prefs);
        UnityHost.SetApplication("Example", "1.0");
        LevelConfigData level = GameScenes.RegisterLevel("ExampleLevel", 3);
        UnityHost.SetBuildScenes("Assets/Scenes/LevelMaster.unity", "Assets/Scenes/ExampleLevel.unity");

        SceneLoader.Instance.LoadLevel(level);
        UnityHost.Frames(60 * 7);
        Console.WriteLine("Level loaded: " + GameObject.Find("Puzzle Identifier").GetComponent<UnityEngine.UI.Text>().text);

        GameObject player = GameObject.FindGameObjectWithTag("Player");
        Movement movement = player.GetComponent<Movement>();
        Console.WriteLine("Player on node: " + movement.CurrentNode.name);

        Transform target = GameObject.Find("Tile 2").transform.Find("TouchColliders/Collider");
        GameScenes.Tap(target.position);
        Console.Write("Path:");
        foreach (PathfindingNode node in movement.MoveNodeList)
        {
            Console.Write(" " + node.name);
        }
        Console.WriteLine();

        for (int i = 0; i < 600 && (movement.FollowingPath() || !PlayerGameState.IsLevelUnlocked(level.name)); i++)
        {
            UnityHost.Frame();
        }
        Console.WriteLine("Arrived at: " + movement.CurrentNode.name + ", player at " + player.transform.position);
        Console.WriteLine("Level unlocked: " + PlayerGameState.IsLevelUnlocked(level.name));

        // As the Unity player keeps running, run frames in real time until the game's web requests (the
        // learning-record statements) have their answers, a few seconds at most
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (UnityHost.WebRequestsInFlight > 0 && clock.Elapsed.TotalSeconds < 5)
        {
            System.Threading.Thread.Sleep(1000 / 60);
            UnityHost.Frame();
        }
        return PlayerGameState.IsLevelUnlocked(level.name) ? 0 : 1;
    }
}
