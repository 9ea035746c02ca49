// Stand-in for Unity's textures and sprites (not the engine): sizes and settings kept as set; no pixels.
namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum RenderTextureFormat
    {
        ARGB32
    }

    public class Texture : Object
    {
        internal int widthValue, heightValue;

        protected Texture() { }

        public virtual int width { get { return widthValue; } }
        public virtual int height { get { return heightValue; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            widthValue = width;
            heightValue = height;
        }
    }

    /// <summary>A render target; Create marks it created.</summary>
    public class RenderTexture : Texture
    {
        bool created;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            widthValue = width;
            heightValue = height;
        }

        public bool Create()
        {
            created = true;
            return true;
        }

        public bool IsCreated() { return created; }
    }

    /// <summary>A part of a texture shown in 2D; rect is its size in pixels.</summary>
    public sealed class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
