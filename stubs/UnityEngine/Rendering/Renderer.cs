// Stand-in for Unity's Renderer family (not the engine): MeshRenderer, SkinnedMeshRenderer, ParticleSystemRenderer and
// LineRenderer keep their enabled state, materials (an instance copy on the first read of .material, as in Unity),
// property block and line positions; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        readonly Dictionary<int, Color> blockColors = new Dictionary<int, Color>();
        readonly Dictionary<int, float> blockFloats = new Dictionary<int, float>();

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>Visible when enabled on an active object (there is no culling here).</summary>
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }

        /// <summary>World bounds of a unit mesh at this transform.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

        /// <summary>The assigned material; a renderer with none gets a default one, as the editor gives it.</summary>
        public Material sharedMaterial
        {
            get
            {
                if (m_Material == null) m_Material = new Material(Shader.Find("Standard")) { name = "Default-Material" };
                return m_Material;
            }
            set { m_Material = value; }
        }

        /// <summary>This renderer's own copy of its material, made on first read and used from then on.</summary>
        public Material material
        {
            get
            {
                Material source = sharedMaterial;
                if (source.owner != this) m_Material = new Material(source) { name = source.name + " (Instance)", owner = this };
                return m_Material;
            }
            set { m_Material = value; }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            PropertyValues.Copy(blockColors, properties.values.colors);
            PropertyValues.Copy(blockFloats, properties.values.floats);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { properties.values.CopyTo(blockColors, blockFloats); }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[2];

        /// <summary>Resizing keeps the positions that remain; new ones are zero.</summary>
        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }

    public sealed class Mesh : Object { }
}
