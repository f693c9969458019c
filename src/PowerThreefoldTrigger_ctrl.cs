using UnityEngine;

/// <summary>
/// One of the three projectiles that orbit a threefold carrier (PowerBhvMoveThreefold_ctrl): its
/// trigger is armed at launch, and on meeting a car it tells the carrier which car it hit and puts
/// itself to sleep until the next launch.
/// </summary>
public class PowerThreefoldTrigger_ctrl : MonoBehaviour
{
    #region Members
    [SerializeField]
    private Collider m_trigger;

    private PowerBhvMoveThreefold_ctrl m_carrier;
    #endregion

    #region Implementation
    private void Awake()
    {
        if (m_trigger == null)
            m_trigger = GetComponent<Collider>();
        m_carrier = GetComponentInParent<PowerBhvMoveThreefold_ctrl>();
    }

    public void EnableTrigger()
    {
        if (m_trigger != null)
            m_trigger.enabled = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        CarMaster3_ctrl car = PowerUtil.GetComponentOptim<CarMaster3_ctrl>(other);
        if (car == null)
            return;

        if (m_trigger != null)
            m_trigger.enabled = false;
        if (m_carrier != null)
            m_carrier.StopSinglePowerBhv(transform, car.transform);
    }
    #endregion
}
