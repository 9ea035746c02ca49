// Stand-in for Unity's Shader, Material and MaterialPropertyBlock (not the engine): named shaders, and colour and
// float properties kept by name or property id and given back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

        Shader() { }

        /// <summary>The shader of that name; one object a name. There are no shader files, so every name is found.</summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }

        /// <summary>The id of a property name: the same name always gives the same id.</summary>
        public static int PropertyToID(string name)
        {
            if (!propertyIds.TryGetValue(name, out int id))
            {
                id = propertyIds.Count + 1;
                propertyIds[name] = id;
            }
            return id;
        }
    }

    /// <summary>Colour and float values by property id, shared by Material and MaterialPropertyBlock.</summary>
    internal sealed class PropertyValues
    {
        internal readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        internal void CopyTo(PropertyValues other) { CopyTo(other.colors, other.floats); }

        internal void CopyTo(Dictionary<int, Color> otherColors, Dictionary<int, float> otherFloats)
        {
            Copy(colors, otherColors);
            Copy(floats, otherFloats);
        }

        internal static void Copy<T>(Dictionary<int, T> from, Dictionary<int, T> to)
        {
            to.Clear();
            foreach (KeyValuePair<int, T> p in from) to[p.Key] = p.Value;
        }

        internal void SetColor(string name, Color value) { colors[Shader.PropertyToID(name)] = value; }
        internal Color GetColor(string name) { return colors.TryGetValue(Shader.PropertyToID(name), out Color c) ? c : default(Color); }
        internal void SetFloat(int nameID, float value) { floats[nameID] = value; }
        internal float GetFloat(string name) { return floats.TryGetValue(Shader.PropertyToID(name), out float f) ? f : 0f; }
    }

    public class Material : Object
    {
        internal readonly PropertyValues values = new PropertyValues();

        /// <summary>The renderer or text whose own copy this is, if any.</summary>
        internal Object owner;

        public Shader shader { get; set; }

        /// <summary>A material of the shader, its main colour ("_Color") white as shaders default it.</summary>
        public Material(Shader shader)
        {
            this.shader = shader;
            values.colors[Shader.PropertyToID("_Color")] = Color.white;
        }

        /// <summary>A copy of the source: its shader, name and property values.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            source.values.CopyTo(values);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value) { values.SetColor(name, value); }
        public Color GetColor(string name) { return values.GetColor(name); }
        public void SetFloat(string name, float value) { values.SetFloat(Shader.PropertyToID(name), value); }
        public float GetFloat(string name) { return values.GetFloat(name); }
        public void SetFloat(int nameID, float value) { values.SetFloat(nameID, value); }
    }

    /// <summary>Per-renderer property overrides, copied in and out of a Renderer.</summary>
    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertyValues values = new PropertyValues();

        public void SetColor(string name, Color value) { values.SetColor(name, value); }
        public Color GetColor(string name) { return values.GetColor(name); }
        public void SetFloat(string name, float value) { values.SetFloat(Shader.PropertyToID(name), value); }
        public float GetFloat(string name) { return values.GetFloat(name); }
    }
}
