// Stand-in for Unity's Rigidbody and ForceMode (not the engine): a body that makes its colliders send trigger messages and that
// the stand-in's Physics step turns by its angular velocity and moves by its velocity. There is no collision response and no
// gravity fall; torques change the angular velocity with an inertia of 1.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public class Rigidbody : Component
    {
        private Vector3 pendingAngularAcceleration;
        private Vector3 pendingAngularVelocityChange;

        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        /// <summary>Largest angular velocity in radians per second (7 by default, as in Unity).</summary>
        public float maxAngularVelocity { get; set; } = 7f;

        /// <summary>Adds a torque given in the body's local axes; it takes effect at the next physics step.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            Vector3 worldTorque = transform.rotation * torque;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration)
            {
                pendingAngularAcceleration += worldTorque;
            }
            else
            {
                pendingAngularVelocityChange += worldTorque;
            }
        }

        public void AddRelativeTorque(Vector3 torque)
        {
            AddRelativeTorque(torque, ForceMode.Force);
        }

        /// <summary>One physics step: applies the added torques, caps the angular velocity, then turns and moves the body.</summary>
        internal void Step(float deltaTime)
        {
            Vector3 acceleration = pendingAngularAcceleration;
            Vector3 change = pendingAngularVelocityChange;
            pendingAngularAcceleration = Vector3.zero;
            pendingAngularVelocityChange = Vector3.zero;
            if (isKinematic)
            {
                return;
            }
            Vector3 omega = angularVelocity + acceleration * deltaTime + change;
            if (omega.magnitude > maxAngularVelocity)
            {
                omega = omega.normalized * maxAngularVelocity;
            }
            angularVelocity = omega;
            float degrees = omega.magnitude * deltaTime * Mathf.Rad2Deg;
            if (degrees > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(degrees, omega) * transform.rotation;
            }
            if (velocity != Vector3.zero)
            {
                transform.position += velocity * deltaTime;
            }
        }
    }
}
