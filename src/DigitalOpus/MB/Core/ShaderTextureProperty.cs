/*
 * A shader texture property as handed to TextureBlender.GetColorIfNoTexture.
 */
namespace DigitalOpus.MB.Core
{
    public class ShaderTextureProperty
    {
    }
}
