/*
 * Tests Rigidbody angular velocity control in world or local space. Awake sets the centre of mass
 * once. Each physics step mirrors the current world and local angular velocity into inspector
 * fields, then drives the body toward the configured target. It either adds a velocity-change
 * torque or assigns the angular velocity directly.
 */
using LorbeNix;
using UnityEngine;

public class Test_RigidbodyMembers : MonoBehaviour {

    [SerializeField] private Vector3 centerOfMass;
    [SerializeField] private Vector3 angularVelocity;
    [SerializeField] private Vector3 localAngularVelocity;
    [SerializeField] private float maxAngularVelocity = 7f;
    [SerializeField] private bool useLocalAngular;
    [SerializeField] private Vector3 currAngularVelocity;
    [SerializeField] private Vector3 currLocalAngularVelocity;
    [SerializeField] private bool applyForce;
    private Rigidbody m_rigid;

    private void Awake() {
        m_rigid = GetComponent<Rigidbody>();
        m_rigid.centerOfMass = centerOfMass;
    }

    private void FixedUpdate() {
        DVirtualTransform localTransform = new DVirtualTransform(m_rigid.position, m_rigid.rotation);
        currAngularVelocity = m_rigid.angularVelocity;
        // Rotating by the inverse of the body rotation expresses the world angular velocity in the
        // body's local axes.
        currLocalAngularVelocity = Quaternion.Inverse(localTransform.rotation) * m_rigid.angularVelocity;

        // The cap is reapplied every step, so inspector edits take effect at once and limit the
        // targets set below.
        m_rigid.maxAngularVelocity = maxAngularVelocity;
        if(applyForce) {
            if(useLocalAngular) {
                // The torque is the local difference between target and current, so a
                // velocity-change impulse aims to reach the target in one step.
                m_rigid.AddRelativeTorque(localAngularVelocity - (Quaternion.Inverse(m_rigid.rotation) * m_rigid.angularVelocity), ForceMode.VelocityChange);
            } else {
                m_rigid.AddTorque(angularVelocity - m_rigid.angularVelocity, ForceMode.VelocityChange);
            }
        } else {
            if(useLocalAngular) {
                // Converts the local target back to world space, because angularVelocity is set in
                // world coordinates.
                m_rigid.angularVelocity = localTransform.rotation * localAngularVelocity;
            } else {
                m_rigid.angularVelocity = angularVelocity;
            }
        }
    }
}
