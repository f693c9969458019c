using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD warning of powers coming at the player from behind: one indicator per lane side (left,
/// centre, right) and one for a projectile that chases the player. A gap is the distance to the
/// power in units of the detection radius (0 = none): an indicator shows while its gap is above
/// 0 and grows more opaque the nearer the power is.
/// </summary>
public class UIPowersDetector_view : MonoBehaviour
{
    #region Members
    [SerializeField]
    private Image m_imgLeft;
    [SerializeField]
    private Image m_imgCenter;
    [SerializeField]
    private Image m_imgRight;
    [SerializeField]
    private Image m_imgTargeted;
    [SerializeField]
    [ReadOnly]
    private bool m_viewEnabled;
    #endregion

    #region Implementation
    public void InitUIPowersDetector()
    {
        m_viewEnabled = true;
        SetBoardIndicator(0f, 0f, 0f);
        EnableProjectileTargeted(0f);
    }

    public void EnableView(bool enable)
    {
        m_viewEnabled = enable;
        gameObject.SetActive(enable);
    }

    public void SetBoardIndicator(float gapLeft, float gapCenter, float gapRight)
    {
        ShowGap(m_imgLeft, gapLeft);
        ShowGap(m_imgCenter, gapCenter);
        ShowGap(m_imgRight, gapRight);
    }

    public void EnableProjectileTargeted(float gapChaser)
    {
        ShowGap(m_imgTargeted, gapChaser);
    }

    private void ShowGap(Image indicator, float gap)
    {
        if (indicator == null)
            return;

        bool show = m_viewEnabled && gap > 0f;
        indicator.gameObject.SetActive(show);
        if (show)
        {
            Color c = indicator.color;
            c.a = Mathf.Clamp01(1f - gap) * 0.75f + 0.25f;
            indicator.color = c;
        }
    }
    #endregion
}
