/*
 * Fills a player card with name, coins, category sprite and win and loss counts. It then animates
 * four performance bars from empty to each stat over durationBar seconds. Init writes the texts,
 * zeroes every bar and calls FillPerformance, which stops any running fill coroutine before
 * starting a new one. Each bar is a Slider_smodel holding a filled Image and a thumb positioned by
 * the fill amount.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using Api4;

public class UIPlayerCard_view : MonoBehaviour {

    #region Parameters
    [Header("Parameters")]
    public Sprite categorySpr;
    public string playerName;
    public int playerCoins;
    public int playerWins;
    public int playerLoses;
    public float playerEfficiency;
    public float playerDriving;
    public float playerReaction;
    public float playerAgress;

    [Header("Graphic Setup")]
    [SerializeField]
    private float durationBar;
    #endregion
    #region Components
    [Header("Components")]
    [SerializeField]
    private Animator m_animPlayerCard;
    [SerializeField]
    private Text m_nameOpText;
    [SerializeField]
    private Text m_goldOpText;
    [SerializeField]
    private Image m_categoryOpImg;

    [SerializeField]
    private Text m_winOp;
    [SerializeField]
    private Text m_loseOP;

    [SerializeField]
    private Slider_smodel m_efficiencyOp;
    [SerializeField]
    private Slider_smodel m_drivingOp;
    [SerializeField]
    private Slider_smodel m_reactionOp;
    [SerializeField]
    private Slider_smodel m_aggressivenessOp;

    /// <summary>
    /// Stats are read on a 0–100 scale, so 50 fills half a bar. InverseLerp clamps, so values above
    /// 100 still stop at a full bar.
    /// </summary>
    private const float maxPerformanceValue = 100f;
    private IEnumerator c_FillBarProgress;
    #endregion
    #region UI Methods
    void Update() {
    }

    public void Init() {
        m_nameOpText.text = playerName;
        m_goldOpText.text = playerCoins.ToString();
        m_categoryOpImg.sprite = categorySpr;

        m_winOp.text = playerWins.ToString();
        m_loseOP.text = playerLoses.ToString();

        m_efficiencyOp.slider.fillAmount = 0;
        m_drivingOp.slider.fillAmount = 0;
        m_reactionOp.slider.fillAmount = 0;
        m_aggressivenessOp.slider.fillAmount = 0;

        FillPerformance();
    }

    private IEnumerator FillBarProgress(float duration, Action onComplete = null) {

        float elapsedTime = 0f;
        float t = 0f;

        // The bound runs one frame past durationBar, so the last step reaches t of 1 or more,
        // which Mathf.Lerp clamps to the full target.
        while (elapsedTime <= duration + Time.unscaledDeltaTime) {
            t = elapsedTime / duration;

            m_efficiencyOp.UpdateSlider(playerEfficiency, maxPerformanceValue, t);
            m_drivingOp.UpdateSlider(playerDriving, maxPerformanceValue, t);
            m_reactionOp.UpdateSlider(playerReaction, maxPerformanceValue, t);
            m_aggressivenessOp.UpdateSlider(playerAgress, maxPerformanceValue, t);

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        if (onComplete != null)
            onComplete();
    }

    public void FillPerformance() {
        if (c_FillBarProgress != null) {
            StopCoroutine(c_FillBarProgress);
        }
        c_FillBarProgress = FillBarProgress(durationBar);
        StartCoroutine(c_FillBarProgress);
    }

    public void MixPlayerCard(Action onComplete = null) {
    }

    public void ShowUI(Action onComplete = null) {
    }

    public void HideUI(Action onComplete = null) {
    }
    #endregion
    #region Support Class
    [Serializable]
    private class Slider_smodel {
        public Image slider;
        public RectTransform thumb;

        public void UpdateSlider(float targetValue, float maxValue, float t) {
            // Example: target 80 at t 0.5 gives Lerp 40 and fill 0.4. With a bar 200 wide, the
            // thumb's x is 0.4 × 200 = 80.
            slider.fillAmount = Mathf.InverseLerp(0,maxValue, Mathf.Lerp(0,targetValue,t));
            thumb.anchoredPosition = new Vector2(slider.fillAmount * slider.rectTransform.rect.width, 0);
        }
    }
    #endregion
}
