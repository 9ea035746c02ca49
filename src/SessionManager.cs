using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Saves a level's state at its checkpoints and restores it when the level is continued.
/// Sits on the Cube Manager. During play it records the activations of base CubeActionBrokers
/// and the cubes that finished a rotation; a SessionCheckpoint commits them to the player prefs.
/// Objects are known by their saved IDs (cabInstanceID, crcInstanceID); an object whose ID was
/// not set when the level was saved is given its index in the level's hierarchy, which is the
/// same at every load.
/// </summary>
public class SessionManager : MonoBehaviour
{
    private const string RECORD_CAB = "CAB";
    private const string RECORD_CHECKPOINT = "Checkpoint";
    private const string RECORD_CRC = "CRC";

    private List<CubeActionBroker> cubeActionBrokers;
    private List<CubeRotationControl> cubeRotationControls;

    // CAB activations and checkpoints reached, in the order they happened
    private readonly List<string> records = new List<string>();

    // cubes that finished a rotation (saved as their rotation at the checkpoint)
    private readonly HashSet<int> rotatedCubeIDs = new HashSet<int>();

    /// <summary>
    /// Gets whether the player is continuing this level from a save of this build.
    /// </summary>
    public bool IsContinuing
    {
        get
        {
            return PlayerGameState.IsContinuingGame
                && PlayerGameState.CurrentLevel == LevelName
                && PlayerGameState.Save_BuildVersion == VersionBuild.build;
        }
    }

    private string LevelName
    {
        get
        {
            LevelConfig levelConfig = GetComponent<LevelConfig>();
            return levelConfig != null && levelConfig.levelConfigData != null ? levelConfig.levelConfigData.name : string.Empty;
        }
    }

    private void Awake()
    {
        cubeActionBrokers = FindInLevel<CubeActionBroker>();
        for (int i = 0; i < cubeActionBrokers.Count; i++)
        {
            if (cubeActionBrokers[i].cabInstanceID == -1)
            {
                cubeActionBrokers[i].cabInstanceID = i;
            }
        }

        cubeRotationControls = FindInLevel<CubeRotationControl>();
        for (int i = 0; i < cubeRotationControls.Count; i++)
        {
            if (cubeRotationControls[i].crcInstanceID == -1)
            {
                cubeRotationControls[i].crcInstanceID = i;
            }
        }
    }

    private void Start()
    {
        if (IsContinuing)
        {
            StartCoroutine(RestoreCR());
        }
    }

    /// <summary>
    /// Records that a base CubeActionBroker was activated or deactivated.
    /// </summary>
    public void TrackCAB(int cabInstanceID, bool activated)
    {
        records.Add(Join(RECORD_CAB, cabInstanceID, activated ? 1 : 0));
    }

    /// <summary>
    /// Records that a cube finished a rotation.
    /// </summary>
    public void TrackCRC(int crcInstanceID)
    {
        rotatedCubeIDs.Add(crcInstanceID);
    }

    /// <summary>
    /// Saves the level's state at the checkpoint whose CubeActionBroker has this ID.
    /// </summary>
    public void Commit(int cabInstanceID)
    {
        records.Add(Join(RECORD_CHECKPOINT, cabInstanceID));
        List<string> state = new List<string>(records);
        foreach (int id in rotatedCubeIDs)
        {
            CubeRotationControl cube = cubeRotationControls.Find(c => c.crcInstanceID == id);
            if (cube != null)
            {
                Quaternion rotation = cube.transform.localRotation;
                state.Add(Join(RECORD_CRC, id, rotation.x, rotation.y, rotation.z, rotation.w));
            }
        }

        Vector3 worldUp = CameraManager.GetWorldUpTransform().eulerAngles;
        PlayerGameState.CurrentLevel = LevelName;
        PlayerGameState.Save_BuildVersion = VersionBuild.build;
        PlayerGameState.Save_StateData = string.Join(Constants.PREFS_SAVE_STATE_DATA_TOKEN.ToString(), state);
        PlayerGameState.Save_PlayerCABID = cabInstanceID;
        PlayerGameState.Save_RotationData = Join(worldUp.x, worldUp.y, worldUp.z, DIGUtil.GetCameraManager().CameraRotation);
    }

    /// <summary>
    /// Clears the saved state and makes the next level the one to continue.
    /// </summary>
    public void SetSaveToNextLevel(string nextLevel)
    {
        records.Clear();
        rotatedCubeIDs.Clear();
        PlayerGameState.CurrentLevel = nextLevel;
        PlayerGameState.Save_BuildVersion = VersionBuild.build;
        PlayerGameState.Save_StateData = string.Empty;
        PlayerGameState.Save_PlayerCABID = -1;
        PlayerGameState.Save_RotationData = string.Empty;
    }

    private IEnumerator RestoreCR()
    {
        // Let the level's objects start first (brokers find their cubes, switches reset)
        yield return null;

        foreach (string record in PlayerGameState.Save_StateData.Split(new[] { Constants.PREFS_SAVE_STATE_DATA_TOKEN }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] fields = record.Split(Constants.PREFS_SAVE_STATE_DATA_TOKEN_SUB);
            int id = int.Parse(fields[1], CultureInfo.InvariantCulture);
            if (fields[0] == RECORD_CRC)
            {
                // Absolute rotation, after the brokers' rotations have been replayed
                rotatedCubeIDs.Add(id);
                CubeRotationControl cube = cubeRotationControls.Find(c => c.crcInstanceID == id);
                if (cube != null)
                {
                    cube.transform.localRotation = new Quaternion(ParseFloat(fields[2]), ParseFloat(fields[3]), ParseFloat(fields[4]), ParseFloat(fields[5]));
                }
                continue;
            }

            records.Add(record);
            CubeActionBroker cab = cubeActionBrokers.Find(c => c.cabInstanceID == id);
            if (cab == null)
            {
                continue;
            }

            // A checkpoint only marks itself reached; a broker replays its action
            bool activated = fields[0] == RECORD_CHECKPOINT || fields[2] == "1";
            if (fields[0] == RECORD_CAB)
            {
                if (activated)
                {
                    cab.ActivateImmediate();
                }
                else
                {
                    cab.DeactivateImmediate();
                }
            }

            // SessionCheckpoint, SpinSwitch, SwitchInteractable, KingSwoopTrigger, LockedObject
            cab.gameObject.SendMessage("Restore", activated, SendMessageOptions.DontRequireReceiver);
        }

        // The player stands at the committed checkpoint
        CubeActionBroker checkpoint = cubeActionBrokers.Find(c => c.cabInstanceID == PlayerGameState.Save_PlayerCABID);
        PlayerManager playerManager = GetComponent<PlayerManager>();
        if (checkpoint != null && playerManager != null && playerManager.GetActivePlayer() != null)
        {
            playerManager.GetActivePlayer().transform.position = checkpoint.transform.position;
            playerManager.GetActivePlayer().transform.rotation = checkpoint.transform.rotation;
        }

        // World up and camera spin, once the camera has been set up for the level
        yield return new WaitForSeconds(Constants.SESSION_SAVE_SESSION_RESTORE_ROTATION_DELAY);
        string[] rotation = PlayerGameState.Save_RotationData.Split(Constants.PREFS_SAVE_STATE_DATA_TOKEN_SUB);
        if (rotation.Length == 4)
        {
            GetComponent<WorldFlip>().SetWorldRotation(Quaternion.Euler(ParseFloat(rotation[0]), ParseFloat(rotation[1]), ParseFloat(rotation[2])));
            CameraManager cameraManager = DIGUtil.GetCameraManager();
            for (int i = 0; i < 4 && !Mathf.Approximately(cameraManager.CameraRotation, ParseFloat(rotation[3])); i++)
            {
                cameraManager.RotateCameraRight();
            }
        }
    }

    /// <summary>
    /// All components of this type in the level's scene, in hierarchy order.
    /// </summary>
    private List<T> FindInLevel<T>()
    {
        List<T> found = new List<T>();
        foreach (GameObject root in gameObject.scene.GetRootGameObjects())
        {
            found.AddRange(root.GetComponentsInChildren<T>(true));
        }
        return found;
    }

    private static string Join(params object[] fields)
    {
        return string.Join(Constants.PREFS_SAVE_STATE_DATA_TOKEN_SUB.ToString(), Array.ConvertAll(fields, f => Convert.ToString(f, CultureInfo.InvariantCulture)));
    }

    private static float ParseFloat(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
