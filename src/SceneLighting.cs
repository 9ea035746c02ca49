using UnityEngine;

/// <summary>
/// Applies the level's sky lighting (skybox, ambient colour, light colour, intensity and
/// shadow strength) and light rotation from its LevelConfigData when the level starts.
/// Sits on the Cube Manager beside the LevelConfig.
/// </summary>
public class SceneLighting : MonoBehaviour
{
    private void Start()
    {
        LevelConfigData configData = GetComponent<LevelConfig>().levelConfigData;
        SkyLighting skyLighting = configData.skyLighting;
        Light sceneLight = FindSceneLight();

        if (sceneLight != null)
        {
            sceneLight.transform.eulerAngles = configData.sceneLightRotation;
        }

        // LevelConfig warns when a level has no sky lighting
        if (skyLighting == null)
        {
            return;
        }

        RenderSettings.skybox = skyLighting.skybox;
        RenderSettings.ambientLight = skyLighting.ambientColor;

        if (sceneLight != null)
        {
            sceneLight.color = skyLighting.lightColor;
            sceneLight.intensity = skyLighting.lightIntensity;
            sceneLight.shadowStrength = skyLighting.lightShadowStrength;
        }
    }

    /// <summary>
    /// The scene's directional light, or else its first light.
    /// </summary>
    private static Light FindSceneLight()
    {
        Light[] lights = FindObjectsOfType<Light>();
        for (int i = 0; i < lights.Length; i++)
        {
            if (lights[i].type == LightType.Directional)
            {
                return lights[i];
            }
        }

        return lights.Length > 0 ? lights[0] : null;
    }
}
