// Stand-in for TextMesh Pro's text components (not the engine): text and colour kept as set, and a font material
// of the object's own, made on first read as TextMesh Pro does; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] protected string m_text = "";
        Material fontMaterialInstance;

        public virtual string text { get { return m_text; } set { m_text = value; } }

        public virtual Material fontMaterial
        {
            get
            {
                if (fontMaterialInstance == null || fontMaterialInstance.owner != this)
                {
                    fontMaterialInstance = new Material(Shader.Find("TextMeshPro/Distance Field")) { owner = this };
                }
                return fontMaterialInstance;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
