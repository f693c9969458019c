// Engine stand-in (not Unity's code): WheelCollider. Each fixed step a ray from the wheel's centre down
// -transform.up over suspensionDistance + radius finds the ground; the spring and damper push the body
// up at the wheel. Motor, brake and friction values are kept; no tyre forces are applied.
namespace UnityEngine
{
    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip { get; set; }
        public float extremumValue { get; set; }
        public float asymptoteSlip { get; set; }
        public float asymptoteValue { get; set; }
        public float stiffness { get; set; }
    }

    public struct WheelHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 forwardDir { get; set; }
        public Vector3 sidewaysDir { get; set; }
        public float force { get; set; }
    }

    public class WheelCollider : Collider
    {
        bool m_grounded;
        WheelHit m_hit;
        float m_length = -1f, m_spin;

        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float suspensionDistance { get; set; } = 0.3f;

        public float forceAppPointDistance { get; set; }

        public float mass { get; set; } = 20f;

        public float wheelDampingRate { get; set; } = 0.25f;

        public JointSpring suspensionSpring { get; set; } = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };

        public WheelFrictionCurve forwardFriction { get; set; } = new WheelFrictionCurve { extremumSlip = 0.4f, extremumValue = 1f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f, stiffness = 1f };

        public WheelFrictionCurve sidewaysFriction { get; set; } = new WheelFrictionCurve { extremumSlip = 0.2f, extremumValue = 1f, asymptoteSlip = 0.5f, asymptoteValue = 0.75f, stiffness = 1f };

        public float motorTorque { get; set; }

        public float brakeTorque { get; set; }

        /// <summary>Degrees about the wheel's up axis.</summary>
        public float steerAngle { get; set; }

        /// <summary>From the ground speed under the wheel while grounded.</summary>
        public float rpm { get; private set; }

        public bool isGrounded { get { return m_grounded && IsLiveWheel; } }

        internal override bool IsShape { get { return false; } }

        bool IsLiveWheel { get { return m_live && enabled && !m_destroyed; } }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = m_hit;
            return isGrounded;
        }

        /// <summary>The wheel's centre where the suspension holds it, turned by steering and spin.</summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            Transform t = transform;
            float length = isGrounded ? m_length : suspensionDistance;
            pos = t.TransformPoint(center) - t.up * length;
            quat = t.rotation * Quaternion.Euler(0f, steerAngle, 0f) * Quaternion.Euler(m_spin, 0f, 0f);
        }

        /// <summary>One fixed step: ground ray, suspension force on the attached body, spin.</summary>
        internal void Step(float dt)
        {
            if (!IsLiveWheel) return;
            Transform t = transform;
            Rigidbody body = attachedRigidbody;
            Vector3 up = t.up, origin = t.TransformPoint(center);
            RaycastHit ground;
            m_grounded = PhysicsWorld.CastFirst(origin, -up, suspensionDistance + radius, 0f, Physics.DefaultRaycastLayers,
                QueryTriggerInteraction.Ignore, c => body != null && c.attachedRigidbody == body, out ground);
            if (!m_grounded)
            {
                m_length = -1f;
                m_hit = new WheelHit();
                // In the air rpm only eases toward zero by 60 per second, and on the ground it is
                // set from rolling speed alone. motorTorque and brakeTorque therefore never change
                // it, unlike Unity, where torque spins the wheel up or slows it.
                rpm = Mathf.MoveTowards(rpm, 0f, 60f * dt);
                m_spin += rpm * 6f * dt;
                return;
            }
            float length = Mathf.Clamp(ground.distance - radius, 0f, suspensionDistance);
            float previous = m_length < 0f ? length : m_length;
            m_length = length;
            JointSpring s = suspensionSpring;
            float force = Mathf.Max(0f, s.spring * (suspensionDistance * (1f - s.targetPosition) - length) + s.damper * (previous - length) / dt);
            Vector3 forward = Vector3.ProjectOnPlane(Quaternion.AngleAxis(steerAngle, up) * t.forward, ground.normal).normalized;
            m_hit = new WheelHit
            {
                collider = ground.collider, point = ground.point, normal = ground.normal, force = force,
                forwardDir = forward, sidewaysDir = Vector3.Cross(ground.normal, forward),
            };
            if (body != null)
            {
                Vector3 at = origin - up * (length + radius - forceAppPointDistance);
                if (force > 0f) body.AddForceAtPosition(up * force, at, ForceMode.Force);
                rpm = Vector3.Dot(body.GetPointVelocity(ground.point), forward) / (2f * Mathf.PI * radius) * 60f;
            }
            m_spin += rpm * 6f * dt;
        }
    }
}
