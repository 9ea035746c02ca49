/*
 * An asset, created from the Create menu, that bundles a skybox, ambient and light colours, light
 * intensity, a post-processing profile and shadow strength.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

[CreateAssetMenu(menuName = "Roterra/Sky Lighting")]
public class SkyLighting : ScriptableObject
{
    public Material skybox;
    public Color ambientColor = DIGUtil.HexToColor("CCCCCC");
    public Color lightColor = DIGUtil.HexToColor("FFFFFF");
    public float lightIntensity = 1.0f;
    public PostProcessingProfile postProcessing;
    /// <summary>
    /// The 0 to 1 limit is enforced only by the inspector slider.
    /// </summary>
    [Range(0, 1)]
    public float lightShadowStrength = 0.65f;
}
