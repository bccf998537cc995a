// Stand-in for UnityEngine.Camera (Unity engine, not available here): holds the camera settings; nothing is drawn, but each frame's render callbacks are sent.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, the camera sends only OnPreRender and OnRenderImage and none of the other
    /// camera callbacks, such as OnPreCull or OnPostRender. The first source handed to the image
    /// effects is a blank temporary texture, because no scene is ever drawn into it.
    /// </summary>
    public class Camera : Behaviour
    {
        static readonly Dictionary<Type, MethodInfo> s_ImageEffects = new Dictionary<Type, MethodInfo>();

        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        // No rendering happens, so the replacement shader has no effect.
        public void SetReplacementShader(Shader shader, string replacementTag) { }

        // Called by the Host after LateUpdate: OnPreRender, then the OnRenderImage chain, on the enabled scripts of every enabled camera.
        internal static void RenderAll()
        {
            foreach (Camera cam in FindObjectsOfType<Camera>())
            {
                if (cam.isActiveAndEnabled)
                {
                    cam.Render();
                }
            }
        }

        void Render()
        {
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                if (mb.isActiveAndEnabled && !mb.destroyed)
                {
                    mb.Call(MonoBehaviour.FindMethod(mb.GetType(), "OnPreRender"));
                }
            }
            var effects = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                if (mb.isActiveAndEnabled && !mb.destroyed && ImageEffect(mb.GetType()) != null)
                {
                    effects.Add(mb);
                }
            }
            if (effects.Count == 0)
            {
                return;
            }
            int w = targetTexture != null ? targetTexture.width : Screen.width;
            int h = targetTexture != null ? targetTexture.height : Screen.height;
            RenderTexture src = RenderTexture.GetTemporary(w, h, 24);
            for (int i = 0; i < effects.Count; i++)
            {
                RenderTexture dst = i == effects.Count - 1 ? targetTexture : RenderTexture.GetTemporary(w, h, 24);
                try
                {
                    ImageEffect(effects[i].GetType()).Invoke(effects[i], new object[] { src, dst });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e, effects[i]);
                }
                RenderTexture.ReleaseTemporary(src);
                src = dst;
            }
        }

        // The most-derived OnRenderImage(RenderTexture source, RenderTexture destination) of any visibility.
        static MethodInfo ImageEffect(Type type)
        {
            if (!s_ImageEffects.TryGetValue(type, out MethodInfo found))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                Type[] args = { typeof(RenderTexture), typeof(RenderTexture) };
                for (Type t = type; found == null && t != null; t = t.BaseType)
                {
                    found = t.GetMethod("OnRenderImage", flags, null, args, null);
                }
                s_ImageEffects[type] = found;
            }
            return found;
        }
    }
}
