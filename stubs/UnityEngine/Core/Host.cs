// Stand-in for Unity's player loop (Unity engine, not available here): tests drive the game frame by frame through this class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Every frame advances the clock by this fixed step, unlike Unity's player, which measures
        /// real time between frames.
        /// </summary>
        public static float FrameTime = 1f / 60f;
        public static bool Running { get; private set; }
        internal static bool layingOut;
        internal static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static readonly List<(KeyCode key, int frame)> taps = new List<(KeyCode, int)>();
        static readonly Dictionary<Assembly, MethodInfo[]> initializers = new Dictionary<Assembly, MethodInfo[]>();
        static Action<Scene> layoutScene;

        public static void Start(IList<string> scenePaths, Action<Scene> layout)
        {
            if (scenePaths == null || scenePaths.Count == 0) throw new ArgumentException("At least one scene is needed.", nameof(scenePaths));
            layingOut = false;
            foreach (var go in GameObject.Live())
                if (go.transform.parentT is null) Object.DestroyImmediate(go);
            GameObject.all.Clear();
            MonoBehaviour.all.Clear();
            MonoBehaviour.invokes.Clear();
            Coroutine.all.Clear();
            Object.pendingDestroys.Clear();
            pendingAwake.Clear();
            taps.Clear();
            SceneManager.Reset(scenePaths);
            Time.Reset();
            Input.Reset();
            Physics.ResetState();
            layoutScene = layout;
            Running = true;
            var methods = Initializers(layout);
            RunInitializers(methods, true);
            // as in Unity's player, sceneLoaded for the first scene comes after the AfterSceneLoad initializers
            SceneManager.LoadNow(0, false);
            RunInitializers(methods, false);
            SceneManager.RaiseLoaded(SceneManager.GetActiveScene());
        }

        internal static void Layout(Scene scene)
        {
            layingOut = true;
            try { layoutScene?.Invoke(scene); }
            finally { layingOut = false; }
            var created = pendingAwake.ToArray();
            pendingAwake.Clear();
            foreach (var mb in created)
            {
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                mb.DoAwake();
                if (mb.gameObject.activeInHierarchy) mb.DoEnable();
            }
        }

        public static void Frame()
        {
            if (!Running) throw new InvalidOperationException("Call Host.Start first.");
            SceneManager.ProcessPending();
            Input.BeginFrame();
            Time.BeginFrame(FrameTime);
            MonoBehaviour.RunStarts();
            while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-7)
            {
                Time.fixedTimeD += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    MonoBehaviour.Broadcast(Msg.FixedUpdate);
                    Physics.Simulate(Time.fixedDeltaTime);
                    Coroutine.Resume(Coroutine.Wait.FixedUpdate);
                }
                finally { Time.inFixedStep = false; }
            }
            MonoBehaviour.RunStarts();
            MonoBehaviour.Broadcast(Msg.Update);
            Coroutine.Resume(Coroutine.Wait.Frame);
            MonoBehaviour.RunInvokes();
            MonoBehaviour.Broadcast(Msg.LateUpdate);
            Camera.RenderAll();
            Coroutine.Resume(Coroutine.Wait.EndOfFrame);
            Object.ProcessDestroys();
            SceneManager.ProcessPending();
            foreach (var tap in taps.ToArray())
            {
                if (tap.frame > Time.frameCount) continue;
                taps.Remove(tap);
                Input.Release(tap.key);
            }
        }

        public static void Advance(float seconds)
        {
            double end = Time.unscaledD + seconds - 1e-6;
            while (Time.unscaledD < end) Frame();
        }

        public static void Press(KeyCode k) => Input.Press(k);
        public static void Release(KeyCode k) => Input.Release(k);
        public static void Tap(KeyCode k)
        {
            Input.Press(k);
            taps.Add((k, Time.frameCount + 1));
        }

        static List<MethodInfo> Initializers(Action<Scene> layout)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            foreach (var name in layout?.Method.DeclaringType?.Assembly.GetReferencedAssemblies() ?? new AssemblyName[0])
            {
                try { assemblies.Add(Assembly.Load(name)); }
                catch (Exception) { }
            }
            var list = new List<MethodInfo>();
            foreach (var asm in assemblies.Distinct())
            {
                if (!initializers.TryGetValue(asm, out var found)) initializers[asm] = found = Scan(asm);
                list.AddRange(found);
            }
            return list;
        }

        static MethodInfo[] Scan(Assembly asm)
        {
            if (asm != typeof(Host).Assembly && asm.GetReferencedAssemblies().All(n => n.Name != "UnityEngine")) return new MethodInfo[0];
            Type[] types;
            try { types = asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            return types.Where(t => !t.ContainsGenericParameters).SelectMany(t => t.GetMethods(flags))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && m.GetParameters().Length == 0).ToArray();
        }

        /// <summary>
        /// Unlike Unity, every load type other than AfterSceneLoad runs in one pass in scan order.
        /// Unity runs SubsystemRegistration, AfterAssembliesLoaded, BeforeSplashScreen and
        /// BeforeSceneLoad as separate, ordered stages.
        /// </summary>
        static void RunInitializers(List<MethodInfo> methods, bool beforeSceneLoad)
        {
            foreach (var m in methods)
            {
                var type = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().loadType;
                if ((type != RuntimeInitializeLoadType.AfterSceneLoad) != beforeSceneLoad) continue;
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }
    }
}
