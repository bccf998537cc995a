// Stand-in for UnityEngine.Animator and AnimatorStateInfo (Unity engine, not available here): keeps parameters and the current state; there are no clips, so state time only changes through Play.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_NormalizedTime;

        public float normalizedTime => m_NormalizedTime;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        AnimatorStateInfo m_State;

        // A stable 32-bit FNV-1a hash of the name.
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)hash;
        }

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => m_Parameters[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Parameters.TryGetValue(id, out object v) && v is float f ? f : 0f;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => m_Parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Parameters.TryGetValue(id, out object v) && v is bool b && b;
        // With no transitions to consume it, a trigger stays set.
        public void SetTrigger(string name) => SetBool(StringToHash(name), true);

        // Unity: a normalizedTime of -Infinity keeps the current time when the state is already playing, else starts it from 0.
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                normalizedTime = stateNameHash == m_State.m_Hash ? m_State.m_NormalizedTime : 0f;
            }
            m_State = new AnimatorStateInfo { m_Hash = stateNameHash, m_NormalizedTime = normalizedTime };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => m_State;
    }
}
