// Stand-in for UnityEngine.MonoBehaviour (Unity engine, not available here): script messages by name, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Only these eight messages are sent by name here, while Unity also sends others, such as
    /// collision, trigger and application messages.
    /// </summary>
    internal enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy }

    public class MonoBehaviour : Behaviour
    {
        internal sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float rate;
        }

        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, MethodInfo[]> messageTables = new Dictionary<Type, MethodInfo[]>();
        static readonly string[] messageNames = Enum.GetNames(typeof(Msg));

        internal readonly MethodInfo[] messages;
        internal bool awoken, started, enableSent;

        public MonoBehaviour()
        {
            var type = GetType();
            if (!messageTables.TryGetValue(type, out messages))
                messageTables[type] = messages = Array.ConvertAll(messageNames, n => FindMethod(type, n));
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) { found = m; break; }
            return methods[(type, name)] = found;
        }

        internal void Send(Msg msg) => Call(messages[(int)msg]);

        internal void Call(MethodInfo m, object arg = null)
        {
            if (m == null) return;
            try
            {
                var result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && gameObject.activeInHierarchy) StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, this);
            }
        }

        internal void DoAwake()
        {
            if (awoken) return;
            awoken = true;
            Send(Msg.Awake);
        }

        internal void DoEnable()
        {
            if (!awoken || enableSent || !enabled || destroyed) return;
            enableSent = true;
            Send(Msg.OnEnable);
        }

        internal void DoDisable()
        {
            if (!enableSent) return;
            enableSent = false;
            Send(Msg.OnDisable);
        }

        internal static void RunStarts()
        {
            foreach (var b in all.ToArray())
            {
                if (b.started || !b.enableSent || b.destroyed) continue;
                b.started = true;
                b.Send(Msg.Start);
            }
        }

        internal static void Broadcast(Msg msg)
        {
            all.RemoveAll(b => b.destroyed);
            foreach (var b in all.ToArray())
                if (b.messages[(int)msg] != null && b.started && b.enableSent && !b.destroyed) b.Send(msg);
        }

        /// <summary>
        /// Only the IEnumerator form exists here, while Unity can also start and stop a coroutine
        /// by method name.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Coroutine.all.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Coroutine.all)
                if (ReferenceEquals(c.owner, this) && c.routine == routine) c.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Coroutine.all)
                if (ReferenceEquals(c.owner, this)) c.done = true;
        }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            invokes.Add(new Invocation { owner = this, method = methodName, due = Time.Now + time, rate = repeatRate });
        public void CancelInvoke() => invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
        public void CancelInvoke(string methodName) =>
            invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);

        internal static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.due > Time.Now + 1e-9 || !invokes.Contains(i)) continue;
                if (i.owner.destroyed || i.rate <= 0f) invokes.Remove(i);
                else i.due += i.rate;
                if (i.owner.destroyed) continue;
                var m = FindMethod(i.owner.GetType(), i.method);
                if (m == null) Debug.LogError($"Trying to Invoke method: {i.owner.GetType().Name}.{i.method} couldn't be called.");
                else i.owner.Call(m);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, FixedUpdate, Routine, Operation }

        internal static readonly List<Coroutine> all = new List<Coroutine>();
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        Wait wait;
        int frame;
        double until;
        object target;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal void Step()
        {
            while (!done)
            {
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex, owner);
                    done = true;
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) Finish();
                    continue;
                }
                target = e.Current;
                if (target is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                frame = Time.frameCount + 1;
                wait = target switch
                {
                    WaitForSeconds _ => Wait.Seconds,
                    WaitForEndOfFrame _ => Wait.EndOfFrame,
                    WaitForFixedUpdate _ => Wait.FixedUpdate,
                    Coroutine _ => Wait.Routine,
                    AsyncOperation _ => Wait.Operation,
                    _ => Wait.Frame
                };
                if (target is WaitForSeconds w) until = Time.Now + w.seconds;
                return;
            }
        }

        void Finish()
        {
            done = true;
            foreach (var c in all.ToArray())
                if (!c.done && c.wait == Wait.Routine && ReferenceEquals(c.target, this)) c.Step();
        }

        bool Ready(Wait phase)
        {
            if (phase != Wait.Frame) return wait == phase;
            if (Time.frameCount < frame) return false;
            switch (wait)
            {
                case Wait.Frame: return true;
                case Wait.Seconds: return Time.Now >= until - 1e-9;
                case Wait.Routine: return ((Coroutine)target).done;
                case Wait.Operation: return ((AsyncOperation)target).isDone;
                default: return false;
            }
        }

        internal static void Resume(Wait phase)
        {
            all.RemoveAll(c => c.done);
            foreach (var c in all.ToArray())
                if (!c.done && c.Ready(phase)) c.Step();
        }
    }
}
