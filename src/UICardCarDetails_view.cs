/*
 * Shows an enlarged detail card for one car, with three status bars that animate from empty up to
 * the car's levels. Init and InitViewOnly set the character art, open the card through
 * ShowDetails, and restart the bar animation; they differ only in whether the close button is
 * visible. Only one fill coroutine runs at a time: FillCategoryPlayerBar stops the previous one
 * before starting another. Each frame, the coroutine gives every Slider_smodel a progress value,
 * and the slider turns it into an Image fill amount.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using System;

public class UICardCarDetails_view : MonoBehaviour {
    public UnityEvent closeDetails;
    public UnityEvent upgradeCar;

    /// <summary>
    /// Wraps a filled Image. Callers pass a start, target and max value plus a progress t, and the
    /// slider converts them into fillAmount.
    /// </summary>
    [Serializable] private class Slider_smodel
    {
        public Image   slider;

        /// <summary>
        /// Interpolates from startValue to targetValue by t, then normalizes against
        /// startValue..maxValue. For example, start 0, target 5, max 10 and t 0.5 give Lerp 2.5 and
        /// a fill of 0.25; at t 1 the fill reaches 0.5. Both Unity calls clamp, so the fill stays
        /// in 0..1.
        /// </summary>
        public void  UpdateSlider(float startValue, float targetValue, float maxValue, float t)
        {
            slider.fillAmount    = Mathf.InverseLerp(startValue, maxValue, Mathf.Lerp(startValue, targetValue, t));
        }

        /// <summary>
        /// Works like UpdateSlider, but the interpolation starts at offset while the normalization
        /// still starts at startValue. For example, start 0, offset 2, target 6 and max 10 give a
        /// fill of 0.2 at t 0 and 0.6 at t 1.
        /// </summary>
        public void  UpdateSliderOffset(float startValue, float targetValue, float offset, float maxValue, float t)
        {
            slider.fillAmount    = Mathf.InverseLerp(startValue, maxValue, Mathf.Lerp(offset, targetValue, t));
        }
    }

    [Header("Parameters")]
    public int                             carID;
    /// <summary>
    /// Target levels for the speed, defense and turbo bars. FillBarProgress reads them on a 0 to 10
    /// scale, so a level of 10 or more draws a full bar.
    /// </summary>
    private int                            levelSpeed;
    private int                            levelAcce;
    private int                            levelTurbo;

    [Header("Graphic Setup")]
    [SerializeField]private float               durationBar;

	[Header("Components")]
    [SerializeField]private CharacterManager_scrObj                 m_characterManager;
    [SerializeField]private CategoryManager_scrObj                  m_categoryManager;
    [SerializeField]private UITweenScale_view                       m_parentCarDetails;
    [SerializeField]private UIButton_view                           m_upgradeCar;
    [SerializeField]private UIButton_view                           m_closeCardDetails;
    [SerializeField]private UIButton_view                           m_selectCar;
    [SerializeField]private Slider_smodel                           m_sliderSpeedStatus;
    [SerializeField]private Slider_smodel                           m_sliderDefenseStatus;
    [SerializeField]private Slider_smodel                           m_sliderTurboStatus;
    [SerializeField]private GameObject                              m_shineCard;
    [SerializeField]private Image                                   m_bgCardDetails;
    [SerializeField]private Image                                   m_characterImg;

    /// <summary>
    /// Holds the running fill coroutine so that a later FillCategoryPlayerBar call can stop it.
    /// Without it, two coroutines would write the same bars on every frame.
    /// </summary>
    private IEnumerator c_FillBarProgress;

    void Start()
    {
        m_closeCardDetails.onClick.AddListener(OnCloseDetails);
        FillCategoryPlayerBar();
    }

    public void Init()
    {
		RSP.Character_smodel characterInfo;
		if(m_characterManager.GetCharacter(carID, out characterInfo))
		{
			m_characterImg.sprite = characterInfo.iconLarge;
		}

        // The card is activated before the fill starts because Unity cannot start a coroutine on
        // an inactive GameObject.
        ShowDetails();
        m_closeCardDetails.gameObject.SetActive(true);
        FillCategoryPlayerBar();
    }
    
    public void InitViewOnly()
    {
        RSP.Character_smodel characterInfo;
        if(m_characterManager.GetCharacter(carID, out characterInfo))
        {
            m_characterImg.sprite = characterInfo.iconLarge;
        }

        ShowDetails();
        m_closeCardDetails.gameObject.SetActive(false);
        FillCategoryPlayerBar();
    }

    public void ShowDetails()
    {
        gameObject.SetActive(true);
        m_parentCarDetails.GetComponent<UITweenScale_view>().Reset(false);
        m_parentCarDetails.GetComponent<UITweenScale_view>().PlayForward();
    }

    public void HideDetails()
    {
        gameObject.SetActive(false);
    }

    public void OnCloseDetails()
    {
        gameObject.SetActive(false);
    }

    public void ActivateShine(bool isOn)
    {
        if(isOn)
        {
            m_shineCard.SetActive(true);
        }
        else
        {
            m_shineCard.SetActive(false);
        }
    }

    /// <summary>
    /// Restarts the bar animation from zero. HideDetails and OnCloseDetails deactivate the object,
    /// and that also halts the coroutine.
    /// </summary>
    public void FillCategoryPlayerBar()
    {
        if(c_FillBarProgress != null)
        {
            StopCoroutine(c_FillBarProgress);
        }
        c_FillBarProgress = FillBarProgress(durationBar);
        StartCoroutine(c_FillBarProgress);
    }

    public void SetCarInfo(RSP.CarInfo_smodel carInfo)
    {
        Debug.Log("CardDetails: " + levelSpeed + "_" + levelAcce + "_" + levelTurbo);
    }

    /// <summary>
    /// Uses unscaled time, so the bars still animate when Time.timeScale is 0.
    /// </summary>
    private IEnumerator FillBarProgress(float duration, Action onComplete = null)
    {
        float elapsedTime = 0f;
        float t = 0f;

        // The extra frame of slack lets the loop reach t of 1 or slightly above it; Lerp clamps
        // that value, so the bars end exactly at their targets.
        while (elapsedTime <= duration + Time.unscaledDeltaTime)
        {
            t = elapsedTime / duration;
            m_sliderSpeedStatus.UpdateSlider(0f, levelSpeed, 10f, t);
            m_sliderDefenseStatus.UpdateSlider(0f, levelAcce, 10f, t);
            m_sliderTurboStatus.UpdateSlider(0f, levelTurbo, 10f, t);

            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }

        if(onComplete != null)
        {
            onComplete();
        }
    }
}
