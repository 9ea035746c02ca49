using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameScenes;
using static LevelActorsScenes;

/// <summary>
/// J17-J20 and J30: several characters, non-player characters, the camera, the slide puzzle and the level's effects,
/// each played in a level loaded through SceneLoader and driven by taps, walks into triggers and frames.
/// </summary>
public class LevelActorsTests : TestWorld
{
    [Fact]
    public void J17_CharactersJoinAndLeaveAndATappedIconMakesItsCharacterActive()
    {
        GameObject prince = null;
        PlayLevel(6, () =>
        {
            prince = Character("Prince", Row(5));
            GameObject.Find("Cube Manager").GetComponent<PlayerManager>().playerGameObjects = new[] { GameObject.Find("Player"), prince };
            var join = Zone<CharacterTrigger>(Row(2));
            join.playerCharacters = new[] { prince };
            join.pathfindingNodes = new[] { Row(4) };
            var leave = Zone<CharacterTrigger>(Row(3));
            leave.triggerType = CharacterTrigger.TriggerType.Deactivate;
            leave.playerCharacters = new[] { prince };
        });
        var manager = GameObject.Find("Cube Manager").GetComponent<PlayerManager>();
        GameObject princess = GameObject.Find("Player");
        GameObject princessIcon = princess.GetComponent<PlayerIcon>().PlayerIconGO, princeIcon = prince.GetComponent<PlayerIcon>().PlayerIconGO;
        Assert.False(princessIcon.activeSelf || princeIcon.activeSelf);

        // The princess walks into the join trigger: both icons slide in and the prince walks to his node
        TapTile(Row(2));
        Assert.True(RunUntil(() => prince.GetComponent<Movement>().CurrentNode == Row(4)));
        UnityHost.Frames(60);
        Assert.True(princessIcon.activeSelf && princeIcon.activeSelf);
        Assert.Equal(0f, princeIcon.transform.GetChild(0).localPosition.x);

        // Tapping the prince's icon makes him the active one (a second tap within 2 s is ignored): he takes the taps and
        // the camera follows him
        princeIcon.GetComponent<Button>().onClick.Invoke();
        UnityHost.Frames(2);
        princessIcon.GetComponent<Button>().onClick.Invoke();
        UnityHost.Frames(2);
        Assert.Same(prince, manager.GetActivePlayer());
        Assert.True(prince.GetComponent<InputManagerV2>().IsActivePlayer);
        Assert.False(princess.GetComponent<InputManagerV2>().IsActivePlayer);
        Assert.Same(prince.transform, DIGUtil.GetCameraManager().ActiveTransform);

        // He walks into the leave trigger: the icons slide out and the princess is the active one again
        TapTile(Row(3));
        Assert.True(RunUntil(() => prince.GetComponent<Movement>().CurrentNode == Row(3)));
        UnityHost.Frames(60);
        Assert.False(princessIcon.activeSelf || princeIcon.activeSelf);
        Assert.Equal(-128f, princeIcon.transform.GetChild(0).localPosition.x);
        Assert.Same(princess, manager.GetActivePlayer());
        Assert.True(princess.GetComponent<InputManagerV2>().IsActivePlayer);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J17_ACharacterWhoLeavesAndJoinsAgainAtOnceKeepsTheIconsShown()
    {
        GameObject prince = null;
        PlayLevel(6, () =>
        {
            prince = Character("Prince", Row(5));
            GameObject.Find("Cube Manager").GetComponent<PlayerManager>().playerGameObjects = new[] { GameObject.Find("Player"), prince };
            var leave = Zone<CharacterTrigger>(Row(3));
            leave.triggerType = CharacterTrigger.TriggerType.Deactivate;
            Zone<CharacterTrigger>(Row(2)).playerCharacters = leave.playerCharacters = Zone<CharacterTrigger>(Row(4)).playerCharacters = new[] { prince };
        });
        GameObject princessIcon = GameObject.Find("Player").GetComponent<PlayerIcon>().PlayerIconGO, princeIcon = prince.GetComponent<PlayerIcon>().PlayerIconGO;

        // The princess walks through join, leave and join triggers, one tile each: the icons slide out and back in
        WalkTo(GameObject.Find("Player").transform, Row(4));
        Assert.True(princessIcon.activeSelf && princeIcon.activeSelf);
        Assert.Equal(0f, princeIcon.transform.GetChild(0).localPosition.x);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J18_NonPlayerCharactersWalkTheirRoutesAndTheKingSwoops()
    {
        PathfindingNode[] a = null, b = null, c = null, d = null, e = null;
        Movement actor = null, statue = null, chaser = null, diverter = null;
        PathBlocker blocker = null;
        MirageActor mirage = null;
        CubeRotationControl target = null;
        Transform griffon = null;
        PlayLevel(6, () =>
        {
            // An actor going to and fro and a statue going straight ahead, each on its own cube
            a = Island("Actor Island", new Vector3(0f, 0f, 8f), 4);
            actor = Walker("Actor", a[0], typeof(Actor)).GetComponent<Movement>();
            SetField(actor.GetComponent<Actor>(), "startWaypoint", Waypoint(a[0]));
            SetField(actor.GetComponent<Actor>(), "endWaypoint", Waypoint(a[3]));
            b = Island("Statue Island", new Vector3(0f, 0f, 12f), 4);
            statue = Walker("Statue", b[0], typeof(ActorStatue)).GetComponent<Movement>();
            statue.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            SetField(statue.GetComponent<ActorStatue>(), "targetWaypoint", Waypoint(b[3]));

            // An actor whose start waypoint is blocked once it has left it goes on from its divert waypoint to its end one
            e = Island("Divert Island", new Vector3(0f, 0f, 24f), 4);
            diverter = Walker("Diverter", e[0], typeof(Actor)).GetComponent<Movement>();
            SetField(diverter.GetComponent<Actor>(), "startWaypoint", Waypoint(e[0]));
            SetField(diverter.GetComponent<Actor>(), "divertWaypoint", Waypoint(e[2]));
            SetField(diverter.GetComponent<Actor>(), "endWaypoint", Waypoint(e[3]));
            Part<PathBlocker>("Start Blocker", null).blockedNode = e[0];

            // A chaser sent off by the player entering its zone on tile 2, toward a waypoint a blocker holds until cleared
            c = Island("Chase Island", new Vector3(0f, 0f, 16f), 4);
            chaser = Walker("Chaser", c[0], typeof(ChasingActor)).GetComponent<Movement>();
            var chase = Zone<ChaseTrigger>(Row(2));
            SetField(chase, "targetWaypoint", Waypoint(c[3]));
            SetField(chaser.GetComponent<ChasingActor>(), "triggers", new[] { chase });
            blocker = Part<PathBlocker>("Blocker", null);
            blocker.blockedNode = c[3];

            // A mirage shown from tile 1 that walks off when the player reaches tile 3, then leaves a keeper behind
            d = Island("Mirage Island", new Vector3(0f, 0f, 20f), 4);
            mirage = Walker("Mirage", d[0], typeof(MirageActor)).GetComponent<MirageActor>();
            var sparkle = Part<ParticleSystem>("Sparkle", mirage.transform).main;
            sparkle.loop = false;
            sparkle.duration = 0.5f;
            var exit = Zone<MirageTrigger>(Row(3));
            SetField(exit, "targetWaypoint", Waypoint(d[3]));
            SetField(mirage, "enterTrigger", Zone<MirageTrigger>(Row(1)));
            SetField(mirage, "exitTrigger", exit);
            SetField(mirage, "newActorGO", Make("Keeper", null));

            // The king circling above swoops at the player on tile 4, then the trigger's broker locks the actor's cube
            var king = Part<KingFlight>("King", null);
            king.transform.position = new Vector3(0f, 30f, 0f);
            griffon = Make("Griffon", king.transform, typeof(Animator)).transform;
            king.smokeEffect = Part<ParticleSystem>("Smoke", null);
            var swoop = Zone<KingSwoopTrigger>(Row(4));
            swoop.swoopOrigin = swoop.swoopExit = Make("Origin", null);
            swoop.swoopOrigin.transform.position = new Vector3(0f, 20f, -20f);
            swoop.swoopTarget = Row(4).gameObject;
            var broker = swoop.gameObject.AddComponent<CubeActionBroker>();
            target = a[0].GetCubeRotationControl();
            broker.targetCubeGameObjects = new[] { target.gameObject };
            broker.activateAction = CubeActionBroker.LockActions.Lock;
        });
        Assert.True(RunUntil(() => actor.CurrentNode == a[3]));
        Assert.True(RunUntil(() => actor.CurrentNode == a[0]));
        Assert.True(RunUntil(() => statue.CurrentNode == b[3]));
        Assert.True(RunUntil(() => diverter.CurrentNode == e[3]));
        Assert.Same(c[0], chaser.CurrentNode);
        Assert.False(mirage.GetComponentInChildren<SkinnedMeshRenderer>().enabled);

        // The chaser waits while its waypoint is blocked and sets off once a switch clears it
        TapTile(Row(2));
        UnityHost.Frames(60);
        Assert.Same(c[0], chaser.CurrentNode);
        blocker.Activate();
        Assert.True(RunUntil(() => chaser.CurrentNode == c[3]));
        Assert.True(mirage.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
        TapTile(Row(3));
        Assert.True(RunUntil(() => mirage.GetComponent<Movement>().CurrentNode == d[3]));
        Assert.True(RunUntil(() => mirage == null));
        Assert.NotNull(GameObject.Find("Keeper(Clone)"));

        LockController lockController = ElterenUtil.GetLockController();
        TapTile(Row(4));
        Assert.True(RunUntil(() => lockController.IsLocked));
        Assert.True(RunUntil(() => Vector3.Distance(griffon.position, Row(4).transform.position) < 0.5f));
        Assert.True(RunUntil(() => !lockController.IsLocked && target.RotationLocked));
        Assert.Equal(100f, Vector3.Distance(griffon.position, griffon.parent.position), 1);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J19_CameraFollowsTheActiveCharacterFramesZonesSpinsAndHidesChunksOutOfView()
    {
        GameObject behind = null, kept = null, near = null;
        CameraPositioner zone = null;
        PlayLevel(6, () =>
        {
            GameObject.Find("Cube").tag = "Cube";
            behind = Island("Behind", new Vector3(-150f, 0f, -150f), 1)[0].GetCubeRotationControl().gameObject;
            kept = Island("Kept", new Vector3(-150f, 0f, -160f), 1)[0].GetCubeRotationControl().gameObject;
            kept.GetComponent<CubeRotationControl>().cullingDisabled = true;
            near = Island("Near", new Vector3(-5f, 0f, 6f), 1)[0].GetCubeRotationControl().gameObject;
            behind.tag = kept.tag = near.tag = "Cube";
            zone = Zone<CameraPositioner>(Row(4));
            zone.cameraFOV = 40;
            zone.cameraHeight = zone.cameraDistance = 10f;
            Make("Camera Target", zone.transform, typeof(CameraTarget)).transform.localPosition = new Vector3(0f, 0f, 4f);
        }, AddCameraRig);
        Camera camera = Camera.main;
        Transform player = GameObject.Find("Player").transform;

        // Culling set up with the level hides the chunk behind the camera; the near one, the player's and the one with
        // culling disabled stay
        Assert.False(behind.transform.parent.gameObject.activeSelf);
        Assert.True(near.transform.parent.gameObject.activeSelf && kept.transform.parent.gameObject.activeSelf);
        Assert.True(GameObject.Find("Cube Holder").activeSelf);

        // The camera follows the player from 20 up and 20 back; spinning right turns the view 90 degrees about world up
        WalkTo(player, Row(2));
        AssertLooksAt(camera, player.position, 28.3f);
        Vector3 before = Flat(camera.transform.forward);
        GameObject.Find("Right").GetComponent<Button>().onClick.Invoke();
        UnityHost.Frames(120);
        Assert.InRange(Vector3.Dot(before, Flat(camera.transform.forward)), -0.02f, 0.02f);
        AssertLooksAt(camera, player.position, 28.3f);

        // In the zone the camera frames its target with the zone's settings; out of it, it follows the player again
        WalkTo(player, Row(4));
        Assert.Equal(40f, camera.fieldOfView);
        AssertLooksAt(camera, zone.FocusTransform.position, 14.1f);
        WalkTo(player, Row(1));
        AssertLooksAt(camera, player.position, 14.1f);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J19_AZoneLetsTheCameraGoWhenTheActivePlayerLeavesItBeforeAnotherCharacterDoes()
    {
        CameraPositioner zone = null;
        PlayLevel(6, () =>
        {
            GameObject prince = Character("Prince", Row(5));
            GameObject.Find("Cube Manager").GetComponent<PlayerManager>().playerGameObjects = new[] { GameObject.Find("Player"), prince };
            zone = Zone<CameraPositioner>(Row(4));
            zone.GetComponent<BoxCollider>().size = new Vector3(5f, 1f, 1f);
            zone.cameraHeight = zone.cameraDistance = 10f;
            Make("Camera Target", zone.transform, typeof(CameraTarget)).transform.localPosition = new Vector3(0f, 0f, 4f);
        });
        Camera camera = Camera.main;
        Transform player = GameObject.Find("Player").transform;

        // The princess walks into the zone the prince stands in, which turns the view to its target, and out again
        WalkTo(player, Row(3));
        AssertLooksAt(camera, zone.FocusTransform.position, 14.1f);
        WalkTo(player, Row(1));
        AssertLooksAt(camera, player.position, 14.1f);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J20_ATappedSlidePuzzleCubeSlidesIntoTheFreePlaceNextToIt()
    {
        Transform[] places = new Transform[3], cubes = new Transform[2];
        PlayLevel(3, () =>
        {
            var puzzle = Part<SlidePuzzle>("Slide Puzzle", null);
            puzzle.placeSpacing = TILE_SPACING;
            for (int i = 0; i < places.Length; i++)
            {
                places[i] = Make("Place " + i, puzzle.transform).transform;
                places[i].position = new Vector3(-2f + i * TILE_SPACING, 1f, -4f);
            }
            puzzle.places = places;
            for (int i = 0; i < cubes.Length; i++)
            {
                cubes[i] = Make("Slide Cube " + i, null).transform;
                cubes[i].position = places[i + 1].position;
                var tap = Part<SlidePuzzleCube>("Tap", cubes[i], typeof(BoxCollider));
                tap.gameObject.layer = Constants.LAYER_ID_SLIDE_PUZZLE;
                tap.GetComponent<BoxCollider>().size = Vector3.one * 1.8f;
                tap.slidePuzzle = puzzle;
            }
        });

        // The cube two places from the free one stays; the one next to it slides in
        Tap(cubes[1].position);
        UnityHost.Frames(60);
        Assert.Equal(places[2].position, cubes[1].position);
        Tap(cubes[0].position);
        UnityHost.Frames(60);
        Assert.Equal(places[0].position, cubes[0].position);
        Assert.Equal(places[2].position, cubes[1].position);
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J30_EffectsRunInALevelAndSetWhatTheySet()
    {
        PlayerGameState.HintsEnabled = true;
        AudioClip cave = Resources.Load<AudioClip>("Music/Cave");
        GameObject hand = null;
        PlayLevel(6, () =>
        {
            Transform cube = GameObject.Find("Cube").transform, terrain = cube.Find("Top/Terrain"), ui = GameObject.Find("UI").transform;
            cube.tag = "Cube";
            cube.GetComponent<CubeRotationControl>().rotationAllowed = CubeRotationControl.RotationAllowed.All;
            Part<FaceFader>(Constants.GAMEOBJECT_TERRAIN, Make("Side", cube).transform).transform.parent.Rotate(0f, 90f, 0f);
            Make("Colors", null, typeof(IndicatorParticleColors));

            // A waterfall pouring off the cube's end into a pool below
            var waterfall = Part<Waterfall>("Waterfall", terrain.Find("Face"), typeof(LineRenderer));
            waterfall.transform.position = new Vector3(7f, 1f, 0f);
            waterfall.fallSpeed = 30f;
            Make("TopSpray", waterfall.transform, typeof(ParticleSystem));
            Make("Spray", Make("Bottom", waterfall.transform).transform, typeof(ParticleSystem));
            var pool = Make("Pool", null, typeof(BoxCollider));
            pool.layer = Constants.LAYER_ID_MOVEMENT;
            pool.transform.position = new Vector3(7f, -10f, 0f);

            // A step-on switch on tile 1 locking the cube while pressed, and its hint LED on a panel of the cube
            var pad = Part<CubeActionBroker>("Switch", terrain, typeof(BoxCollider), typeof(SwitchInteractable));
            pad.GetComponent<BoxCollider>().isTrigger = true;
            pad.transform.position = Row(1).transform.position;
            pad.GetComponent<SwitchInteractable>().switchColor = Paint(Color.red);
            pad.targetCubeGameObjects = new[] { cube.gameObject };
            pad.activateAction = CubeActionBroker.LockActions.Lock;
            pad.deactivateAction = CubeActionBroker.LockActions.Unlock;
            var panel = Part<FaceFader>("Object", cube.Find("Top"));
            panel.tag = "Cube Face";
            panel.alwaysUp = true;
            var leds = Part<SwitchIndicatorController>("LEDs", panel.transform);
            leds.switchList = new System.Collections.Generic.List<SwitchEventBase> { pad.GetComponent<SwitchInteractable>() };
            Make("LED", leds.transform, typeof(MeshRenderer), typeof(SwitchIndicator)).transform.localScale = new Vector3(1f, 0f, 1f);

            var indicators = Make("Indicators", terrain, typeof(CubeRotationalIndicators)).transform;
            Make("indicator spin mesh", indicators, typeof(MeshRenderer));
            Make("indicator rotate mesh", indicators, typeof(MeshRenderer));
            Make("CubeChangeParticles", cube, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            Part<SessionCheckpointGlow>("Glow", terrain.Find("Face"), typeof(MeshRenderer)).glowCurve = AnimationCurve.Linear(0f, 0.2f, 1f, 1f);

            var tutorial = Zone<TutorialTrigger>(Row(2));
            tutorial.tutorialIcon = Make("Tutorial Icon", ui, typeof(RectTransform), typeof(Animator));
            tutorial.targetCube = cube.GetComponent<CubeRotationControl>();
            hand = Zone<CharacterTutorialTrigger>(Row(3)).tutorialIcon = Make("Hand", null, typeof(RectTransform), typeof(Animator));
            SetField(Zone<PlaylistSwapTrigger>(Row(4)), "playlist", new[] { cave });

            Part<ObjectRotation>("Windmill", null).rotationY = 1f;
            var key = Part<ObjectKey>("Key", null, typeof(ColoredMaterial));
            key.KeyColor = Paint(Color.yellow);
            Make("Mesh", key.transform, typeof(MeshRenderer));
            Make("Title", ui, typeof(RectTransform), typeof(TMPro.TextMeshProUGUI), typeof(TextGlow));
            var wheel = Part<ExampleWheelController>("Wheel", null, typeof(Rigidbody));
            wheel.acceleration = 20f;
            wheel.motionVectorRenderer = Part<MeshRenderer>("Blur", wheel.transform);
        }, AddCameraRig);
        Transform player = GameObject.Find("Player").transform, terrainUp = GameObject.Find("/Cube Holder/Cube/Top/Terrain").transform;
        Transform indicatorsOf = GameObject.Find("Indicators").transform, waterfallOf = GameObject.Find("Waterfall").transform;
        MeshRenderer rotateIndicator = indicatorsOf.Find("indicator rotate mesh").GetComponent<MeshRenderer>();

        // The top face risen and the side one flat; the waterfall drawn down to the pool, where its spray plays
        Assert.True(terrainUp.GetComponent<FaceFader>().IsFaceUp && Constants.CUBE_MESH_FADER_SCALE_MAX == terrainUp.localScale);
        Assert.True(Constants.CUBE_MESH_FADER_SCALE_MIN == GameObject.Find("Side").transform.GetChild(0).localScale);
        Vector3 landing = new Vector3(7f, -9.5f, -0.1f);
        Assert.True(waterfallOf.InverseTransformPoint(landing) == waterfallOf.GetComponent<LineRenderer>().GetPosition(2));
        Assert.True(landing == waterfallOf.Find("Bottom").position && waterfallOf.Find("Bottom/Spray").GetComponent<ParticleSystem>().isPlaying);

        // The glow's size pulses with its alpha; the key wears its colour; the indicators show the cube rotates
        var glow = GameObject.Find("Glow").GetComponent<MeshRenderer>();
        Assert.Equal(0.5f + 0.5f * glow.material.color.a, glow.transform.localScale.x, 4);
        Assert.Equal(Color.yellow, BlockColor(GameObject.Find("Key").GetComponentInChildren<MeshRenderer>()));
        Assert.True(rotateIndicator.enabled && !indicatorsOf.Find("indicator spin mesh").GetComponent<MeshRenderer>().enabled);

        // Spinning objects turn a degree a frame; the title glows for 3 seconds
        Transform windmill = GameObject.Find("Windmill").transform, key = GameObject.Find("Key").transform;
        Quaternion windmillBefore = windmill.rotation, keyBefore = key.rotation;
        var title = GameObject.Find("Title").GetComponent<TMPro.TextMeshProUGUI>();
        title.GetComponent<TextGlow>().Glow();
        Assert.Equal(1f, title.fontMaterial.GetFloat("_GlowPower"));
        UnityHost.Frames(10);
        Assert.Equal(10f, Quaternion.Angle(windmillBefore, windmill.rotation), 1);
        Assert.Equal(10f, Quaternion.Angle(keyBefore, key.rotation), 1);

        // On the switch the LED lights in its colour and the locked cube's indicator goes off
        WalkTo(player, Row(1));
        Transform led = GameObject.Find("LED").transform;
        Assert.Equal(1f, led.localScale.y);
        Assert.Equal(Color.red, BlockColor(led.GetComponent<MeshRenderer>()));
        Assert.False(rotateIndicator.enabled);

        // Off the switch, into the tutorial: the indicator comes back with a burst; the tutorial icon plays over the cube
        WalkTo(player, Row(2));
        Assert.Equal(0f, title.fontMaterial.GetFloat("_GlowPower"));
        Assert.True(rotateIndicator.enabled);
        var burst = GameObject.Find("CubeChangeParticles");
        Assert.True(burst.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(IndicatorParticleColors.Instance.forestColor, burst.GetComponent<ParticleSystemRenderer>().material.color);
        var tutorialIcon = GameObject.Find("Tutorial Icon").GetComponent<Animator>();
        Assert.True(tutorialIcon.GetBool("tutorialStart"));
        Vector3 cubeOnScreen = Camera.main.WorldToScreenPoint(GameObject.Find("Cube").transform.position);
        Assert.True(Vector3.Distance(cubeOnScreen, tutorialIcon.transform.position) < 1f);

        // The character tutorial plays on the player's icon until the icon is tapped
        WalkTo(player, Row(3));
        Assert.False(tutorialIcon.GetBool("tutorialStart"));
        GameObject icon = player.GetComponent<PlayerIcon>().PlayerIconGO;
        Assert.Same(icon.transform, hand.transform.parent);
        Assert.True(hand.GetComponent<Animator>().GetBool("tutorialStart"));
        icon.GetComponent<Button>().onClick.Invoke();
        Assert.False(hand.GetComponent<Animator>().GetBool("tutorialStart"));

        // The playlist trigger swaps the music, once
        WalkTo(player, Row(4));
        var music = GameObject.Find("Background Music Manager").GetComponent<AudioSource>();
        Assert.True(music.clip == cave && music.isPlaying);
        Assert.Null(GameObject.Find("PlaylistSwapTrigger"));

        // The up arrow spins the wheel up to its cap of 100; its speed reaches the motion blur, clamped
        var wheel = GameObject.Find("Wheel").GetComponent<Rigidbody>();
        Material blur = wheel.GetComponentInChildren<MeshRenderer>().material;
        UnityHost.KeyDown(KeyCode.UpArrow);
        UnityHost.Frames(30);
        Assert.InRange(wheel.angularVelocity.x, -10.5f, -9.5f);
        Assert.Equal(-wheel.angularVelocity.x / 100f, blur.GetFloat("_MotionAmount"), 2);
        UnityHost.Frames(400);
        Assert.Equal(-100f, wheel.angularVelocity.x, 3);
        Assert.Equal(0.25f, blur.GetFloat("_MotionAmount"));
        Assert.Empty(UnityHost.Exceptions);
    }

    [Fact]
    public void J30_WaterfallsFadersAndIndicatorsRunWhatTheyStartOnceAndLetGoOfTheLock()
    {
        Waterfall pouring = null, blocked = null, bare = null;
        FaceFader panel = null;
        PlayLevel(6, () =>
        {
            Transform cube = GameObject.Find("Cube").transform, face = cube.Find("Top/Terrain/Face");
            cube.tag = "Cube";
            cube.GetComponent<CubeRotationControl>().rotationAllowed = CubeRotationControl.RotationAllowed.All;
            // One waterfall pours into a pool, one is blocked by two rocks, one on the bare cube has no face fader
            pouring = Pour(face, new Vector3(7f, 1f, 0f));
            blocked = Pour(face, new Vector3(-7f, 1f, 0f));
            foreach (Vector3 at in new[] { new Vector3(7f, -10f, 0f), new Vector3(-7f, 0.65f, -0.5f), new Vector3(-7f, 0.65f, -1.3f) })
            {
                var rock = Make("Rock", null, typeof(BoxCollider));
                rock.layer = Constants.LAYER_ID_MOVEMENT;
                rock.transform.position = at;
                rock.GetComponent<BoxCollider>().size = Vector3.one * (at.y < 0f ? 1f : 0.3f);
            }
            bare = Pour(cube, new Vector3(7f, 1f, 4f));
            var indicators = Make("Indicators", face.parent, typeof(CubeRotationalIndicators)).transform;
            Make("indicator spin mesh", indicators, typeof(MeshRenderer));
            Make("indicator rotate mesh", indicators, typeof(MeshRenderer));
            panel = Part<FaceFader>("Object", cube.Find("Top"));
            panel.alwaysUp = true;
        });
        // The bare one runs too; the pouring one runs one base loop and one poll loop
        Assert.True(bare.GetComponent<LineRenderer>().enabled);
        Assert.Equal(2, Running(pouring));

        // The face goes down and up again: each waterfall keeps one poll loop, the pouring one one base loop
        Transform worldUp = CameraManager.GetWorldUpTransform();
        worldUp.rotation = Quaternion.Euler(90f, 0f, 0f);
        UnityHost.Frames(60);
        worldUp.rotation = Quaternion.identity;
        UnityHost.Frames(120);
        Assert.True(pouring.GetComponent<LineRenderer>().enabled && !blocked.GetComponent<LineRenderer>().enabled);
        Assert.Equal(2, Running(pouring));
        Assert.Equal(1, Running(blocked));

        // A fader that locks while it scales lets go when it is turned off mid-way, and locks afresh when back
        LockController locks = ElterenUtil.GetLockController();
        CubeRotationControl control = GameObject.Find("Cube").GetComponent<CubeRotationControl>();
        panel.EnableLockWhileChanging();
        panel.gameObject.SetActive(false);
        panel.gameObject.SetActive(true);
        Assert.True(RunUntil(() => panel.IsMoving && locks.IsLocked, 1f));
        control.RotationLocked = true;
        UnityHost.Frames(5);
        panel.gameObject.SetActive(false);
        Assert.False(locks.IsLocked);
        panel.gameObject.SetActive(true);
        Assert.True(RunUntil(() => panel.IsFaceUp && !panel.IsMoving && !locks.IsLocked, 2f));

        // Destroyed indicators hear no more of the cube
        Object.Destroy(GameObject.Find("Indicators"));
        UnityHost.Frame();
        control.RotationLocked = false;
        UnityHost.Frames(5);
        Assert.DoesNotContain(UnityHost.Log, line => line.Contains("Coroutine couldn't be started"));
        Assert.Empty(UnityHost.Exceptions);
    }

    static Waterfall Pour(Transform parent, Vector3 position)
    {
        var waterfall = Part<Waterfall>("Waterfall", parent, typeof(LineRenderer));
        waterfall.transform.position = position;
        waterfall.fallSpeed = 30f;
        Make("TopSpray", waterfall.transform, typeof(ParticleSystem));
        Make("Spray", Make("Bottom", waterfall.transform).transform, typeof(ParticleSystem));
        return waterfall;
    }

    /// <summary>How many coroutines the behaviour has running, read from the stand-in's list of them.</summary>
    static int Running(MonoBehaviour owner)
    {
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;
        int count = 0;
        foreach (Coroutine c in (System.Collections.Generic.List<Coroutine>)typeof(Coroutine).GetField("running", flags).GetValue(null))
        {
            count += typeof(Coroutine).GetField("owner", flags).GetValue(c) == (object)owner ? 1 : 0;
        }
        return count;
    }

    static SwitchColor Paint(Color color)
    {
        var paint = ScriptableObject.CreateInstance<SwitchColor>();
        paint.color = color;
        return paint;
    }

    static Color BlockColor(Renderer renderer)
    {
        var block = new MaterialPropertyBlock();
        renderer.GetPropertyBlock(block);
        return block.GetColor("_TeamColor");
    }

    static void WalkTo(Transform walker, PathfindingNode node)
    {
        TapTile(node);
        Assert.True(RunUntil(() => walker.GetComponent<Movement>().CurrentNode == node && !walker.GetComponent<Movement>().FollowingPath()));
        UnityHost.Frames(120);
    }

    static Vector3 Flat(Vector3 direction)
    {
        return new Vector3(direction.x, 0f, direction.z).normalized;
    }

    static void AssertLooksAt(Camera camera, Vector3 point, float distance)
    {
        Assert.InRange(camera.WorldToViewportPoint(point).x, 0.49f, 0.51f);
        Assert.InRange(Vector3.Distance(camera.transform.position, point), distance - 0.3f, distance + 0.3f);
    }
}
