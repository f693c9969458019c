/*
 * Moves a Rigidbody toward a lane guide point on a road path, using velocity-change forces. Update
 * chooses the lane from arrow or A/D keys. It smooths the lateral offset, turns the Vertical axis
 * into a signed speed, and places the guide point ahead of or behind the car's path distance
 * according to that sign. FixedUpdate reads the guide point and speed left by the latest Update.
 * It steers the body toward the point at that speed, and it records the applied velocity change
 * and resulting speed in serialized fields for inspection.
 */
using LorbeNix;
using UnityEngine;

public class Test_PhysicForLanes : MonoBehaviour
{
    [SerializeField] private float m_guideDist = 3f;
    [SerializeField] private PositionOverPath_model m_posOverPath;
    /// <summary>
    /// Fixed at 3 and not serialized, so UpdateLaneGuide always computes a three-lane offset.
    /// </summary>
    private int m_lanesCount = 3;
    [SerializeField] private float m_pathSpeed;
    [SerializeField] private float m_currDesiredSpeed;
    [SerializeField] private float m_currPathDist;
    [SerializeField] private float m_offsetSmoothTime = 0.2f;
    [SerializeField] private float m_offsetSmoothMaxSpeed = 10f;
    private Vector3 m_currGuidePoint;
    private int m_currLaneIx;
    private float m_currWantedOffset;
    private float m_offsetSmoothVel;
    private float m_currRealOffset;

    [Header("Physics")]
    [SerializeField] private Transform m_centerOfMass;
    [SerializeField] private float m_desiredPhycSpeedKmh;
    [SerializeField] private Rigidbody m_rigid;
    [SerializeField] private float m_currSpeed;
    [SerializeField] private float m_velocityChangeMagn;
    [SerializeField] private float m_maxVelChange = 10f;
    private Vector3 m_desiredVel;
    private Vector3 m_targetPos;


    void Update()
    {
        if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D)) {
            m_currLaneIx = Mathf.Clamp(m_currLaneIx + 1, 0, m_lanesCount - 1);
        } else if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A)) {
            m_currLaneIx = Mathf.Clamp(m_currLaneIx - 1, 0, m_lanesCount - 1);
        }

        UpdateLaneGuide();

        m_currRealOffset = Mathf.SmoothDamp(m_currRealOffset, m_currWantedOffset, ref m_offsetSmoothVel, m_offsetSmoothTime, m_offsetSmoothMaxSpeed);

        // Multiplying by 0.2777778 (1/3.6) converts km/h to m/s; full forward input at 90 km/h
        // gives 25 m/s.
        m_currDesiredSpeed = Input.GetAxis("Vertical") * m_desiredPhycSpeedKmh * 0.2777778f;

        m_currPathDist = m_posOverPath.fromStartMeters;

        // Mathf.Sign returns 1 for zero, so with no input the guide point stays ahead; reverse
        // input moves it m_guideDist behind.
        m_currGuidePoint = m_posOverPath.roadPath.mainPath.GetPositionByDistance(m_currPathDist + (Mathf.Sign(m_currDesiredSpeed) * m_guideDist), new Vector2(m_currRealOffset, 0f));

        Debug.DrawRay(m_currGuidePoint, Vector3.up, Color.red);

    }

    /// <summary>
    /// Time.deltaTime here returns the fixed timestep, so the step and the division below use the
    /// same interval.
    /// </summary>
    private void FixedUpdate()
    {
        // GoTo
        m_targetPos = m_rigid.position + ((m_currGuidePoint - m_rigid.position).normalized * Mathf.Abs(m_currDesiredSpeed) * Time.deltaTime);
        Debug.DrawRay(m_targetPos, Vector3.up, Color.blue);

        // Dividing the one-step move by the timestep gives a velocity of magnitude
        // |m_currDesiredSpeed| pointing at the guide point.
        m_desiredVel = (m_targetPos - m_rigid.position) / Time.deltaTime;
        // m_maxVelChange is passed with the current and desired velocities to compute the change
        // applied this step.
        Vector3 velocityChange = DPhysics.CalculateVelocityChange(m_rigid.velocity, m_desiredVel, m_maxVelChange);
        m_velocityChangeMagn = velocityChange.magnitude;

        m_rigid.AddForce(velocityChange, ForceMode.VelocityChange);

        m_currSpeed = m_rigid.velocity.magnitude;
    }

    /// <summary>
    /// Same centring as the racer lanes controller: road width 9 with 3 lanes gives offsets -3, 0
    /// and 3 for lanes 0 to 2.
    /// </summary>
    private void UpdateLaneGuide() {
        if(m_lanesCount <= 1) {
            return;
        }

        float roadWidth = m_posOverPath.currRoadWidth;
        float laneWidth = roadWidth / m_lanesCount;
        m_currWantedOffset = (laneWidth / 2f) + (m_currLaneIx * laneWidth) - (roadWidth / 2f);
    }
}
