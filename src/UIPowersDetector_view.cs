using UnityEngine;

/// <summary>
/// The player's radar of powers coming at the car: which of the three lanes (left, centre, right)
/// a projectile is in and whether one chases the car. (Only the members that its callers use.)
/// </summary>
public class UIPowersDetector_view : MonoBehaviour
{
    #region Variables
    [SerializeField] private GameObject m_panelView;
    [SerializeField, ReadOnly] private float m_gapLeft;
    [SerializeField, ReadOnly] private float m_gapCenter;
    [SerializeField, ReadOnly] private float m_gapRight;
    [SerializeField, ReadOnly] private float m_gapChaser;
    #endregion

    #region Methods
    public void InitUIPowersDetector()
    {
        SetBoardIndicator(0f, 0f, 0f);
        EnableProjectileTargeted(0f);
    }

    /// <summary>
    /// How near a projectile is in each lane, in units of the detection radius (0 for none).
    /// </summary>
    public void SetBoardIndicator(float gapLeft, float gapCenter, float gapRight)
    {
        m_gapLeft = gapLeft;
        m_gapCenter = gapCenter;
        m_gapRight = gapRight;
    }

    /// <summary>
    /// How near a projectile chasing the car is (0 for none).
    /// </summary>
    public void EnableProjectileTargeted(float gapChaser)
    {
        m_gapChaser = gapChaser;
    }

    public void EnableView(bool enable)
    {
        if (m_panelView != null)
            m_panelView.SetActive(enable);
    }
    #endregion
}
