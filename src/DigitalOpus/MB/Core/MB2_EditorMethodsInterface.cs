/*
 * Declares two progress-callback delegate types and the TextureBlender interface, a set of
 * per-shader hooks. Those hooks take a material, a shader property name or a pixel color and
 * return a match flag, a color or an equality result.
 */
using UnityEngine;

namespace DigitalOpus.MB.Core {
    public delegate void ProgressUpdateDelegate(string msg, float progress);
    /// <summary>
    /// Same parameters as ProgressUpdateDelegate, but returns a bool to the caller.
    /// </summary>
    public delegate bool ProgressUpdateCancelableDelegate(string msg, float progress);

    public interface TextureBlender
    {
        bool DoesShaderNameMatch(string shaderName);
        void OnBeforeTintTexture(Material sourceMat, string shaderTexturePropertyName);
        Color OnBlendTexturePixel(string shaderPropertyName, Color pixelColor);

        //textureEditorMethods need to compare materials to detect when various different objects can be combined together
        //into a texture atlas. This means comparing the non texture properties of 2 shaders. Those properties
        //will be tinted texture properties, emmissions, bump levels,etc... This method is used so that 
        //textureEditorMethods have a way of checking what properties are necessary to be compared. If there is no way
        //to set the value of this property (Using the component gui) then it should be ignored.
        bool NonTexturePropertiesAreEqual(Material a, Material b);
        void SetNonTexturePropertyValuesOnResultMaterial(Material resultMaterial);
        /// <summary>
        /// Takes a ShaderTextureProperty rather than the plain property name string the other
        /// members use.
        /// </summary>
        Color GetColorIfNoTexture(Material m, ShaderTextureProperty texPropertyName);
    }
}
