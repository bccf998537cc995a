// Stand-in for DOTween (Demigiant tweening library, not available here): tweens run on the stand-in's frames, updated by a hidden runner MonoBehaviour.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only Linear and OutQuad exist here, unlike DOTween's full set of eases. Evaluate treats
    /// every ease other than Linear as OutQuad, t * (2 - t), so at t = 0.5 the value has covered
    /// 0.75 of the distance.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad
    }

    public static class DOTween
    {
        /// <summary>
        /// Only the float form of To exists here, while DOTween offers it for many value types.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new Tweener<float>(null, getter, setter, (s, t) => s + (endValue - s) * t, duration));
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            TweenRunner.Instance.tweens.Add(tween);
            return tween;
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate, active = true, playing = true, started, completed;
        internal TweenCallback onComplete;

        internal abstract void Startup();
        internal abstract void Apply(float t);

        internal void Update(float deltaTime)
        {
            if (!active || !playing)
            {
                return;
            }
            if (target is Object o && o == null)
            {
                active = false;
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed += deltaTime;
            if (elapsed < duration)
            {
                Apply(Evaluate(elapsed / duration));
            }
            else
            {
                Finish();
            }
        }

        // Jumps to the end, fires OnComplete once, then the tween is killed (DOTween's autoKill default).
        internal void Finish()
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            completed = true;
            Apply(1f);
            try
            {
                onComplete?.Invoke();
            }
            finally
            {
                active = false;
            }
        }

        float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                default:
                    return t * (2f - t);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class Tweener<T> : Tweener
    {
        readonly DOGetter<T> m_Getter;
        readonly DOSetter<T> m_Setter;
        readonly Func<T, float, T> m_Evaluate;
        T m_Start;

        // evaluate maps the value captured when the tween starts and the eased position (0..1) to the value to set.
        internal Tweener(object target, DOGetter<T> getter, DOSetter<T> setter, Func<T, float, T> evaluate, float duration)
        {
            this.target = target;
            this.duration = duration;
            m_Getter = getter;
            m_Setter = setter;
            m_Evaluate = evaluate;
        }

        internal override void Startup() => m_Start = m_Getter();
        internal override void Apply(float t) => m_Setter(m_Evaluate(m_Start, t));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null && t.active)
            {
                if (complete && !t.completed)
                {
                    t.Finish();
                }
                t.active = false;
            }
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.playing = false;
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.playing = true;
            }
            return t;
        }

        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing && !t.completed;
    }

    // Lives on a DontDestroyOnLoad GameObject; when the engine is reset the object is destroyed and its tweens go with it.
    internal sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner s_Instance;
        internal readonly List<Tween> tweens = new List<Tween>();

        internal static TweenRunner Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideInHierarchy };
                    DontDestroyOnLoad(go);
                    s_Instance = go.AddComponent<TweenRunner>();
                }
                return s_Instance;
            }
        }

        void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                try
                {
                    t.Update(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    // DOTween's safe mode: a failing tween is reported and killed, the others go on.
                    t.active = false;
                    Debug.LogWarning("DOTween: a tween was killed after an error: " + e);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }
}
