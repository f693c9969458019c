using UnityEngine;

/// <summary>
/// Slide input for a lane-race car: a finger slid to the left or right by more than a share of the
/// screen width asks for the lane on that side. It can show its hint on the HUD.
/// </summary>
public class CarInputHuSlide_ctrl : CarInputHu_ctrl
{
    #region Editor
    [Tooltip("Share of the screen width that a slide must cover to count.")]
    [SerializeField, Range(0f, 1f)]
    private float m_minSlideScreenShare = 0.05f;

    [SerializeField]
    private UISteeringSlide_View m_uiElement;
    #endregion

    #region Variables
    private Vector2 m_slideStart;
    private bool m_isSliding;
    #endregion

    #region Unity API
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
            AskLaneChange(-1);
        else if (Input.GetKeyDown(KeyCode.RightArrow))
            AskLaneChange(1);

        if (Input.touchCount == 0)
        {
            m_isSliding = false;
            return;
        }

        Touch touch = Input.GetTouch(0);
        if (touch.phase == TouchPhase.Began)
        {
            m_slideStart = touch.position;
            m_isSliding = true;
        }
        else if (m_isSliding)
        {
            // One slide gives one lane change; the finger must lift to slide again.
            float slide = touch.position.x - m_slideStart.x;
            if (Mathf.Abs(slide) >= m_minSlideScreenShare * Screen.width)
            {
                AskLaneChange(slide < 0f ? -1 : 1);
                m_isSliding = false;
            }
        }
    }
    #endregion

    /// <summary>
    /// Sets the HUD element that shows the slide hint.
    /// </summary>
    public void SetUIElement(UISteeringSlide_View uiElement)
    {
        m_uiElement = uiElement;
    }
}
