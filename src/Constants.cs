/*
 * Holds the game's shared settings in one static class: scene and object names, tags, layer IDs
 * with their bit masks, saved-preference keys, shader and sound names, and tuning numbers for
 * input, camera, cube animation, pathfinding, culling and movement. Most members are consts, which
 * the compiler copies into every use, so reading one never runs any code here. The static and
 * static readonly fields (version text with the current year, exclusion lists, animator hashes,
 * fader scales and the first-level scene name) are set during type initialization. That runs the
 * field initializers in text order and then the static constructor. Several values are derived
 * from others, so changing a base value also moves the values built on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

/// <summary>
/// Generic global constants that can be used in any script.
/// </summary>
/// <remarks>Any constants specific to a script should remain in the file for only that script! (keep it neat)</remarks>
public static class Constants
{
    // Product setup (user changeable global data)
    public static string APPLICATION_VERSION = UnityEngine.Application.productName + " ©" + DateTime.Now.Year + " Bluestone Studio - Build #";

    // Game settings
    public const int APP_TARGET_FRAME_RATE = 60;
    /// <summary>
    /// Exactly half of APP_TARGET_FRAME_RATE, so any per-frame count takes twice as long in seconds
    /// at this rate.
    /// </summary>
    public const int APP_TARGET_FRAME_RATE_SLOW = 30;

    // Game Stuff
    public const string GAMEOBJECT_CUBE = "Cube";
    /// <summary>
    /// Values are plain strings with spaces and mixed case kept exactly as written, so each one
    /// must match its target character for character.
    /// </summary>
    public const string GAMEOBJECT_CUBE_HOLDER = "Cube Holder";
    public const string GAMEOBJECT_CUBE_CHUNK_HOLDER = "Cube Chunk Holder";
    public const string GAMEOBJECT_CUBE_MANAGER = "Cube Manager";
    public const string GAMEOBJECT_CUBE_PARTICLE_SYSTEM = "CubeChangeParticles";
    public const string GAMEOBJECT_SURFACE_TOUCH_COLLIDER = "TouchColliders";
    public const string GAMEOBJECT_WORLD_UP = "World Up";
    public const string GAMEOBJECT_WORLD_ORIENTATION = "World Orientation";
    public const string GAMEOBJECT_GAME_STATE_MANAGER = "Game State Manager";
    public const string GAMEOBJECT_WORLD_CONTROLS = "WorldControls";
    public const string GAMEOBJECT_INDICATORS = "Indicators";
    public const string GAMEOBJECT_INDICATOR_ROTATE_MESH = "indicator rotate mesh";
    public const string GAMEOBJECT_INDICATOR_SPIN_MESH = "indicator spin mesh";
    public const string GAMEOBJECT_TERRAIN = "Terrain";
    public const string GAMEOBJECT_OBJECT = "Object";
    public const string GAMEOBJECT_CAMERA_MAIN = "Camera Main";
    public const string GAMEOBJECT_CAMERA_FOCUS = "Camera Focus";
    public const string GAMEOBJECT_CAMERA_FOCUS_TRACKING = "Focus Tracking";
    public const string GAMEOBJECT_FLYING_KING = "Griffon";
    public const string GAMEOBJECT_SCREEN_GUIDE = "Screen Guide";
    /// <summary>
    /// The six side names Back, Front, Top, Bottom, Left and Right form a full set, one per face of
    /// a box.
    /// </summary>
    public const string GAMEOBJECT_BACK = "Back";
    public const string GAMEOBJECT_FRONT = "Front";
    public const string GAMEOBJECT_TOP = "Top";
    public const string GAMEOBJECT_BOTTOM = "Bottom";
    public const string GAMEOBJECT_LEFT = "Left";
    public const string GAMEOBJECT_RIGHT = "Right";

    // Game Config Settings
    public static readonly List<string> CONFIG_EXCLUSION_LIST = new List<string> { "DevLevel", SCENE_MAIN_MENU };
    /// <summary>
    /// Stored as a slash-separated path with no file extension.
    /// </summary>
    public const string GAME_CONFIG_PATH = "GameConfig/GameConfig";

    // Scene Settings
    public const string SCENE_MAIN_MENU = "MainMenu";
    /// <summary>
    /// Consts, so other initializers in this class, such as the exclusion lists, can use them even
    /// when they appear later in the file.
    /// </summary>
    public const string SCENE_MAIN_MENU_LOADER = "MainMenuLoader";
    public const string SCENE_STORY_VIEWER = "StoryViewer";
    public const string SCENE_STORY_VIEWER_INTRO_VIDEO = "StoryViewerIntroVideo";
    public const string SCENE_LEVEL_MASTER = "LevelMaster";
    public const string SCENE_LEVEL_SELECTOR = "LevelSelector";
    public const string SCENE_INTRO_VIDEO = "IntroVideo";
    public const string SCENE_STORE = "IAPStore";
    /// <summary>
    /// Static readonly without an initializer, so it can only be assigned in the static constructor
    /// below and holds null until that constructor has run.
    /// </summary>
    public static readonly string SCENE_FIRST_LEVEL; // calculated in the static constructor
    public const string SCENE_OUTRO_VIDEO = "OutroVideo";
    public const string SCENE_NAME_NONE = "";
    /// <summary>
    /// The readonly modifier fixes only the list reference. Entries can still be added or removed
    /// at runtime, and every reader sees the change.
    /// </summary>
    public static readonly List<string> SCENE_EXCLUSION_LIST = new List<string>
    {
        SCENE_MAIN_MENU_LOADER,
        SCENE_LEVEL_MASTER,
        SCENE_INTRO_VIDEO,
        SCENE_OUTRO_VIDEO,
        SCENE_LEVEL_SELECTOR,
    };

    // Layer IDs
    public const int LAYER_ID_NONE = 0;
    /// <summary>
    /// Unity layer indices run from 0 to 31, and each mask below shifts 1 left by one of these IDs.
    /// </summary>
    public const int LAYER_ID_UI = 5;
    public const int LAYER_ID_TERRAIN = 8;
    public const int LAYER_ID_PATHFINDING = 9;
    public const int LAYER_ID_MOVEMENT = 10;
    public const int LAYER_ID_ACTOR = 11;
    public const int LAYER_ID_OBJECT = 13;
    public const int LAYER_ID_SLIDE_PUZZLE = 14;

    // Layer Masks
    public const int LAYER_MASK_UI = (1 << LAYER_ID_UI);
    /// <summary>
    /// Worked values: terrain 1 &lt;&lt; 8 = 256, pathfinding 1 &lt;&lt; 9 = 512, movement 1
    /// &lt;&lt; 10 = 1024, actor 1 &lt;&lt; 11 = 2048, object 1 &lt;&lt; 13 = 8192, slide puzzle 1
    /// &lt;&lt; 14 = 16384.
    /// </summary>
    public const int LAYER_MASK_TERRAIN = (1 << LAYER_ID_TERRAIN);
    public const int LAYER_MASK_PATHFINDING = (1 << LAYER_ID_PATHFINDING);
    public const int LAYER_MASK_MOVEMENT = (1 << LAYER_ID_MOVEMENT);
    public const int LAYER_MASK_ACTOR = (1 << LAYER_ID_ACTOR);
    public const int LAYER_MASK_OBJECT = (1 << LAYER_ID_OBJECT);
    public const int LAYER_MASK_SLIDE_PUZZLE = (1 << LAYER_ID_SLIDE_PUZZLE);

    // Combined Layer Masks
    public const int LAYER_MASK_UI_MOVEMENT_PUZZLE = (1 << LAYER_ID_UI) | (1 << LAYER_ID_MOVEMENT) | (1 << LAYER_ID_SLIDE_PUZZLE);
    /// <summary>
    /// Combined masks OR single-layer bits together. UI, movement and puzzle give 32 | 1024 | 16384
    /// = 17440, and UI plus actor gives 32 | 2048 = 2080. A raycast using such a mask hits any of
    /// the listed layers.
    /// </summary>
    public const int LAYER_MASK_UI_ACTOR = (1 << LAYER_ID_UI) | (1 << LAYER_ID_ACTOR);

    // General
    public const string PREFS_LAUNCHES = "PreferenceLaunches";
    public const string PREFS_GBLXAPI_UUID = @"GBLXAPI_UUID"; // must begin with "GBLXAPI" in order to be automatically sent with all API calls
    public const string PREFS_GBLXAPI_SAVED_DURATION = "PreferenceSavedLevelDuration";
    public const string PREFS_CONTINUE_GAME = "PreferenceContinueGame";
    /// <summary>
    /// Unlike the other keys, this one has no "Preference" prefix, so code that searches keys by
    /// that prefix would not match it.
    /// </summary>
    public const string PREFS_FULL_GAME = "FullGame";

    // Session Saving/Resuming
    public const string PREFS_SAVE_STATE_BUILD = "PreferenceSaveStateBuild"; // checked for match (if different new state will be made)
    public const string PREFS_SAVE_STATE_LEVEL = "PreferenceSaveStateLevel"; // checked for match (if different new state will be made)
    public const string PREFS_SAVE_STATE_DATA = "PreferenceSaveStateData"; // string - cube data
    public const string PREFS_SAVE_STATE_ROTATION = "PreferenceSaveStateRotation"; // current world rotaiton
    /// <summary>
    /// Two different characters, so splitting on one never splits on the other.
    /// </summary>
    public const char PREFS_SAVE_STATE_DATA_TOKEN = ',';
    public const char PREFS_SAVE_STATE_DATA_TOKEN_SUB = ':';
    public const string PREFS_SAVE_STATE_PLAYER_CABID = "PreferenceSaveStatePlayerCabID";

    // Player Preferences Settings (Changable in Settings Menu)
    public const string PREFS_STORY_ENABLE = "PreferenceStoryEnable";
    public const string PREFS_HINTS_ENABLED = "PreferenceHints";
    public const string PREFS_SOUND_ENABLED = "PreferenceSound";
    public const string PREFS_MUSIC_ENABLED = "PreferenceMusic";
    /// <summary>
    /// The full key is built by concatenation, so every level name produces its own separate entry.
    /// </summary>
    public const string PREFS_UNLOCKED_LEVEL_PREFIX = "PreferenceUnlockedLevel"; // + level name (default: locked)
    public const string PREFS_LANGUAGE = "PreferenceLanguage";
    /// <summary>
    /// Locked is 0, which is also the default an integer preference read returns when no default is
    /// given, so a level with no saved key reads as locked.
    /// </summary>
    public const int PREF_VALUE_LEVEL_LOCKED = 0; // for labeling
    public const int PREF_VALUE_LEVEL_UNLOCKED = 1; // for labeling

    // gblxAPI
    public const int GBLXAPI_SLOT_APP = 0; // saves totalised duration under this slot as it's not cleared by player
    public const int GBLXAPI_SLOT_LEVEL = 1; // saves per-level duration under this slot as it IS cleared by player

    // Shaders
    public const string SHADER_SPECULAR_NAME = "Elteren Mobile Specular V2";
    /// <summary>
    /// Shader names must match the names declared inside the shader files, so a renamed shader
    /// breaks the lookup until the string here changes too.
    /// </summary>
    public const string SHADER_SPECULAR_EMISSION_NAME = "Elteren Mobile Specular Emission V2";
    public const string SHADER_ADDITIVE_NAME = "Elteren Mobile Additive V2";
    public const string SHADER_CUTOUT_NAME = "Elteren Mobile Cutout V2";
    public const string SHADER_HIGHLIGHT_NAME = "Elteren Mobile Highlight V2";
    public const string SHADER_WATER_NAME = "Elteren Mobile Water";
    public const string SHADER_PARTICLES = "Particles/Additive";

    // Custom-modified shaders
    public const string SHADER_TEAM_SPECULAR = "Elteren Mobile Team Specular";

    // Tags
    public const string TAG_PLAYER = "Player";
	public const string TAG_CUBE_CONTROL = "Cube Control";
	/// <summary>
	/// Same text as GAMEOBJECT_CUBE, but one is a tag and the other is an object name, and they are
	/// matched in different places.
	/// </summary>
	public const string TAG_CUBE = "Cube";
	public const string TAG_WATER_CUBE = "WaterCube";
    public const string TAG_PF_NODE = "Pathfinding Node";
    public const string TAG_ISLAND = "Island";
    public const string TAG_CUBE_FACE = "Cube Face";
    public const string TAG_NPC = "NPC";
    public const string TAG_NPC_STATUE = "NPC Statue";
    public const string TAG_GEM = "Gem";

    // Generic
    public const string GAMEOBJECT_NAME_ATTRACTOR_GROUP = "Attractor Group";

    // Presentation
    public const float PLAYER_SELECT_ICON_SIZE = 128f;
    /// <summary>
    /// Onscreen X is 0 and offscreen X is minus the 128 icon size, so a tween between them moves
    /// the icon exactly its own width.
    /// </summary>
    public const float PLAYER_ICON_ONSCREEN_X = 0f;
    public const float PLAYER_ICON_OFFSCREEN_X = -128f;
    public const float PLAYER_ICON_TWEEN_DURATION = 0.75f;
    public const float PLAYER_ICON_SELECTED_LOCKOUT_DURATION = 2f;
    public const float PLAYER_ICON_FADE_RATE = 0.025f;
    public const float GAME_OVER_DELAY_DURATION = 1.25f;

    // Input
    public const float INPUT_RAYCAST_CLUMP_DIST = 0.5f;
    public const float INPUT_HOLD_DURATION = 0.3f;
    /// <summary>
    /// Full swipe distance is 80, and 30 is the lower bound, so any gesture shorter than 30 falls
    /// below the minimum.
    /// </summary>
    public const float INPUT_SWIPE_DISTANCE = 80;
    public const float INPUT_SWIPE_DISTANCE_MIN = 30f;
    public const int INPUT_CUBE_ROTATION_DISTANCE = 500;
    public const float INPUT_CUBE_ROTATE_BACK_ANGLE = 20f;
    public const float INPUT_CUBE_SPIN_RATE = 600f;
    /// <summary>
    /// When compared against the dot product of two unit vectors, 0.7 accepts directions within
    /// about 45.6 degrees of each other.
    /// </summary>
    public const float INPUT_CUBE_DIRECTION_DOT = 0.7f;

    // Canvas
    public const string CANVAS_PLAYER_ICONS_NAME = "Player Icons";

    // Camera
    public const float CAMERA_PLAYER_FOCUS_DURATION = 0.75f;
    public const float CAMERA_PLAYER_FOCUS_ZOOM_RATE = 0.025f;
    public const float CAMERA_PLAYER_ICONS_FADE_RATE = 0.05f;
    public const int CAMERA_FOV = 60;
    /// <summary>
    /// Applied to the default CAMERA_FOV of 60, this would give 55, still inside the 20 to 100
    /// range set by CAMERA_FOV_MIN and CAMERA_FOV_MAX.
    /// </summary>
    public const int CAMERA_FOV_ADJUSTER_IPHONE = -5;
    public const int CAMERA_FOV_MIN = 20;
    public const int CAMERA_FOV_MAX = 100;
    /// <summary>
    /// An offset of 45 stepped by 90 reaches 45, 135, 225 and 315, the diagonals between the four
    /// axis directions.
    /// </summary>
    public const float CAMERA_ROTATION_STARTING_OFFSET = 45f;
    public const float CAMERA_ROTATION_INCREMENT = 90f;
    /// <summary>
    /// As a unit-vector dot threshold, 0.5 allows up to 60 degrees between the two up vectors.
    /// </summary>
    public const float CAMERA_UP_VECTORS_MATCH_THRESHOLD = 0.5f;
    public const float CAMERA_LOOKAT_HEIGHT_OFFSET = 1f;
    /// <summary>
    /// Each default sits inside its own min/max pair: height 20 within 1 to 80, and distance 20
    /// within 1 to 80.
    /// </summary>
    public const float CAMERA_HEIGHT = 20f;
    public const float CAMERA_HEIGHT_MIN = 1f;
    public const float CAMERA_HEIGHT_MAX = 80f;
    public const float CAMERA_DISTANCE = 20f;
    public const float CAMERA_DISTANCE_MIN = 1f;
    public const float CAMERA_DISTANCE_MAX = 80f;
    public const float CAMERA_LOOK_AT_OFFSET_AMOUNT = 1.5f;
    public const float CAMERA_LERP_THRESHOLD = 0.25f;
    public const float CAMERA_LERP_THRESHOLD_MUL = 2f;
    public const float CAMERA_LERP_FAST_MUL = 1.6f;

    // Camera Focus
    public const int CAMERA_FOCUS_WINDOW_WIDTH = 900;
    /// <summary>
    /// 900 by 675 is a 4:3 window.
    /// </summary>
    public const int CAMERA_FOCUS_WINDOW_HEIGHT = 675;
    public const int CAMERA_FOCUS_WAIT_FOR_POSITIONER_FRAMES = 10;
    public const float CAMERA_FOCUS_MAX_WAIT_FOR_READY_DURATION = 5f;
    /// <summary>
    /// Each duration pair is a range, 0.1 to 2 seconds, and the dolly distance range is 1 to 5.
    /// </summary>
    public const float CAMERA_FOCUS_OPEN_WINDOW_MIN_DURATION = 0.1f;
    public const float CAMERA_FOCUS_OPEN_WINDOW_MAX_DURATION = 2f;
    public const float CAMERA_FOCUS_DOLLY_MIN_DURATION = 0.1f;
    public const float CAMERA_FOCUS_DOLLY_MAX_DURATION = 2f;
    public const float CAMERA_FOCUS_DOLLY_MIN_DISTANCE = 1f;
    public const float CAMERA_FOCUS_DOLLY_MAX_DISTANCE = 5f;

    // World 
    public const float WORLD_ROTATE_DOT_THRESHOLD = 0.8f;
    /// <summary>
    /// As a unit-vector dot threshold, 0.99 allows only about 8.1 degrees, far stricter than the
    /// 0.8 (about 36.9 degrees) used for world rotation.
    /// </summary>
    public const float FACE_UP_DOT_THRESHOLD = 0.99f;

    // Cube Movement
    public const float CUBE_ROTATE_MAX_PF_ANGLE = 5f;

    // Cube Animation
    public const float CUBE_MOVE_DURATION_DEFAULT = 1.25f;
    /// <summary>
    /// The default of 1.25 lies inside the 0.5 to 5 range, so clamping the default leaves it
    /// unchanged.
    /// </summary>
    public const float CUBE_MOVE_DURATION_MIN = 0.5f;
    public const float CUBE_MOVE_DURATION_MAX = 5f;
    public const float PUZZLE_COMPLETE_EXTRA_WAIT = 0.25f;
    public const float CUBE_PUSH_HOLD_UP_PER_FRAME = 0.1f;
    public const float CUBE_ROTATION_DURATION = 0.45f;
    public const float CUBE_STARTING_PF_DELAY = 0.8f;

    // Cube Mesh Fading
    public const float CUBE_MESH_FADER_UP_DURATION = 0.65f;
    public const float CUBE_MESH_FADER_DOWN_DURATION = 0.25f;
    public const float CUBE_MESH_FADER_CHILD_DELAY_MIN = 0.1f;
    public const float CUBE_MESH_FADER_CHILD_DELAY_MAX = 0.5f;
    public const float CUBE_MESH_FADER_FACE_RAYCAST_DISTANCE = 12f;
    public const float CUBE_MESH_FADER_FACE_RAYCAST_SINK_DISTANCE = 0.1f;
    /// <summary>
    /// Squared distance, so the actual radius is the square root of 230, about 15.17.
    /// </summary>
    public const float CUBE_MESH_FADER_ATTRACTOR_DISTANCE_SQ = 230f;
    /// <summary>
    /// Declared static rather than const because C# only allows consts of primitive, string or enum
    /// types, and Vector3 is a struct. Each minimum flattens a single axis to 0.005: Y for children
    /// and Z for the parent.
    /// </summary>
    public static Vector3 CUBE_MESH_FADER_SCALE_MIN_CHILD = new Vector3(1, 0.005f, 1);
    public static Vector3 CUBE_MESH_FADER_SCALE_MIN = new Vector3(1, 1, 0.005f);
    public static Vector3 CUBE_MESH_FADER_SCALE_MAX = new Vector3(1, 1, 1);

    // Cube Rotational Indicators
    public const float CUBE_ROTATIONAL_INDICATORS_PARENT_SCALE = 0.05f;
    /// <summary>
    /// Rising takes 0.5 and falling 0.1, so indicators appear five times more slowly than they
    /// vanish.
    /// </summary>
    public const float CUBE_ROTATIONAL_INDICATORS_UP_DURATION = 0.5f;
    public const float CUBE_ROTATIONAL_INDICATORS_DOWN_DURATION = 0.1f;
    public const float CUBE_ROTATIONAL_INDICATORS_OFFSET_Z = -0.05f;

    // Locked Puzzle Mechanics
    public const float CUBE_LOCKED_SHAKE_DURATION = 0.5f;
    public const float CUBE_LOCKED_SHAKE_AMOUNT = 0.25f;
    public const float CUBE_LOCKED_HIGHLIGHT_FADE_RATE = 0.05f;
    public const float CUBE_LOCKED_HIGHLIGHT_LINE_WIDTH = 0.25f;

    // Main Menu
    public const float MAIN_MENU_FADE_DURATION = 2f;
    public const string MAIN_MENU_BUTTON_TEXT_PLAY_KEY = "menu_play";
    public const string MAIN_MENU_BUILD_PREFIX = "Build ";

    // Story UI
    public const float STORY_UI_FADE_DURATION = 0.5f;
    public const float STORY_UI_SHOW_DURATION = 5f;
    public const float STORY_UI_SHOW_DURATION_SHORT = 0.5f;

    // Level Selector
    public const float LEVEL_SELECTOR_STORY_IMAGE_FADE_DURATION = 0.2f;
    /// <summary>
    /// Three increasing hold times of 5, 10 and 15 seconds. A longer hold passes each smaller
    /// threshold on the way.
    /// </summary>
    public const float LEVEL_SELECTOR_UNLOCK_HOLD_SECONDS_THRESHOLD = 5f;
    public const float LEVEL_SELECTOR_LOCK_HOLD_SECONDS_THRESHOLD = 10f;
    public const float LEVEL_SELECTOR_UNLOCK_TO_PAYWALL_SECONDS_THRESHOLD = 15f;
    public const float LEVEL_SELECTOR_FLASH_DURATION = 0.1f;

    // Water Cube
    public const float WATER_OBJECT_FADE_DURATION = 1f;
    public const float WATER_OBJECT_DEACTIVATION_DELAY = 2f;

    // Portal
    public const float PORTAL_NOT_READY_SHAKE_DURATION = 0.5f;
    public const float PORTAL_NOT_READY_SHAKE_AMOUNT = 0.75f;
    public const float PORTAL_DEBUG_LINE_DURATION = 0.1f;
    public const float PORTAL_RAYCAST_SINK_DEPTH = 2f;
    /// <summary>
    /// Derived from the sink depth, so it equals 2 + 1 = 3 and stays one unit longer if the depth
    /// changes.
    /// </summary>
    public const float PORTAL_RAYCAST_RAY_LENGTH = PORTAL_RAYCAST_SINK_DEPTH + 1;

    // Pathfinding
    public const float PATHFINDING_SURFACE_SIZE = 10f; // defined by the grid creator when it creates the surface grid
    /// <summary>
    /// Applied to the 10 surface size, a 5 edge gives two node squares along each side.
    /// </summary>
    public const float PATHFINDING_SURFACE_GRID_SIZE = 5f; // edge length of each node square of surface grid (meters)
    public const float PATHFINDING_SURFACE_RAY_FAT_CAST_RADIUS = 0.02f; // radius of pathfinding surface fat ray cast
    public const float PATHFINDING_SURFACE_SINK_DEPTH = 1.9f;
    public const float PATHFINDING_SURFACE_RAY_LENGTH = 25f; // 20f is min for it to be long enough for all cases
    public const float PATHFINDING_SURFACE_RAY_SINK_DEPTH = 5f;
    public const int PATHFINDING_SURFACE_MAX_SUB_RAYS = 6;
    public const float PATHFINDING_SURFACE_RAYCASTING_OFFSET = 0.5f;
    public const float PATHFINDING_SURFACE_RAYCASTING_LENGTH = 8f;
    public const int PATHFINDING_MAX_CHECKS = 500;
    public const float PATHFINDING_STARTING_DELAY_TIME = 1f;
    public const float PATHFINDING_NODE_UPDATE_INTERVAL = 0.5f;
    public const float PATHFINDING_NODE_UPDATE_INTERVAL_SLOW = 1f;
    public const float PATHFINDING_NODE_INTERIOR_UPDATE_INTERVAL = 1f;
    public const float PATHFINDING_NODE_INTERIOR_UPDATE_INTERVAL_SLOW = 2f;
    public const float PATHFINDING_MOVEMENT_NODE_TAP_SIZE = 1f;
    public const float PATHFINDING_NODE_SIZE = 0.5f;
    public const float PATHFINDING_NODE_ARRIVAL_DISTANCE = 0.1f;
    /// <summary>
    /// Stored squared, 5 * 5 = 25, so it can be compared against a squared distance without taking
    /// a square root.
    /// </summary>
    public const float PATHFINDING_PLAYER_MAX_MOVE_DISTANCE_SQ = 5f * 5f;
    public const float PATHFINDING_PLAYER_FIND_CURRENT_NODE_DISTANCE = 0.5f;
    public const float PATHFINDING_PLAYER_FIND_START_DISTANCE = 1f;
    public const float PATHFINDING_FIND_NEIGHBOR_RADIUS = 2.7f;
    /// <summary>
    /// Computed at compile time from the radius above, 2.7 * 2.7 ≈ 7.29, so editing the radius
    /// keeps the two values in step.
    /// </summary>
    public const float PATHFINDING_FIND_NEIGHBOR_RADIUS_SQ = PATHFINDING_FIND_NEIGHBOR_RADIUS * PATHFINDING_FIND_NEIGHBOR_RADIUS;

    // Pathfinding Task Specific (find global pathing task)
    public const float PATHFINDING_DISTANCE_EQUAL_TOLERANCE = 0.01f; // care for rounding

    // Camera Culler
    public const int CAMERA_CULLER_CUBES_PER_BATCH = 100;
    /// <summary>
    /// Twice the normal batch, 100 * 2 = 200.
    /// </summary>
    public const int CAMERA_CULLER_CUBES_PER_BATCH_FOCUS = CAMERA_CULLER_CUBES_PER_BATCH * 2;
    /// <summary>
    /// Squared, 300 * 300 = 90000, which stands for a 300-unit distance.
    /// </summary>
    public const float CAMERA_CULLER_DISTANCE_SQ = 300f * 300f;
    /// <summary>
    /// If read as viewport coordinates, -0.4 and 1.4 widen the normal 0 to 1 span by 0.4 on each
    /// side, so objects just outside the view still count as inside.
    /// </summary>
    public const float CAMERA_CULLER_FRUSTUM_MIN_DEFAULT = -0.4f;
    public const float CAMERA_CULLER_FRUSTUM_MAX_DEFAULT = 1.4f;
    public const float CAMERA_CULLER_FRUSTUM_DEPTH_DEFAULT = -20f;
    public const float CAMERA_CULLER_START_PAUSE = 2f;
    /// <summary>
    /// 60 frames is one second at APP_TARGET_FRAME_RATE and two seconds at
    /// APP_TARGET_FRAME_RATE_SLOW.
    /// </summary>
    public const int CAMERA_CULLER_DEACTIVATION_PROTECTION_FRAMES = 60;
    public const int CAMERA_CULLER_ACTIVATION_PROTECTION_FRAMES = 60;

    // Movement
    public const float MOVEMENT_TO_NEW_NODE_DURATION = 0.125f; // MUST BE FASTER THAN PATHFINDING_NODE_UPDATE_INTERVAL
    public const float MOVEMENT_TURN_RATE = 0.25f;
    /// <summary>
    /// Static readonly rather than const because Animator.StringToHash is a method call. Each hash
    /// is computed once during type initialization, so callers pass an int instead of hashing the
    /// parameter name on every use.
    /// </summary>
    public static readonly int MOVEMENT_ANIMATION_VAR_STATE = Animator.StringToHash("State");
    public static readonly int MOVEMENT_ANIMATION_VAR_SPEED = Animator.StringToHash("Speed");
    public static readonly int ANIMATION_VAR_ACTIVE = Animator.StringToHash("Active");
    public const float MOVEMENT_SURFACE_RAY_RISE_DISTANCE = 9.9f; // how high to start ray from (faster if closer)
    /// <summary>
    /// Derived as 8 + 2 = 10, which is 0.1 longer than MOVEMENT_SURFACE_RAY_RISE_DISTANCE.
    /// </summary>
    public const float MOVEMENT_SURFACE_RAY_DISTANCE = PATHFINDING_SURFACE_RAYCASTING_LENGTH + 2f; // extra to make sure it terminates

    // NPC
    public const float NPC_STRAIGHT_TOLERANCE = 1f;

    // SFX
    public const string SFX_LEVEL_COMPLETE = "levelComplete";
    public const string SFX_CUBE_MOVE = "cubeMove";
    public const string SFX_TOUCH = "touch";
    public const string SFX_PORTAL_TELEPORT = "portalTeleport";
    public const string SFX_SWITCH_ACTIVATE = "switchActivate";
    public const string SFX_CUBE_LOCKED = "cubeLocked2";
    public const string SFX_FIREBREAK = "firebreak";

    // Session Save / Resume
    public const float SESSION_SAVE_SESSION_RESTORE_ROTATION_DELAY = CUBE_ROTATION_DURATION * 2;

    // FireBreak Puzzle
    public const float FIREBREAK_GLOW_DEACTIVATION_RATE = 0.01f;
    /// <summary>
    /// Stored as a per-step rate of 0.01, so a full drop from 1 to 0 takes 100 steps.
    /// </summary>
    public const float FIREBREAK_GLOW_FACE_SLEEP = 0.5f;

    // Rating
    public const string LEVEL_PAYWALL = "M1L5";
    /// <summary>
    /// The readonly modifier fixes the array reference but not its elements, so entries can still
    /// be overwritten at runtime.
    /// </summary>
    public static readonly string[] LEVELS_FOR_REVIEW_PROMPTS = new string[] { "M2L3", "M3L2" };

    // Debug
    public const float DEBUG_PATHFINDING_NODE_VIS_DURATION = 0.5f;
    /// <summary>
    /// Three debug display times, kept separate from gameplay timings so they can change without
    /// affecting play.
    /// </summary>
    public const float DEBUG_FACE_DETECTION_VIS_DURATION = 5f;
    public const float DEBUG_FACE_TRACKING_RAY_DURATION = 1f;

    /// <summary>
    /// Runs once, after every static field initializer above, and before the first access to any
    /// non-const static member. Reading only consts never triggers it.
    /// </summary>
    static Constants()
    {
        // the first level is the scene that follows the intro video in the build order
        int introVideoIndex = SceneUtility.GetBuildIndexByScenePath("Assets/Scenes/IntroVideo.unity");
        // Looks up the intro video's build index and takes the scene one place after it in the
        // build order. If the intro path is not in the build list, the lookup gives -1, so index 0
        // is used. The file name is then stripped of folder and extension to give the scene name.
        SCENE_FIRST_LEVEL = Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(introVideoIndex + 1));
    }
}
