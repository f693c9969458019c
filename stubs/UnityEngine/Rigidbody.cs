// Engine stand-in (not Unity's code): Rigidbody, a body integrated in the fixed steps (semi-implicit Euler).
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126,
    }

    public class Rigidbody : Component
    {
        Vector3 m_deltaV, m_deltaW;
        Vector3? m_movePosition;
        Quaternion? m_moveRotation;
        Vector3? m_inertiaTensor;

        public Vector3 velocity { get; set; }

        public Vector3 angularVelocity { get; set; }

        public float mass { get; set; } = 1f;

        public float drag { get; set; }

        public float angularDrag { get; set; } = 0.05f;

        public bool useGravity { get; set; } = true;

        public bool isKinematic { get; set; }

        public RigidbodyConstraints constraints { get; set; }

        public float maxAngularVelocity { get; set; } = 7f;

        /// <summary>Kept; the stand-in has no contact solver that would use it.</summary>
        public float maxDepenetrationVelocity { get; set; } = 1e10f;

        /// <summary>Local to the transform; zero unless set.</summary>
        public Vector3 centerOfMass { get; set; }

        /// <summary>
        /// With centerOfMass left at zero this is simply the transform's position. Unity instead
        /// works out the default centre from the attached colliders. Both the torque arm in
        /// AddForceAtPosition and the pivot of the turn in Integrate use this point.
        /// </summary>
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

        /// <summary>Unless set: a solid box around the attached colliders (a 1 m sphere without any).</summary>
        public Vector3 inertiaTensor
        {
            get { return m_inertiaTensor ?? BoxInertia(); }
            set { m_inertiaTensor = value; }
        }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void MovePosition(Vector3 position) { m_movePosition = position; }

        public void MoveRotation(Quaternion rot) { m_moveRotation = rot; }

        #region FORCES
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: m_deltaV += force * (dt / mass); break;
                case ForceMode.Acceleration: m_deltaV += force * dt; break;
                case ForceMode.Impulse: m_deltaV += force / mass; break;
                default: m_deltaV += force; break;
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            // Without mass (Acceleration, VelocityChange) the torque is the one a unit of mass would need.
            bool massless = mode == ForceMode.Acceleration || mode == ForceMode.VelocityChange;
            Vector3 torque = Vector3.Cross(position - worldCenterOfMass, force) * (massless ? mass : 1f);
            AddTorque(torque, mode == ForceMode.Acceleration ? ForceMode.Force : mode == ForceMode.VelocityChange ? ForceMode.Impulse : mode);
        }

        /// <summary>Force and Impulse go through the inertia tensor; Acceleration and VelocityChange ignore it.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse)
            {
                Quaternion r = transform.rotation;
                // The tensor's axes are taken to be the transform's own axes. Unity also turns the
                // tensor by the body's inertiaTensorRotation, which this stub leaves out.
                Vector3 local = Quaternion.Inverse(r) * torque, inertia = inertiaTensor;
                torque = r * new Vector3(local.x / inertia.x, local.y / inertia.y, local.z / inertia.z);
            }
            m_deltaW += mode == ForceMode.Force || mode == ForceMode.Acceleration ? torque * dt : torque;
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeTorque(new Vector3(x, y, z), mode); }

        public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass); }
        #endregion

        #region STEP
        internal override void OnEngineEnable() { PhysicsWorld.Add(this); }

        internal override void OnEngineDisable() { PhysicsWorld.Remove(this); }

        /// <summary>One fixed step: kinematic moves, or forces, gravity and drag into velocities and these into the pose.</summary>
        internal void Integrate(float dt)
        {
            Transform t = transform;
            if (m_movePosition.HasValue) t.position = m_movePosition.Value;
            if (m_moveRotation.HasValue) t.rotation = m_moveRotation.Value;
            m_movePosition = null;
            m_moveRotation = null;
            if (isKinematic)
            {
                m_deltaV = m_deltaW = Vector3.zero;
                return;
            }
            Vector3 v = velocity + m_deltaV + (useGravity ? Physics.gravity * dt : Vector3.zero);
            Vector3 w = angularVelocity + m_deltaW;
            m_deltaV = m_deltaW = Vector3.zero;
            v = Freeze(v * Mathf.Clamp01(1f - drag * dt), RigidbodyConstraints.FreezePositionX);
            w = Vector3.ClampMagnitude(Freeze(w * Mathf.Clamp01(1f - angularDrag * dt), RigidbodyConstraints.FreezeRotationX), maxAngularVelocity);
            velocity = v;
            angularVelocity = w;

            Vector3 com = worldCenterOfMass;
            Vector3 offset = com - t.position;
            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            Quaternion turn = angle > 0f ? Quaternion.AngleAxis(angle, w.normalized) : Quaternion.identity;
            t.rotation = turn * t.rotation;
            t.position = com + v * dt - turn * offset;
        }

        Vector3 Freeze(Vector3 v, RigidbodyConstraints xFlag)
        {
            int x = (int)xFlag;
            if (((int)constraints & x) != 0) v.x = 0f;
            if (((int)constraints & (x << 1)) != 0) v.y = 0f;
            if (((int)constraints & (x << 2)) != 0) v.z = 0f;
            return v;
        }

        Vector3 BoxInertia()
        {
            Collider[] colliders = PhysicsWorld.CollidersOf(this).ToArray();
            if (colliders.Length == 0) return Vector3.one * (0.1f * mass);
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Bounds box = new Bounds(inv * (colliders[0].bounds.center - transform.position), Vector3.zero);
            foreach (Collider c in colliders)
            {
                Bounds b = c.bounds;
                for (int i = 0; i < 8; i++)
                    box.Encapsulate(inv * (b.center + Vector3.Scale(b.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)) - transform.position));
            }
            Vector3 s = box.size;
            float k = mass / 12f;
            return new Vector3(Mathf.Max(k * (s.y * s.y + s.z * s.z), 1e-4f), Mathf.Max(k * (s.x * s.x + s.z * s.z), 1e-4f), Mathf.Max(k * (s.x * s.x + s.y * s.y), 1e-4f));
        }
        #endregion
    }
}
