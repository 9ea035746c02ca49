/*
 * Builds small levels through LevelPlayScenes.Load, whose callback adds cubes, extra faces,
 * switches, keys, locks and portals around the row of tiles. The tests then drive them with taps,
 * holds and drags, and run frames with RunUntil until the player or a cube settles. The asserts
 * read Movement's MoveNodeList and CurrentNode, each CubeRotationControl's rotation, IsBusy and
 * turn counts, the global lock controller, the world-up transform and gravity. Locals captured by
 * the callback are filled only while Load builds the scene, so they are read after it returns.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelPlayScenes;
using static CubeRotationControl;

/// <summary>
/// Level play (J11 to J16): walking by taps, turning cubes, faces and world flips, switches, keys and portals, each
/// in a level loaded through SceneLoader and driven by taps, swipes and walking into triggers.
/// </summary>
public class LevelPlayTests : TestWorld
{
    /// <summary>
    /// The touch feedback colour: white after a tap on a reachable node and red after a refused one
    /// in these tests.
    /// </summary>
    static Color TouchParticleColour()
    {
        return GameObject.Find("TouchParticles").GetComponent<ParticleSystemRenderer>().material.color;
    }

    /// <summary>
    /// Sounds are matched by clip name, and the list builds up over a test unless the test clears
    /// it.
    /// </summary>
    static bool Played(string sound)
    {
        return UnityHost.PlayedSounds.Any(clip => clip.name == sound);
    }

    /// <summary>Vector equality as Unity's == has it (within 1e-5).</summary>
    static void Same(Vector3 expected, Vector3 actual)
    {
        // Unity's Vector3 == allows a small tolerance, so positions reached by movement match
        // without exact float equality.
        Assert.True(expected == actual, "expected " + expected + ", got " + actual);
    }

    /// <summary>A row of three tiles across the middle of a face.</summary>
    static readonly Vector2[] Row3 = { new Vector2(-2f, 0f), Vector2.zero, new Vector2(2f, 0f) };

    /// <summary>
    /// Angle in degrees, 0 to 180, between a saved rotation and the cube's current one.
    /// </summary>
    static float TurnedBy(CubeRotationControl cube, Quaternion from)
    {
        return Quaternion.Angle(from, cube.transform.rotation);
    }

    [Fact]
    public void J11_TapOnReachableNodeWalksThePlayerThere()
    {
        PathfindingNode[] row = null;
        PathfindingNode island = null;
        // The island cube sits at z = 8 with no tiles joining it to the row, so its node can't be
        // reached.
        Load(4, nodes => { row = nodes; island = Cube(new Vector3(0f, 0f, 8f), 1, RotationAllowed.None)[0]; });
        Movement player = Player();

        GameScenes.Tap(row[3].transform.position);
        // MoveNodeList holds the path target first and leaves out the start: from row[0] to row[3]
        // it lists 3, 2, 1.
        Assert.Equal(new[] { row[3], row[2], row[1] }, player.MoveNodeList);
        Assert.Equal(Color.white, TouchParticleColour());
        Assert.True(Played("touch"));
        Assert.True(RunUntil(() => !player.FollowingPath()));
        Assert.Equal(row[3], player.CurrentNode);
        Same(row[3].transform.position, player.transform.position);

        // A tap on an unreachable node leaves the path empty and turns the touch particles red.
        GameScenes.Tap(island.transform.position);
        Assert.Empty(player.MoveNodeList);
        Assert.Equal(Color.red, TouchParticleColour());
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void AStarTakesTheShortestWayRoundAGap()
    {
        PathfindingNode[] u = null;
        // The grandparent of the Pathfinding object is the face (Node under Pathfinding under
        // Tile), so the six extra tiles share the row's face and form a U from (0,2) round to
        // (4,0).
        Load(1, nodes => u = Tiles(nodes[0].transform.parent.parent.parent,
            new Vector2(0f, 2f), new Vector2(0f, 4f), new Vector2(2f, 4f), new Vector2(4f, 4f), new Vector2(4f, 2f), new Vector2(4f, 0f)));
        Movement player = Player();

        GameScenes.Tap(u[5].transform.position);
        // The path cuts the corners at u[1] (0,4) and u[3] (4,4), stepping diagonally between
        // tiles 2 apart on both axes.
        Assert.Equal(new[] { u[5], u[4], u[2], u[0] }, player.MoveNodeList);
        Assert.True(RunUntil(() => !player.FollowingPath()));
        Same(u[5].transform.position, player.transform.position);
    }

    [Fact]
    public void J12_HoldSpinsAndSwipeTurnsACubeByNinetyDegrees()
    {
        PathfindingNode[] other = null;
        // A three-tile cube at z = 6 that may turn every way; the holds and drags act on other[1].
        Load(2, nodes => other = Cube(new Vector3(0f, 0f, 6f), 3, RotationAllowed.All));
        CubeRotationControl cube = other[1].GetCubeRotationControl();
        int completed = 0;
        // Counts OnRotationCompleted, so the totals below show one event for each finished turn.
        cube.OnRotationCompleted += () => completed++;
        Quaternion start = cube.transform.rotation;
        Vector3 middle = other[1].transform.position;

        // 0.8 seconds is 48 frames of hold on the tile, which spins the cube a quarter turn about
        // world up.
        Hold(middle, 0.8f);
        Release();
        Assert.True(RunUntil(() => !cube.IsBusy));
        // AngleAxis(90, up) * start applies the quarter turn in world space; the check allows 0.1
        // degrees.
        Assert.True(Quaternion.Angle(Quaternion.AngleAxis(90f, Vector3.up) * start, cube.transform.rotation) < 0.1f);
        Assert.Equal(1, completed);

        Quaternion spun = cube.transform.rotation;
        // 300 pixels toward the screen point of a spot 10 units right, in ten 30-pixel steps,
        // turns the cube a quarter turn about Vector3.back.
        Drag(middle, middle + Vector3.right * 10f, 300f);
        Release();
        Assert.True(RunUntil(() => !cube.IsBusy));
        Assert.True(Quaternion.Angle(Quaternion.AngleAxis(90f, Vector3.back) * spun, cube.transform.rotation) < 0.1f);
        Assert.Equal(2, completed);
        // Both the spin and the swipe count in CompletedCubeRotations.
        Assert.Equal(2, cube.CompletedCubeRotations);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void SwipeUnderTwentyDegreesTurnsTheCubeBack()
    {
        PathfindingNode[] other = null;
        Load(2, nodes => other = Cube(new Vector3(0f, 0f, 6f), 3, RotationAllowed.All));
        CubeRotationControl cube = other[1].GetCubeRotationControl();
        Quaternion start = cube.transform.rotation;
        Vector3 middle = other[1].transform.position;

        // 60 pixels in ten 6-pixel steps turns the cube only between 5 and 20 degrees while the
        // finger is down.
        Drag(middle, middle + Vector3.right * 10f, 60f);
        Assert.InRange(TurnedBy(cube, start), 5f, 20f);
        // After release, the short turn springs back to the start and no rotation is counted.
        Release();
        Assert.True(RunUntil(() => !cube.IsBusy));
        Assert.True(TurnedBy(cube, start) < 0.1f);
        Assert.Equal(0, cube.CompletedCubeRotations);
    }

    [Fact]
    public void LockedCubeAndCubeCarryingThePlayerShakeInsteadOfTurning()
    {
        PathfindingNode[] row = null;
        PathfindingNode[] other = null;
        Load(2, nodes =>
        {
            row = nodes;
            // The player's own cube is allowed to turn, so only carrying the player can stop it.
            nodes[0].GetCubeRotationControl().rotationAllowed = RotationAllowed.All;
            other = Cube(new Vector3(0f, 0f, 6f), 3, RotationAllowed.All);
            // The broker locks the other cube at the start, addressing it through the cube's
            // parent holder.
            var broker = GameScenes.Make("Lock", null, typeof(CubeActionBroker)).GetComponent<CubeActionBroker>();
            broker.targetCubeGameObjects = new[] { other[0].GetCubeRotationControl().transform.parent.gameObject };
            broker.startAction = CubeActionBroker.LockActions.Lock;
        });

        // The same drag on the locked cube, then on the cube under the player; both must shake
        // rather than turn.
        foreach (PathfindingNode node in new[] { other[1], row[1] })
        {
            CubeRotationControl cube = node.GetCubeRotationControl();
            Quaternion start = cube.transform.rotation;
            // Cleared so the cubeLocked2 sound found must come from this drag.
            UnityHost.PlayedSounds.Clear();
            Drag(node.transform.position, node.transform.position + Vector3.right * 10f, 300f);
            Assert.True(Played("cubeLocked2"));
            // The shake moves the cube off its local origin while the finger is down; after
            // release it settles back to zero without turning.
            Assert.True(cube.transform.localPosition != Vector3.zero);
            Release();
            Assert.True(RunUntil(() => !cube.IsBusy));
            Same(Vector3.zero, cube.transform.localPosition);
            Assert.True(TurnedBy(cube, start) < 0.1f);
        }
    }

    [Fact]
    public void J13_CrossingToAFaceWithAnotherUpFlipsTheWorldAndFlattensTheOldFace()
    {
        PathfindingNode[] top = null;
        PathfindingNode[] front = null;
        Load(3, nodes =>
        {
            top = nodes;
            // The front face sits at Vector3.back from the cube's centre without rotation, its
            // tiles laid out as Row3.
            front = Face(nodes[0].GetCubeRotationControl(), Vector3.back, Vector3.zero, Row3);
            // Ramp edges on top[2] and front[2] join the two faces.
            top[2].rampEdge = front[2].rampEdge = true;
            front[0].GetParentFaceFader().attractor = Player().transform;
        });
        FaceFader topFace = top[0].GetParentFaceFader();
        Assert.True(topFace.IsFaceUp);
        Same(Vector3.one, topFace.transform.localScale);

        GameScenes.Tap(front[1].transform.position);
        // From top[0] the path runs top[1], top[2], over the ramp to front[2], then front[1],
        // listed target first.
        Assert.Equal(new[] { front[1], front[2], top[2], top[1] }, Player().MoveNodeList);
        Assert.True(RunUntil(() => !Player().FollowingPath()));
        Assert.Equal(front[1], Player().CurrentNode);
        // After the crossing, world up is back and gravity points forward at 9.81, opposite to up,
        // so the front face is now the floor.
        Same(Vector3.back, CameraManager.GetWorldUpTransform().up);
        Same(Vector3.forward * 9.81f, Physics.gravity);
        Assert.True(front[1].GetParentFaceFader().IsFaceUp);
        Assert.False(topFace.IsFaceUp);
        // The old top face shrinks to CUBE_MESH_FADER_SCALE_MIN within a second.
        Assert.True(RunUntil(() => topFace.transform.localScale == Constants.CUBE_MESH_FADER_SCALE_MIN, 1f));
    }

    [Fact]
    public void J14_StepOnSwitchTurnsItsCubeUnderTheFocusWindowAndLightsTheHintLeds()
    {
        // Hints are enabled for the LED check below.
        PlayerGameState.HintsEnabled = true;
        PathfindingNode[] row = null;
        CubeRotationControl cube = null;
        SwitchInteractable step = null;
        GameObject[] leds = null;
        Load(3, nodes =>
        {
            row = nodes;
            cube = Cube(new Vector3(0f, 0f, 6f), 3, RotationAllowed.None)[0].GetCubeRotationControl();
            // An 8-unit trigger zone round the target cube, with its Camera Target at the cube,
            // under the cube manager.
            var zone = GameScenes.Make("Camera Zone", GameObject.Find(Constants.GAMEOBJECT_CUBE_MANAGER).transform, typeof(BoxCollider), typeof(CameraPositioner));
            zone.GetComponent<BoxCollider>().isTrigger = true;
            zone.GetComponent<BoxCollider>().size = Vector3.one * 8f;
            zone.transform.position = cube.transform.position;
            GameScenes.Make("Camera Target", zone.transform).transform.position = cube.transform.position;

            // The switch sits on the row's middle tile, so the tap on it walks the player onto it.
            GameObject switchObject = OnTile("Switch", nodes[1], typeof(CubeActionBroker), typeof(SwitchInteractable));
            step = switchObject.GetComponent<SwitchInteractable>();
            step.switchColor = Colour(Color.green);
            var broker = switchObject.GetComponent<CubeActionBroker>();
            broker.targetCubeGameObjects = new[] { cube.transform.parent.gameObject };
            // RotationType.Up is expected as a quarter turn about world right, and the focus
            // camera is aimed at the same cube.
            broker.activateRotation = RotationType.Up;
            broker.focusTarget = cube.gameObject;

            // The hint panel: a surface of its own on the top, its LEDs under the indicator controller
            var panel = GameScenes.Make(Constants.GAMEOBJECT_OBJECT, nodes[0].GetParentSurfaceTransform().parent, typeof(FaceFader));
            panel.tag = Constants.TAG_CUBE_FACE;
            var indicators = GameScenes.Make("Indicators", panel.transform, typeof(SwitchIndicatorController)).GetComponent<SwitchIndicatorController>();
            indicators.switchList = new System.Collections.Generic.List<SwitchEventBase> { step };
            // Four LEDs under the indicator controller, all expected to take the switch's green.
            leds = Enumerable.Range(0, 4).Select(i => GameScenes.Make("LED", indicators.transform, typeof(MeshRenderer), typeof(SwitchIndicator))).ToArray();
        });
        FocusCamera focus = GameObject.Find(Constants.GAMEOBJECT_CAMERA_FOCUS).GetComponent<FocusCamera>();
        Quaternion start = cube.transform.rotation;

        GameScenes.Tap(row[1].transform.position);
        // The dot product above 0.98 means the focus camera looks less than about 11.5 degrees
        // away from the cube.
        Assert.True(RunUntil(() => focus.IsFocusReady));
        Assert.True(step.IsActivated);
        GameObject window = GameObject.Find("Focus Window");
        Assert.Equal(1f, window.GetComponent<CanvasGroup>().alpha);
        Assert.True(Vector3.Dot(focus.transform.forward, (cube.transform.position - focus.transform.position).normalized) > 0.98f);
        // TurnedBy > 1 stops this wait from passing before the turn has begun, since the cube
        // isn't busy then either.
        Assert.True(RunUntil(() => !cube.IsBusy && TurnedBy(cube, start) > 1f));
        Assert.True(Quaternion.Angle(Quaternion.AngleAxis(90f, Vector3.right) * start, cube.transform.rotation) < 0.1f);
        var block = new MaterialPropertyBlock();
        // Colours are read from each renderer's property block under _TeamColor, reusing one
        // block.
        Assert.True(RunUntil(() => leds.All(led =>
        {
            led.GetComponent<MeshRenderer>().GetPropertyBlock(block);
            return block.GetColor("_TeamColor") == Color.green;
        }), 2f));

        // Clicking the window clears the focus: the window hides, the input lock lifts and the
        // player ends on row[1].
        window.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(RunUntil(() => !window.activeSelf));
        Assert.True(RunUntil(() => !ElterenUtil.GetLockController().IsLocked));
        Assert.True(RunUntil(() => !Player().FollowingPath()));
        Same(row[1].transform.position, Player().transform.position);
        // World up is unchanged, since the switch is on the same face as the row.
        Same(Vector3.up, CameraManager.GetWorldUpTransform().up);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J14_SpinAndFaceSwitchesThroughAMultiSwitchMoveAndUnlockACube()
    {
        PathfindingNode[] spinner = null;
        CubeRotationControl target = null;
        SpinSwitch spin = null;
        MultiSwitchMonitor multi = null;
        Load(2, nodes =>
        {
            spinner = Cube(new Vector3(0f, 0f, 6f), 3, RotationAllowed.Spin);
            // The spinner may only spin, about its up axis.
            spinner[0].GetCubeRotationControl().spinAxis = SpinAxis.Up;
            target = Cube(new Vector3(8f, 0f, 6f), 1, RotationAllowed.All)[0].GetCubeRotationControl();
            GameObject targetHolder = target.transform.parent.gameObject;

            var spinObject = GameScenes.Make("Spin Switch", spinner[0].GetParentSurfaceTransform(), typeof(Animator), typeof(CubeActionBroker), typeof(SpinSwitch));
            spinObject.transform.position = spinner[0].transform.position;
            GameScenes.Make("Gem", spinObject.transform, typeof(MeshRenderer)).tag = Constants.TAG_GEM;
            spin = spinObject.GetComponent<SpinSwitch>();
            spin.particlePrefab = GameScenes.Make("Switch Particles", null, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            var mover = spinObject.GetComponent<CubeActionBroker>();
            mover.targetCubeGameObjects = new[] { targetHolder };
            // The move steps add up: 2 right, then 2 up, gives the offset (2, 2, 0) checked on the
            // target's holder.
            mover.moveSequence = new[] { Vector3.right * 2f, Vector3.up * 2f };

            // The face switch on the spinner's top surface is already active after the load; the
            // multi-switch also waits for the spin switch.
            var face = GameScenes.Make("Face Switch", spinner[0].GetParentSurfaceTransform(), typeof(ActiveFaceSwitch));
            var monitor = GameScenes.Make("Multi Switch", null, typeof(CubeActionBroker), typeof(MultiSwitchMonitor));
            multi = monitor.GetComponent<MultiSwitchMonitor>();
            multi.switches = new SwitchEventBase[] { spin, face.GetComponent<ActiveFaceSwitch>() };
            var broker = monitor.GetComponent<CubeActionBroker>();
            broker.targetCubeGameObjects = new[] { targetHolder };
            // The target is locked at the start and unlocked only when every listed switch is
            // active.
            broker.startAction = CubeActionBroker.LockActions.Lock;
            broker.activateAction = CubeActionBroker.LockActions.Unlock;
        });
        Assert.True(multi.switches[1].IsActivated);
        Assert.False(multi.IsActivated);
        Assert.True(target.RotationLocked);
        Vector3 start = target.transform.parent.localPosition;

        // The hold on the spinner spins it, which sets off the spin switch and so completes the
        // multi-switch.
        Hold(spinner[1].transform.position, 0.8f);
        Release();
        Assert.True(RunUntil(() => spin.IsActivated && multi.IsActivated));
        Assert.True(RunUntil(() => !target.IsBusy && !ElterenUtil.GetLockController().IsLocked));
        Same(start + new Vector3(2f, 2f, 0f), target.transform.parent.localPosition);
        Assert.False(target.RotationLocked);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J14_BrokerWithoutAFocusCameraLetsGoOfTheLockAndAOneUseMultiSwitchStaysOn()
    {
        PathfindingNode[] row = null;
        CubeRotationControl cube = null;
        MultiSwitchMonitor multi = null;
        Load(3, nodes =>
        {
            // Removed while the level is being built, so the switch's broker has a focusTarget but
            // no focus camera to use.
            Object.DestroyImmediate(GameObject.Find(Constants.GAMEOBJECT_CAMERA_FOCUS));
            row = nodes;
            cube = Cube(new Vector3(0f, 0f, 6f), 1, RotationAllowed.None)[0].GetCubeRotationControl();
            GameObject[] targets = { cube.transform.parent.gameObject };
            GameObject switchObject = OnTile("Switch", nodes[1], typeof(CubeActionBroker), typeof(SwitchInteractable));
            switchObject.GetComponent<CubeActionBroker>().targetCubeGameObjects = targets;
            switchObject.GetComponent<CubeActionBroker>().focusTarget = cube.gameObject;
            var monitor = GameScenes.Make("Multi Switch", null, typeof(CubeActionBroker), typeof(MultiSwitchMonitor));
            multi = monitor.GetComponent<MultiSwitchMonitor>();
            // With isOneUse the monitor stays on, so leaving the switch doesn't run
            // deactivateRotation.
            multi.isOneUse = true;
            multi.switches = new SwitchEventBase[] { switchObject.GetComponent<SwitchInteractable>() };
            var broker = monitor.GetComponent<CubeActionBroker>();
            broker.targetCubeGameObjects = targets;
            broker.activateRotation = RotationType.Up;
            broker.deactivateRotation = RotationType.Down;
        });
        Quaternion start = cube.transform.rotation;

        // Over the switch and off it again: the cube turns once and stays turned
        GameScenes.Tap(row[2].transform.position);
        // Tapping row[2] walks across the switch on row[1] and off it again.
        Assert.True(RunUntil(() => Player().CurrentNode == row[2] && !Player().FollowingPath()));
        Assert.True(RunUntil(() => !cube.IsBusy && !ElterenUtil.GetLockController().IsLocked));
        Assert.True(multi.IsActivated);
        Assert.True(Quaternion.Angle(Quaternion.AngleAxis(90f, Vector3.right) * start, cube.transform.rotation) < 0.1f);
        Assert.Empty(UnityHost.Exceptions);
    }

    /// <summary>
    /// A level of five tiles: a key on the second (of the lock's colour asset, or a blue one), a red lock on the third
    /// whose PathBlocker holds the fourth node; the player carries a key inventory and its HUD icon shows keys.
    /// </summary>
    static PathfindingNode[] LoadKeyAndLock(bool matchingKey, out LockedObject lockedObject)
    {
        // Locals for the callback, since an out parameter can't be used inside a lambda.
        PathfindingNode[] row = null;
        LockedObject locked = null;
        Load(5, nodes =>
        {
            row = nodes;
            GameObject player = Player().gameObject;
            player.AddComponent<PlayerKeyInventory>();
            player.GetComponent<PlayerIcon>().keyIconPrefab = GameScenes.Make("Key Icon", null, typeof(RectTransform), typeof(UnityEngine.UI.Image));
            SwitchColor red = Colour(Color.red);
            ObjectKey key = OnTile("Key", nodes[1], typeof(ObjectKey)).GetComponent<ObjectKey>();
            key.KeyColor = matchingKey ? red : Colour(new Color(0f, 0f, 1f));
            key.keyIcon = Resources.Load<Sprite>("Sprites/Key");
            GameObject lockObject = OnTile("Lock", nodes[2], typeof(LockedObject), typeof(PathBlocker));
            locked = lockObject.GetComponent<LockedObject>();
            locked.KeyColor = red;
            // blockedNode makes the lock hold row[3], which the node reports through BlockedBy.
            lockObject.GetComponent<PathBlocker>().blockedNode = nodes[3];
        });
        lockedObject = locked;
        return row;
    }

    [Fact]
    public void J15_KeyTakenOnTheWayOpensItsLockWhichFreesTheBlockedNode()
    {
        LockedObject locked;
        PathfindingNode[] row = LoadKeyAndLock(true, out locked);
        Movement player = Player();
        PlayerKeyInventory inventory = player.GetComponent<PlayerKeyInventory>();
        Transform hudKeys = player.GetComponent<PlayerIcon>().PlayerIconGO.transform.Find("Images/Keys");
        // Before the key is taken, the lock holds row[3].
        Assert.Equal(locked.transform, row[3].BlockedBy);

        // Stepping onto row[1] picks up the key: the key object is destroyed, and one icon with
        // the Key sprite shows in the HUD.
        GameScenes.Tap(row[1].transform.position);
        Assert.True(RunUntil(() => !player.FollowingPath()));
        Assert.True(inventory.HasKey(locked.KeyColor));
        Assert.Null(GameObject.Find("Key"));
        Assert.True(player.GetComponent<PlayerIcon>().PlayerIconGO.activeSelf);
        Assert.Equal(1, hudKeys.childCount);
        Assert.Equal("Key", hudKeys.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite.name);

        // The path to row[4] runs through the lock. Passing opens it, uses up the key and clears
        // the icon.
        GameScenes.Tap(row[4].transform.position);
        Assert.True(RunUntil(() => !player.FollowingPath()));
        Assert.Equal(row[4], player.CurrentNode);
        Assert.False(locked.Locked);
        Assert.False(inventory.HasKey(locked.KeyColor));
        Assert.Equal(0, hudKeys.childCount);
    }

    [Fact]
    public void LockThatChainsItsActionsAndGoesWhenOpenedFreesTheNodeAndTheInput()
    {
        LockedObject locked;
        PathfindingNode[] row = LoadKeyAndLock(true, out locked);
        // Both settings are set by reflection before play: the lock chains its actions and
        // destroys itself once opened.
        GameScenes.SetField(locked, "chainActions", true);
        GameScenes.SetField(locked, "destroyOnUnlock", true);
        Movement player = Player();

        GameScenes.Tap(row[1].transform.position);
        Assert.True(RunUntil(() => !player.FollowingPath()));
        GameScenes.Tap(row[4].transform.position);
        Assert.True(RunUntil(() => !player.FollowingPath()));
        Assert.Equal(row[4], player.CurrentNode);
        Assert.Null(GameObject.Find("Lock"));
        // The input lock is released after the chained unlock.
        Assert.False(ElterenUtil.GetLockController().IsLocked);
    }

    [Fact]
    public void KeyOfAnotherColourLeavesTheLockShutAndItsBlockedNodeRefused()
    {
        LockedObject locked;
        PathfindingNode[] row = LoadKeyAndLock(false, out locked);
        Movement player = Player();
        CubeRotationControl cube = row[0].GetCubeRotationControl();

        // With the wrong key, the walk toward the lock ends with the cube shaking off its local
        // origin.
        GameScenes.Tap(row[2].transform.position);
        Assert.True(RunUntil(() => cube.transform.localPosition != Vector3.zero));
        Assert.True(RunUntil(() => !player.FollowingPath()));
        Assert.True(locked.Locked);
        Assert.Equal(locked.transform, row[3].BlockedBy);
        // The blue key stays in the inventory and its icon stays in the HUD, but HasKey for the
        // red colour is false.
        Assert.False(player.GetComponent<PlayerKeyInventory>().HasKey(locked.KeyColor));
        Assert.Equal(1, player.GetComponent<PlayerIcon>().PlayerIconGO.transform.Find("Images/Keys").childCount);

        // The blocked node still refuses the path, and the tap turns the particles red.
        GameScenes.Tap(row[3].transform.position);
        Assert.Empty(player.MoveNodeList);
        Assert.Equal(Color.red, TouchParticleColour());
    }

    [Fact]
    public void J16_WalkingIntoAPortalTakesThePlayerToTheOtherPortalsNodeAndUp()
    {
        PathfindingNode[] row = null;
        PathfindingNode[] front = null;
        GameObject blocker = null;
        Load(4, nodes =>
        {
            row = nodes;
            OnTile("Portal A", nodes[3], typeof(Portal));
            CubeRotationControl other = Cube(new Vector3(0f, 0f, 8f), 3, RotationAllowed.None)[0].GetCubeRotationControl();
            front = Face(other, Vector3.back, Vector3.zero, Row3);
            GameObject portalB = OnTile("Portal B", front[0], typeof(Portal));
            // Portal B is moved one unit left and turned to face right, with back as its up.
            portalB.transform.position += Vector3.left;
            portalB.transform.rotation = Quaternion.LookRotation(Vector3.right, Vector3.back);
            GameObject.Find("Portal A").GetComponent<Portal>().destination = portalB.GetComponent<Portal>();
            // A cube resting on portal B's face makes it inactive
            blocker = GameScenes.Make("Blocker", null, typeof(BoxCollider));
            // The blocker exists until it is destroyed further down, so the first walk onto portal
            // A must not teleport.
            blocker.layer = Constants.LAYER_ID_UI;
            blocker.transform.position = portalB.transform.position + Vector3.back * 4f;
        });
        Movement player = Player();
        CubeRotationControl cube = row[0].GetCubeRotationControl();

        GameScenes.Tap(row[3].transform.position);
        // With portal B blocked, the walk onto row[3] ends in a shake of the cube and no teleport.
        Assert.True(RunUntil(() => cube.transform.localPosition != Vector3.zero));
        Assert.True(RunUntil(() => !player.FollowingPath() && !cube.IsBusy));
        Assert.Equal(row[3], player.CurrentNode);
        Assert.False(Played("portalTeleport"));

        // Destroy takes effect at the end of the frame. Stepping off to row[2] and back onto
        // row[3] enters portal A's trigger again.
        Object.Destroy(blocker);
        GameScenes.Tap(row[2].transform.position);
        Assert.True(RunUntil(() => !player.FollowingPath()));
        GameScenes.Tap(row[3].transform.position);
        // The teleport puts the player on front[1], beside portal B's node, and flips world up to
        // back with gravity forward.
        Assert.True(RunUntil(() => player.CurrentNode == front[1]));
        Assert.True(Played("portalTeleport"));
        Same(front[1].transform.position, player.transform.position);
        Same(Vector3.back, CameraManager.GetWorldUpTransform().up);
        Same(Vector3.forward * 9.81f, Physics.gravity);
        Assert.True(RunUntil(() => front[1].GetParentFaceFader().IsFaceUp, 1f));
        Assert.Empty(UnityHost.Exceptions);
    }
}
