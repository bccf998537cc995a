// Stand-in for UnityEngine.Object (Unity engine, not available here): identity, Unity-style null checks, Destroy, Find, Instantiate.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public class Object
    {
        static int nextId;
        internal static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        readonly int id = ++nextId;
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override string ToString() => $"{name} ({GetType().FullName})";

        static bool Alive(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !Alive(a) && !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        /// <summary>
        /// Unity's Instantiate can copy any live object. Here it works only for types that override
        /// this method; every other type makes Instantiate throw NotSupportedException.
        /// </summary>
        protected virtual Object InstantiateCopy() => throw new NotSupportedException("Instantiate is not supported for " + GetType().Name);

        public static T Instantiate<T>(T original) where T : Object
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var copy = (T)original.InstantiateCopy();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (Alive(obj)) pendingDestroys.Add((obj, Time.Now + t));
        }
        public static void DestroyImmediate(Object obj)
        {
            if (Alive(obj)) obj.DestroyNow();
        }
        internal virtual void DestroyNow() => destroyed = true;

        internal static void ProcessDestroys()
        {
            var list = pendingDestroys.ToArray();
            pendingDestroys.Clear();
            foreach (var (obj, due) in list)
            {
                if (due <= Time.Now + 1e-9) DestroyImmediate(obj);
                else pendingDestroys.Add((obj, due));
            }
        }

        /// <summary>
        /// Unity applies this only to a root GameObject, or to a component on one, and logs a
        /// warning for anything else. This stub accepts a child and moves its whole root into the
        /// persistent scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (Alive(go)) go.transform.root.gameObject.sceneHandle = SceneManagement.SceneManager.DontDestroyHandle;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindAll(typeof(T)).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindAll(typeof(T)).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => FindAll(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type) => FindAll(type).ToArray();

        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in GameObject.Live())
            {
                if (!go.activeInHierarchy) continue;
                for (int i = 0; i < go.components.Count; i++)
                    if (type.IsInstanceOfType(go.components[i])) yield return go.components[i];
            }
        }
    }
}
