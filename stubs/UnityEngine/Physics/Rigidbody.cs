// Stand-in for UnityEngine.Rigidbody (Unity engine, not available here): linear motion only, integrated by Physics.Simulate.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        internal Vector3 pendingAcceleration, pendingVelocityChange;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / mass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: pendingVelocityChange += force / mass; break;
                case ForceMode.VelocityChange: pendingVelocityChange += force; break;
            }
        }

        internal bool Frozen(int axis)
        {
            return ((int)constraints & (2 << axis)) != 0;
        }
    }
}
