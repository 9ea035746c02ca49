/*
 * Keeps one post-processing material per shader name, so repeated requests reuse the same
 * instance. Get builds a material on the first request for a name, and Dispose destroys every
 * cached material and empties the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory : IDisposable
    {
        Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        /// <summary>
        /// Shader.Find runs only when the name is not cached yet. An unknown shader throws
        /// ArgumentException and nothing is stored, so the next call searches again. The material
        /// name keeps only the text after the last slash: "Hidden/Post FX/Bloom" becomes "PostFX -
        /// Bloom".
        /// </summary>
        public Material Get(string shaderName)
        {
            Material material;

            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);

                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        public void Dispose()
        {
            var enumerator = m_Materials.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var mat = enumerator.Current.Value;
                GraphicsUtils.Destroy(mat);
            }

            // Clearing after destroying means a later Get builds a fresh material instead of
            // returning a destroyed one.
            m_Materials.Clear();
        }
    }
}
