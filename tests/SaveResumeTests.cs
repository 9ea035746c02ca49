/*
 * Checks that a SessionCheckpoint saves a level and that Continue restores what happened before
 * the save but not what happened after it. The constructor registers "SaveLevel" with "NextLevel"
 * as its next level, both built by Register with the switch on tile 1 and the checkpoint on tile
 * 2. Play loads a level and runs frames, Continue sets the continuing flag first, and
 * ContinueFromTheMainMenu goes through the in-level menu and MainMenu. The Tile, Player, Mover,
 * Spinner and Switch accessors look their objects up again on every use, so they still work after
 * a reload replaces the scene's objects.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// J23: a SessionCheckpoint saves the level; Continue in the main menu loads it again as it was saved.
/// </summary>
public class SaveResumeTests : TestWorld
{
    public SaveResumeTests()
    {
        // NextLevel uses the same layout, so reaching the Beacon in SaveLevel has a level to go
        // to, and that level has a Switch of its own for the fresh-start asserts.
        Register("SaveLevel", 1, 2).nextLevelData = Register("NextLevel", 1, 2);
    }

    /// <summary>
    /// A level of GameScenes' row of four tiles (player on the first, Beacon on the last) with a one-use switch whose
    /// CubeActionBroker turns the "Mover" cube and moves it 4 along z, a SessionCheckpoint (its broker, a glow ring)
    /// and the "Spinner" cube the player may turn.
    /// </summary>
    static LevelConfigData Register(string name, int switchTile, int checkpointTile)
    {
        UnityHost.RegisterScene(Constants.SCENE_LEVEL_MASTER, GameScenes.BuildLevelMaster);
        LevelConfigData data = GameScenes.MakeLevelData(name);
        // The builder runs each time the scene loads, so every reload, Continue included, rebuilds
        // the level from scratch; anything restored must come from the save.
        UnityHost.RegisterScene(name, () =>
        {
            GameScenes.BuildLevel(data, 4);
            GameObject cube = GameObject.Find(Constants.GAMEOBJECT_CUBE);
            PathfindingNode[] row = cube.GetComponentsInChildren<PathfindingNode>();
            // Mover starts at z 8 and cannot be turned by the player, so only the switch changes
            // it; its one move of 4 on z takes it to the z 12 the tests check.
            CubeRotationControl mover = LevelPlayScenes.Cube(new Vector3(0f, 0f, 8f), 1, CubeRotationControl.RotationAllowed.None)[0].GetCubeRotationControl();
            mover.transform.parent.name = "Mover";
            // Spinner allows every rotation, so the player's drag in the J23 test can turn it.
            LevelPlayScenes.Cube(new Vector3(0f, 0f, -6f), 1, CubeRotationControl.RotationAllowed.All)[0].GetCubeRotationControl().transform.parent.name = "Spinner";

            var cab = LevelPlayScenes.OnTile("Switch", row[switchTile], typeof(CubeActionBroker), typeof(SwitchInteractable)).GetComponent<CubeActionBroker>();
            // One use only, so after a restore the switch stays activated instead of being ready
            // to fire again.
            cab.GetComponent<SwitchInteractable>().isOneUse = true;
            cab.cabBase = true;
            cab.targetCubeGameObjects = new[] { mover.gameObject };
            cab.activateRotation = CubeRotationControl.RotationType.SpinCW;
            cab.moveSequence = new[] { new Vector3(0f, 0f, 4f) };

            GameObject checkpoint = LevelPlayScenes.OnTile("Checkpoint", row[checkpointTile], typeof(CubeActionBroker), typeof(SessionCheckpoint));
            checkpoint.GetComponent<CubeActionBroker>().targetCubeGameObjects = new[] { cube };
            GameScenes.Make("Glow", checkpoint.transform, typeof(MeshRenderer), typeof(SessionCheckpointGlow))
                .GetComponent<SessionCheckpointGlow>().glowCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        });
        return data;
    }

    /// <summary>
    /// The 420 frames give the level time to load and start before the test acts.
    /// </summary>
    static void Play(string level)
    {
        SceneLoader.Instance.LoadScene(level);
        UnityHost.Frames(60 * 7);
    }

    /// <summary>Continues as MainMenu's Continue does, and lets the level start.</summary>
    static void Continue()
    {
        // Set before the load, so the level loads the saved state instead of starting fresh.
        PlayerGameState.IsContinuingGame = true;
        Play(PlayerGameState.CurrentLevel);
    }

    /// <summary>Leaves to the main menu from the in-level menu, presses Continue there and lets the level start.</summary>
    static void ContinueFromTheMainMenu()
    {
        MainMenu menu = null;
        Object.FindObjectOfType<HamburgerMenuView>().LoadMainMenu();
        // RunUntil keeps running frames; the lambda stores the MainMenu it finds, so menu is set
        // once the loop succeeds.
        Assert.True(RunUntil(() => (menu = Object.FindObjectOfType<MainMenu>()) != null));
        UnityHost.Frames(60 * 3);
        menu.OnContinueClick();
        UnityHost.Frames(60 * 10);
    }

    static string LevelName => GameObject.Find("Puzzle Identifier").GetComponent<UnityEngine.UI.Text>().text;

    static Movement Player => GameObject.FindGameObjectWithTag(Constants.TAG_PLAYER).GetComponent<Movement>();

    static PathfindingNode Tile(int tile)
    {
        return GameObject.Find("/Cube Holder/Cube/Top/Terrain/Face/Tile " + tile).GetComponentInChildren<PathfindingNode>();
    }

    static void WalkTo(int tile)
    {
        GameScenes.Tap(Tile(tile).transform.parent.parent.Find("TouchColliders/Collider").position);
        // Waits until the player is on the tile, has no moves left in its queue and no lock is
        // held, so any cube action set off by arriving has finished.
        Assert.True(RunUntil(() => Player.CurrentNode == Tile(tile) && Player.MoveNodeList.Count == 0 && !ElterenUtil.GetLockController().IsLocked));
        UnityHost.Frames(60);
    }

    static Transform Mover => GameObject.Find("Mover").transform;

    /// <summary>
    /// The test reads rotation on the first child, as it also does for Mover's first child.
    /// </summary>
    static Transform Spinner => GameObject.Find("Spinner").transform.GetChild(0);

    static SwitchInteractable Switch => Object.FindObjectOfType<SwitchInteractable>();

    [Fact]
    public void J23_ContinueRestoresTheLevelAtItsCheckpointThenLoadsTheNextLevel()
    {
        MenuScenes.RegisterMainMenu();
        Play("SaveLevel");
        WalkTo(1);
        // Drags one unit to the right across the Spinner and releases it; the test expects a 90
        // degree turn.
        LevelPlayScenes.Drag(Spinner.position, Spinner.position + Vector3.right, 300f);
        LevelPlayScenes.Release();
        UnityHost.Frames(60);
        // Tile 1 has already fired the switch, so the checkpoint on tile 2 saves a moved and
        // turned Mover and a spun Spinner.
        WalkTo(2);
        Quaternion spun = Spinner.localRotation;
        Quaternion turned = Mover.GetChild(0).localRotation;
        Assert.Equal(90f, Quaternion.Angle(spun, Quaternion.identity), 1);
        Assert.Equal(new Vector3(0f, 0f, 12f), Mover.position);

        ContinueFromTheMainMenu();

        Assert.True(Switch.IsActivated);
        Assert.Equal(new Vector3(0f, 0f, 12f), Mover.position);
        Assert.Equal(0f, Quaternion.Angle(turned, Mover.GetChild(0).localRotation), 1);
        Assert.Equal(0f, Quaternion.Angle(spun, Spinner.localRotation), 1);
        Assert.False(Object.FindObjectOfType<SessionCheckpointGlow>().isReady);
        Assert.Equal(Tile(2), Player.CurrentNode);

        // Tile 3 holds the Beacon, so this finishes the level, and the next Continue opens
        // NextLevel.
        WalkTo(3);
        Assert.True(PlayerGameState.IsLevelUnlocked("SaveLevel"));
        ContinueFromTheMainMenu();
        Assert.Equal("NextLevel", LevelName);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void WhatHappensAfterTheCheckpointIsNotRestored()
    {
        // The checkpoint is on tile 1 and the switch on tile 2, so walking to tile 2 saves the
        // level first and fires the switch after that.
        Register("LateSwitchLevel", 2, 1);
        Play("LateSwitchLevel");
        WalkTo(2);
        Assert.True(Switch.IsActivated);

        Continue();
        // The restore brings back the tile 1 save, so the switch is off, Mover is back at z 8 and
        // the player is on tile 1.
        Assert.False(Switch.IsActivated);
        Assert.Equal(new Vector3(0f, 0f, 8f), Mover.position);
        Assert.Equal(Tile(1), Player.CurrentNode);
    }

    [Fact]
    public void ASaveFromAnotherBuildIsNotRestored()
    {
        Play("SaveLevel");
        WalkTo(2);
        // Marks the save as made by the previous build number, so Continue must start the level
        // fresh, with the player on tile 0.
        PlayerGameState.Save_BuildVersion = VersionBuild.build - 1;

        Continue();
        Assert.False(Switch.IsActivated);
        Assert.Equal(Tile(0), Player.CurrentNode);
    }

    [Fact]
    public void FinishingClearsTheSaveSoTheNextLevelStartsFresh()
    {
        Play("SaveLevel");
        WalkTo(2);
        WalkTo(3);
        Assert.Equal("NextLevel", PlayerGameState.CurrentLevel);

        Continue();
        Assert.Equal("NextLevel", LevelName);
        Assert.False(Switch.IsActivated);
        Assert.Equal(Tile(0), Player.CurrentNode);
    }
}
