// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity engine, not available here): parts attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject?.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);

        internal override void DestroyNow()
        {
            // A Transform is silently left in place here, whereas Unity refuses to destroy a
            // Transform and logs an error.
            if (destroyed || this is Transform) return;
            if (this is MonoBehaviour mb)
            {
                mb.DoDisable();
                if (mb.awoken) mb.Send(Msg.OnDestroy);
                mb.StopAllCoroutines();
            }
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (!(this is MonoBehaviour mb) || destroyed || Host.layingOut || !gameObject.activeInHierarchy) return;
                if (value) mb.DoEnable();
                else mb.DoDisable();
            }
        }

        public bool isActiveAndEnabled => on && gameObject.activeInHierarchy;
    }
}
