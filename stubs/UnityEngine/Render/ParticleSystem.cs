// Stand-in for UnityEngine.ParticleSystem and its modules (Unity engine, not available here): play state, playback time and settings; no particles are simulated or drawn.
namespace UnityEngine
{
    /// <summary>
    /// MainModule and ShapeModule read and write the fields of the system they came from. Play,
    /// Pause, Stop and Simulate act on the system and, by default, on every ParticleSystem under
    /// it, including ones on inactive GameObjects. Only a few of Unity's shape types are listed,
    /// with Unity's numbers.
    /// </summary>
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Hemisphere = 2,
        Cone = 4,
        Box = 5,
        Mesh = 6
    }

    public enum ParticleSystemMeshShapeType
    {
        Vertex = 0,
        Edge = 1,
        Triangle = 2
    }

    public sealed class ParticleSystem : Component
    {
        float m_Duration = 5f, m_SimulationSpeed = 1f;
        bool m_Loop = true, m_UseUnscaledTime;
        MinMaxCurve m_StartLifetime = 5f;
        ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        ParticleSystemMeshShapeType m_MeshShapeType;
        Mesh m_Mesh;
        Vector3 m_ShapeScale = Vector3.one;
        /// <summary>
        /// Unlike Unity, time does not advance while the system plays. Only the time setter,
        /// Simulate and Stop change it.
        /// </summary>
        float m_Time;

        bool m_Playing, m_Paused;

        // A system on an inactive GameObject is not running.
        public bool isPlaying => m_Playing && gameObject.activeInHierarchy;
        public bool isPaused => m_Paused && gameObject.activeInHierarchy;
        public bool isStopped => !isPlaying && !isPaused;
        public bool useAutoRandomSeed { get; set; } = true;
        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public float time
        {
            get => m_Time;
            set => m_Time = Wrap(value);
        }

        float Wrap(float t)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            return t < m_Duration ? t : m_Loop && m_Duration > 0f ? t % m_Duration : m_Duration;
        }

        ParticleSystem[] Targets(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        // Like Unity, a system on an inactive GameObject does not start.
        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (ps.gameObject.activeInHierarchy)
                {
                    ps.m_Playing = true;
                    ps.m_Paused = false;
                }
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (ps.m_Playing)
                {
                    ps.m_Playing = false;
                    ps.m_Paused = true;
                }
            }
        }

        /// <summary>
        /// stopBehavior is ignored. Both behaviors stop the system and reset its time to 0, since
        /// there are no live particles to let finish or remove.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.m_Playing = ps.m_Paused = false;
                ps.m_Time = 0f;
            }
        }

        // There are no live particles to remove.
        public void Clear(bool withChildren = true) { }

        // Fast-forwards by t seconds (from the start when restart is set), then leaves the system paused, as Unity does.
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.time = (restart ? 0f : ps.m_Time) + t;
                ps.m_Playing = false;
                ps.m_Paused = true;
            }
        }

        /// <summary>
        /// Only the constant forms of Unity's MinMaxCurve are kept, with no mode and no curves.
        /// </summary>
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                constantMin = 0f;
                constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
            }

            public float constantMin { get; set; }
            public float constantMax { get; set; }

            public float constant
            {
                get => constantMax;
                set => constantMax = value;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration { get => m_System.m_Duration; set => m_System.m_Duration = value; }
            public bool loop { get => m_System.m_Loop; set => m_System.m_Loop = value; }
            public MinMaxCurve startLifetime { get => m_System.m_StartLifetime; set => m_System.m_StartLifetime = value; }
            public bool useUnscaledTime { get => m_System.m_UseUnscaledTime; set => m_System.m_UseUnscaledTime = value; }
            public float simulationSpeed { get => m_System.m_SimulationSpeed; set => m_System.m_SimulationSpeed = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_System;

            internal ShapeModule(ParticleSystem system)
            {
                m_System = system;
            }

            public ParticleSystemShapeType shapeType { get => m_System.m_ShapeType; set => m_System.m_ShapeType = value; }
            public ParticleSystemMeshShapeType meshShapeType { get => m_System.m_MeshShapeType; set => m_System.m_MeshShapeType = value; }
            public Mesh mesh { get => m_System.m_Mesh; set => m_System.m_Mesh = value; }
            public Vector3 scale { get => m_System.m_ShapeScale; set => m_System.m_ShapeScale = value; }
        }
    }
}

namespace UnityEngine.ParticleSystemJobs
{
    // Only here so `using UnityEngine.ParticleSystemJobs;` resolves; particle jobs are not supported.
    public interface IJobParticleSystem { }
}
