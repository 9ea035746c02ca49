// Stand-in for Unity's immediate-mode GUI and Gizmos (not the engine): GUI.Label records its text in
// UnityHost.GuiLabels; styles keep their settings; Gizmos draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        static GUISkin skinValue;

        public static GUISkin skin
        {
            get { return skinValue ?? (skinValue = ScriptableObject.CreateInstance<GUISkin>()); }
            set { skinValue = value; }
        }

        public static void Label(Rect position, string text)
        {
            UnityHost.GuiLabels.Add(text);
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

        /// <summary>The style of that name, made on first request and kept.</summary>
        public GUIStyle GetStyle(string styleName)
        {
            if (!styles.TryGetValue(styleName, out GUIStyle style))
            {
                style = new GUIStyle { name = styleName };
                styles[styleName] = style;
            }
            return style;
        }
    }

    public sealed class GUIStyle
    {
        public string name { get; set; }
        public int fontSize { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
