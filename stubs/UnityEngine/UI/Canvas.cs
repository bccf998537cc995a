// Stand-in for UnityEngine.Canvas (Unity UI, not available here): the camera a screen-space canvas is drawn for; nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
}
