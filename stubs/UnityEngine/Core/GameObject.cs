// Stand-in for UnityEngine.GameObject (Unity engine, not available here): component container, activation, hierarchy queries, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal int sceneHandle;
        bool active = true, dying;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneHandle = SceneManager.activeHandle;
            all.Add(this);
            Attach(new Transform());
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public bool activeSelf => active;
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeInHierarchy => active && !destroyed && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy);
        public Scene scene => new Scene(transform.root.gameObject.sceneHandle);

        internal static GameObject[] Live()
        {
            all.RemoveAll(g => g.destroyed);
            return all.ToArray();
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is Transform t) transform = t;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) is null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb)
            {
                MonoBehaviour.all.Add(mb);
                if (Host.layingOut) Host.pendingAwake.Add(mb);
                else if (activeInHierarchy)
                {
                    mb.DoAwake();
                    if (activeInHierarchy) mb.DoEnable();
                }
            }
            return c;
        }

        void ReplaceTransform(Transform t)
        {
            var old = transform;
            t.gameObject = this;
            t.lp = old.lp;
            t.lr = old.lr;
            t.ls = old.ls;
            t.parentT = old.parentT;
            t.children.AddRange(old.children);
            foreach (var ch in t.children) ch.parentT = t;
            if (old.parentT is not null) old.parentT.children[old.parentT.children.IndexOf(old)] = t;
            components[0] = transform = t;
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            list.AddRange(go.components.OfType<T>());
            foreach (var ch in go.transform.children)
                if (includeInactive || ch.gameObject.active) Collect(ch.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t is not null; t = t.parentT)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components) if (c is T found) return found;
            return default;
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool was = activeInHierarchy;
            active = value;
            ActiveChanged(was);
        }

        internal void ActiveChanged(bool was)
        {
            bool now = activeInHierarchy;
            if (Host.layingOut || was == now) return;
            if (now) Activate();
            else Deactivate();
        }

        void Activate()
        {
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed || !activeInHierarchy) continue;
                mb.DoAwake();
                if (activeInHierarchy) mb.DoEnable();
            }
            foreach (var ch in transform.children.ToArray())
                if (ch.gameObject.active && activeInHierarchy) ch.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                mb.DoDisable();
                mb.StopAllCoroutines();
            }
            foreach (var ch in transform.children.ToArray())
                if (ch.gameObject.active) ch.gameObject.Deactivate();
        }

        internal override void DestroyNow()
        {
            if (destroyed || dying) return;
            dying = true;
            if (activeInHierarchy) Deactivate();
            foreach (var mb in GetComponentsInChildren<MonoBehaviour>(true))
                if (mb.awoken && !mb.destroyed) mb.Send(Msg.OnDestroy);
            transform.parentT?.children.Remove(transform);
            Kill();
        }

        void Kill()
        {
            destroyed = true;
            foreach (var c in components)
            {
                c.destroyed = true;
                (c as MonoBehaviour)?.StopAllCoroutines();
            }
            foreach (var ch in transform.children) ch.gameObject.Kill();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                var m = MonoBehaviour.FindMethod(mb.GetType(), methodName);
                if (m == null) continue;
                received = true;
                mb.Call(m, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = (rooted ? name.Substring(1) : name).Split('/');
            foreach (var go in Live())
            {
                if (go.name != parts[0] || rooted && go.transform.parentT is not null || !go.activeInHierarchy) continue;
                var t = Transform.FindPath(go.transform, parts, 1, true);
                if (t is not null) return t.gameObject;
            }
            return null;
        }
    }
}
