using UnityEngine;
#if UNITY_EDITOR
using UnityEditor.SceneManagement;
#endif

[ExecuteInEditMode]
public class LevelConfig : MonoBehaviour, ICheckConfig
{
    [Header("Level Config in /Config/LevelConfig/")]
    public LevelConfigData levelConfigData;

    [Space(5)] 
    [Header("Camera Settings")]
    public Transform cameraStartingPosition;

    private Beacon targetBeacon;

    public Beacon TargetBeacon
    {
        get
        {
            return targetBeacon;
        }
    }

    public AudioClip[] BackgroundMusicPlaylist
    {
        get
        {
            return levelConfigData.backgroundMusicPlaylist;
        }
    }

    public Sprite OpeningStorySprite
    {
        get
        {
            return levelConfigData.openingStorySprite;
        }
    }

    public Sprite ClosingStorySprite
    {
        get
        {
            return levelConfigData.closingStorySprite;
        }
    }

    public LevelConfigData NextLevelData
    {
        get
        {
            return levelConfigData.nextLevelData;
        }
    }

    private void Start()
    {        
        targetBeacon = FindObjectOfType<Beacon>();
    }

    public void CheckConfigAtLevelSave()
    {
        ShaderChecker sc = gameObject.GetComponent<ShaderChecker>();
        if (sc == null)
        {
            sc = gameObject.AddComponent<ShaderChecker>();
        }

        // Check for Player Character
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        if (players.Length == 0)
        {
            Debug.LogWarning("LevelConfig: Did NOT find any GameObjects tagged as Player", this);
        }


        // Level Configuration ScriptableObject
        if (levelConfigData == null)
        {
            Debug.LogWarning("LevelConfig: Please set Scene's levelConfigData ScriptableObject. <<------ This is a big deal", this);
        }
        else if (levelConfigData.skyLighting == null)
        {
            Debug.LogWarning("LevelConfig: Please set Sky Lighting in the levelConfigData ScriptableObject.", this);
        }

        // Target Beacon
        if (targetBeacon == null)
        {
            Debug.LogWarning("LevelConfig: Could NOT locate target Beacon required to end the level.", this);
        }
        Beacon[] beacons = FindObjectsOfType<Beacon>();
        if (beacons.Length > 1)
        {
            Debug.LogWarning("LevelConfig: Found more than one Beacon.  Please remove all except the final Beacon.", this);
        }

        // Find Cube Controls in Scene
        GameObject[] cubes = GameObject.FindGameObjectsWithTag("Cube Control");
        if(cubes.Length > 0)
        {
            Debug.LogError("Found Cube Controls in Level:" + cubes.Length + " <---- need to delete Cube Controls from Scene! Don't Break Prefabs!!", this);
        }

        // Check SceneLighting on Cube Manager
        if (GetComponent<SceneLighting>() == null)
        {
            Debug.LogWarning("LevelConfig: Could NOT locate SceneLighting component on CubeManager. Please add.", this);
        }
    }

    public void CheckConfigAtRunTime()
    {
    }
}
