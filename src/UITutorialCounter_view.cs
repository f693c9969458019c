using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows up to m_imgIcon.Length objective icons, centred in the row. An icon fades through the
/// twinkle gradient after EnableIcon.
/// </summary>
public class UITutorialCounter_view : MonoBehaviour
{
    [SerializeField] [ReadOnly] bool m_viewEnabled;
    [SerializeField] GameObject m_panelView;
    [SerializeField] Image[] m_imgIcon;
    [SerializeField] Sprite[] m_stageIcon;
    [SerializeField] float m_twinkleDuration;
    [SerializeField] Gradient m_twinkleColor;
    [SerializeField] AnimationCurve m_timeVsColor;

    private int m_currActiveIcons;
    private float[] m_currTwinkleTime;
    private int m_startIconIndex;
    private int m_finalIconIndex;

    /// <summary>
    /// The view is enabled briefly so that InitCounter, which returns when the view is disabled,
    /// can set every icon to the start colour.
    /// </summary>
    void Start()
    {
        EnableView(true, 0, 5);
        InitCounter();
        EnableView(false, 0, 5);
    }

	// Update is called once per frame
	public void Update()
    {
        if (!m_viewEnabled)
            return;
        
        // Twinkle times are kept per active icon, so index i maps to image i + m_startIconIndex.
        for(int i = 0; i < m_currTwinkleTime.Length; i++)
        {
            m_currTwinkleTime[i] += Time.deltaTime;

            if(m_currTwinkleTime[i] < m_twinkleDuration)
                m_imgIcon[i + m_startIconIndex].color = m_twinkleColor.Evaluate(m_timeVsColor.Evaluate(m_currTwinkleTime[i]/m_twinkleDuration));
        }
    }

    /// <summary>
    ///     0 = gaswait,   
    ///     1 = obtain coins ,       
    ///     2 = use power ahead icon ,                              
    ///     3 = detect power ahead icon      
    ///     4 = use area icon              
    /// </summary>
    /// <param name="enable"></param>
    /// <param name="stage"></param>
    /// <param name="totalCount"></param>
    public void EnableView(bool enable, int stage = 0, int totalCount = 5)
    {
        m_viewEnabled = enable;

        // Clamp max icons
        m_currActiveIcons = Mathf.Clamp(totalCount, 0, m_imgIcon.Length);
        
        // Fill window vars
        if (enable)
        {
            // Put all inactive to reset spacing
            for (int i = 0; i < m_imgIcon.Length; i++)
            {
                m_imgIcon[i].enabled = false;
                // The stage value indexes m_stageIcon, so it must stay below that array's length.
                m_imgIcon[i].sprite = m_stageIcon[stage];
                m_imgIcon[i].color = m_twinkleColor.Evaluate(0.0f);
            }

            int halfRemaining = (m_imgIcon.Length - m_currActiveIcons) / 2;
            int endIndex = m_currActiveIcons + halfRemaining;
            
            m_startIconIndex = halfRemaining;
            m_finalIconIndex = endIndex;

            //Give space to current active imgs (put them in the middle)
            m_currTwinkleTime = new float[endIndex - halfRemaining];

            for (int i = halfRemaining; i < endIndex; i++)
            {
                m_imgIcon[i].enabled = true;

                // twinkle duration is the max color
                m_currTwinkleTime[i - halfRemaining] = m_twinkleDuration;
            }
        }

        // Enable view
        m_panelView.SetActive(enable);
    }

    public void InitCounter()
    {
        if (!m_viewEnabled)
            return;

        for (int i = 0; i < m_imgIcon.Length; i++)
        {
            m_imgIcon[i].color = m_twinkleColor.Evaluate(0.0f);
        }
    }

    public void EnableIcon(int index)
    {
        if (!m_viewEnabled)
            return;

        // Check if exceeded current
        if (index >= m_finalIconIndex - m_startIconIndex)
            return;

        m_currTwinkleTime[index] = 0.0f;
    }
}
