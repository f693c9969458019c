/*
 * Watches a UI Text each frame and, when its string differs from the last one seen, plays a scale
 * bounce from the object's starting scale toward m_targetScale, driven by m_bounceCurve over
 * m_bounceDuration seconds. Update both detects the change and advances the bounce, and
 * StartScaleChange can be called directly to replay it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBouncingText_view : MonoBehaviour {
    [SerializeField]
    [Tooltip("Time value must be between 0 and 1. Firs and last key must have the same Value in vertical axis")]
    private AnimationCurve m_bounceCurve; 
    [SerializeField]
    private Vector3 m_targetScale;
    [SerializeField]
    private float m_bounceDuration;

    private Text m_textComp;
    private string m_oldText;

    private Vector3 m_originScale;
    private float m_elapsedTime;
    private float m_currTime;
    private bool lerping;

	// Use this for initialization
	void Awake ()
    {
        m_originScale = this.gameObject.transform.localScale;
        m_textComp = this.gameObject.GetComponent<Text>();
        // Recording the initial text means the first frame does not trigger a bounce.
        m_oldText = m_textComp.text;
    }
	
	// Update is called once per frame
	void Update () 
    {
        // Text changes made during a bounce are not noticed until it ends; if the string still
        // differs then, a new bounce starts.
        if (!lerping)
        {
            // Check if the text need the change animation
            if (m_textComp.text != m_oldText)
            {
                StartScaleChange();
            }
        }
        else
        {
            if (m_bounceDuration > 0)
            {
                // One extra frame past the duration lets normalized time reach 1; a duration of
                // zero or less ends the bounce without touching the scale.
                if (m_elapsedTime <= m_bounceDuration + Time.unscaledDeltaTime)
                {
                    m_currTime = m_elapsedTime / m_bounceDuration;
                    transform.localScale = Vector3.LerpUnclamped(m_originScale, m_targetScale, m_bounceCurve.Evaluate(Mathf.Clamp01(m_currTime)));
                    m_elapsedTime += Time.unscaledDeltaTime;
                }
                else
                {
                    transform.localScale = m_originScale;
                    lerping = false;
                }
            }
            else
            {
                lerping = false;
            }
        }
	}

    public void StartScaleChange()
    {
        m_oldText = m_textComp.text;
        m_elapsedTime = 0f;
        m_currTime = 0f;
        lerping = true;
    }
}
