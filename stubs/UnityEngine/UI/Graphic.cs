// Stand-in for UnityEngine.UI Graphic, MaskableGraphic, Text, Image, RawImage and UnityEngine.EventSystems.UIBehaviour (Unity UI, not available here): colours and materials only; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;
        Material m_Material;

        /// <summary>
        /// Unity takes this from the canvas default material. The stub instead builds its own from
        /// the UI/Default shader on first use and caches it.
        /// </summary>
        public static Material defaultGraphicMaterial => s_DefaultMaterial != null ? s_DefaultMaterial : s_DefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };

        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultGraphicMaterial;
            set => m_Material = value;
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : MaskableGraphic { }

    public class RawImage : MaskableGraphic { }
}
