/*
 * Drives the category progress bar shown on the home screen, opened either directly (InitHome) or
 * after a race (InitGameplay). Both entry points set sprites, labels, bar colour and indicators,
 * then UpdateBarProgressCategory runs two coroutines: one moves the ascent/decline indicators and
 * one fills the bar and animates the points number. On the gameplay path, the old category
 * snapshot from UI_persist is the starting point and the last race's points are added on top. When
 * the fill ends, CheckCategoryStatus compares the old and current category to trigger the ascent
 * or decline animation, or to finish at once through onFinishUpdateCategoryBar.
 */
using BWGameUtilities;
using LorbeNix;
using RSP;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICategoryBarStatus_view : MonoBehaviour
{
    [Header("Parameters")]
    [ReadOnly] public int pointsLastRace;
    [ReadOnly] private bool fromGameplay;
    [ReadOnly] public int topPoints;
    [ReadOnly] public int currentRace;
    /// <summary>
    /// Default only; Start overwrites it with the race count of the user's current category.
    /// </summary>
    [ReadOnly] public int maximumRaces = 10;
    [ReadOnly] public int currentPoints;
    [ReadOnly] public int userCurrentCategory;
    [ReadOnly] public float pointsForAscent;
    [ReadOnly] public float pointsForDecline;
    /// <summary>
    /// Element 0 is taken as the most points one race can give, so the bar's full value is
    /// maximumRaces times this.
    /// </summary>
    [ReadOnly] public List<int> pointsPerPosition;

    [Header("Old Parameters")]
    public CategoryInfoBar_smodel oldInfoCategory;
    public int oldTopPoints;

    [SerializeField] private RectTransform m_indicatorAscent = null;
    [SerializeField] private RectTransform m_indicatorDecline = null;
    [Header("Components")]
    [SerializeField] private Animator m_animCategoryBar = null;
    [SerializeField] private ParticleSystem m_particleCategoryAscend = null;
    [SerializeField] private StateCategory m_categoryState = null;
    [SerializeField] private SliderCategory_smodel m_categorySlide = null;
    [SerializeField] private Image m_backgroundProgressBar = null;
    [SerializeField] private UIBouncingNumber_view m_stateRaceNumber = null;
    [SerializeField] private ParticleSystem m_particleStateRace = null;
    [SerializeField] private UIBouncingNumber_view m_currentPoints = null;
    [SerializeField] private Text m_pointsToDecline = null;
    [SerializeField] private Text m_pointsToAscent = null;
    [SerializeField] private Sprite m_barRed = null;
    [SerializeField] private Sprite m_barGreen = null;

    [Header("Category Image")] [SerializeField]
    private CategoryManager_scrObj categoriesSprites;
    [SerializeField] private UISpinElement m_shineCategory = null;
    [SerializeField] private Image m_categoryImg = null;
    [SerializeField] private Image m_categoryImgWhite = null;

    [ReadOnly] public bool isDecline;
    [ReadOnly] public bool isAscent;
    [ReadOnly] public bool isChangeCategory;
    public Action onFinishUpdateCategoryBar;
    
    [Header("Audios")] [SerializeField]
    private Audio_smodel audioAscent = null;

    [SerializeField] private Audio_smodel audioDecline = null;

    //Coroutines
    private IEnumerator c_UpdateBarProgress = null;
    private IEnumerator c_UpdateIndicators = null;
    [Header("Test")]
    public int Test_Addpoints = 10;
    [Header("Graphic Setup")]
    [SerializeField] private float durationCategoryBar = 2.0f;
    [SerializeField] private float durationIndicators = 1.0f;
    private void Awake()
    {
        // Removing before adding keeps the handler subscribed once even if Awake runs again on the
        // same object.
        UI_events.onHomeFromGameplay -= UpdateCurrentRacer;
        UI_events.onHomeFromGameplay += UpdateCurrentRacer;
        oldInfoCategory = UI_persist.oldInfoCategory;
    }

    private void Start()
    {
        m_particleStateRace.Stop();
        // categoryCode is 1-based, so 1 reads element 0 of gameCategories.
        maximumRaces = CurrSession_persist.gameData.gameCategories[CurrSession_persist.userData.status.categoryCode - 1].races;

        m_particleCategoryAscend.Stop();
        m_shineCategory.gameObject.SetActive(false);

    }

    public void InitHome()
    {
        // Category 1 hides the decline indicator; any other category shows it.
        if (userCurrentCategory == 1)
        {
            m_indicatorDecline.gameObject.SetActive(false);
        }
        else
        {
            m_indicatorDecline.gameObject.SetActive(true);
        }

        //Show the Debug
        DDebug.Log("UICategory: Init desde Home", DHTMLColor.Green_Palegreen);
        fromGameplay = false;//para saber el estado de la barra
        pointsLastRace = UI_persist.lastPointsWon;
        // Full bar value, e.g. 10 races with 25 points for first place gives 250.
        topPoints = maximumRaces * pointsPerPosition[0];
        // Turns races done into races left, e.g. 10 - 3 = 7. currentRace must hold a done count
        // before this runs, which is why UpdateInfoCategoryBar reloads it first.
        currentRace = maximumRaces - currentRace;
        m_stateRaceNumber.SetValueAnimated(currentRace);
        m_currentPoints.numberValue = currentPoints;
       

        // Category numbers are 1-based, while the sprite list is indexed from 0.
        m_categoryImg.sprite = categoriesSprites.categories[userCurrentCategory - 1].categorySprites;
        m_categoryImgWhite.sprite = categoriesSprites.categories[userCurrentCategory - 1].categorySpritesWhite;
        m_pointsToDecline.text = pointsForDecline.ToString();
        m_pointsToAscent.text = pointsForAscent.ToString();

        //Update para la barras dependiendo del contexto
        if (currentPoints < pointsForDecline)
        {
            m_categorySlide.slider.sprite = m_barRed;
        }
        else
        {
            m_categorySlide.slider.sprite = m_barGreen;
        }

        // Called by name after half a second, so renaming UpdateBarProgressCategory silently
        // breaks this call.
        Invoke("UpdateBarProgressCategory", 0.5f);
    }

    public void InitGameplay()
    {
        if (oldInfoCategory.userCategory == 1)
        {
            m_indicatorDecline.gameObject.SetActive(false);
        }
        else
        {
            m_indicatorDecline.gameObject.SetActive(true);
        }

        DDebug.Log("UICategory: Init desde Gameplay", DHTMLColor.Green_Palegreen);
        //Los puntos máximos los reemplazo por los que quedaron antes de cargar a gameplay
        oldTopPoints = oldInfoCategory.maximumRaces * oldInfoCategory.pointsPerPosition[0];
        //voy a guardar los puntos ganados en la ultima carrera
        pointsLastRace = UI_persist.lastPointsWon;
        // Same races-left conversion as InitHome, but taken from the pre-race snapshot.
        currentRace = oldInfoCategory.maximumRaces - oldInfoCategory.CurrRace;
        m_stateRaceNumber.numberValue = currentRace;
        //Como estamos iniciando de gameplay, tomamos los puntos antiguos
        m_currentPoints.numberValue = oldInfoCategory.points;

        m_categoryImg.sprite = categoriesSprites.categories[oldInfoCategory.userCategory - 1].categorySprites;
        m_categoryImgWhite.sprite = categoriesSprites.categories[oldInfoCategory.userCategory - 1].categorySpritesWhite;
        m_pointsToDecline.text = oldInfoCategory.pointsForDecline.ToString();
        m_pointsToAscent.text = oldInfoCategory.pointsForAscent.ToString();

        //Update para la barras dependiendo del contexto
        if (oldInfoCategory.points < oldInfoCategory.pointsForDecline)
        {
            m_categorySlide.slider.sprite = m_barRed;
        }
        else
        {
            m_categorySlide.slider.sprite = m_barGreen;
        }

        //Init de la barra de progreso
        m_categorySlide.UpdateSliderOffset(0.0f, oldInfoCategory.points, oldInfoCategory.points, oldTopPoints, 1);

        float ascentIndicatorValue = oldInfoCategory.pointsForAscent / (float)oldTopPoints;
        float declineIndicatorValue = oldInfoCategory.pointsForDecline / (float)oldTopPoints;
        // Lerp with t = 1 returns the ratio itself, and InverseLerp(0, 1, x) clamps it to 0..1;
        // e.g. 200 / 250 = 0.8 on a 400-wide bar puts the indicator at x = 320. The decline
        // indicator below reuses the ascent indicator's y.
        m_indicatorAscent.anchoredPosition = new Vector2(Mathf.InverseLerp(0, 1, Mathf.Lerp(0, ascentIndicatorValue, 1)) * m_backgroundProgressBar.rectTransform.rect.width, m_indicatorAscent.anchoredPosition.y);
        m_indicatorDecline.anchoredPosition = new Vector2(Mathf.InverseLerp(0, 1, Mathf.Lerp(0, declineIndicatorValue, 1)) * m_backgroundProgressBar.rectTransform.rect.width, m_indicatorAscent.anchoredPosition.y);

        // Set last so that UpdateBarProgressCategory and UpdateBarProgress take the snapshot-based
        // branches.
        fromGameplay = true;
    }

    /// <summary>
    /// Runs only at the end of the gameplay fill. A higher category number than the snapshot counts
    /// as ascent, a lower one as decline. For a change, it only sets the animator bool and
    /// isChangeCategory; onFinishUpdateCategoryBar is raised later from UpdateInfoCategoryBar.
    /// </summary>
    private void CheckCategoryStatus()
    {
        //Show the Debug
        DDebug.Log("UICategory: Checking new Category", DHTMLColor.Green_Palegreen);
        if (oldInfoCategory.userCategory < userCurrentCategory)
        {
            //Segun sea el caso ejecutaremos ciertas acciones
            DDebug.Log("UICategory: Ascendiendo", DHTMLColor.Green_Palegreen);
            isAscent = true;
            m_animCategoryBar.SetBool("isAscent", true);
            RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.PAGE_ASCEND_CATEGORY);
        }
        else if (oldInfoCategory.userCategory > userCurrentCategory)
        {
            //Segun sea el caso ejecutaremos ciertas acciones
            DDebug.Log("UICategory: Descendiendo", DHTMLColor.Green_Palegreen);
            isDecline = true;
            m_animCategoryBar.SetBool("isDecline", true);
            RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.PAGE_DECLINE_CATEGORY);
        }

        if (isDecline || isAscent)
        {
            isChangeCategory = true;
        }
        else
        {
            //Update para la barras dependiendo del contexto
            if ((oldInfoCategory.points + pointsLastRace) < oldInfoCategory.pointsForDecline)
            {
                m_categorySlide.slider.sprite = m_barRed;
            }
            else
            {
                m_categorySlide.slider.sprite = m_barGreen;
            }
            //Ya no se hará el cambio de categoria
            isChangeCategory = false;
            DDebug.Log("UICategory: Fin entrega de puntos", DHTMLColor.Green_Palegreen);
            onFinishUpdateCategoryBar?.Invoke();
        }
    }

    private void UpdateCurrentRaceState()
    {
        // Shows one race fewer than currentRace, animated.
        m_stateRaceNumber.SetValueAnimated(currentRace-1);
    }

    public void UpdateBarProgressCategory()
    {
        // Clears animator flags left over from a previous category change before a new fill
        // starts.
        m_animCategoryBar.SetBool("isAscent", false);
        m_animCategoryBar.SetBool("isDecline", false);
        if (!fromGameplay)
        {
            // Indicators are scaled against the same maximum the bar uses, so the lines and the
            // fill line up.
            UpdateIndicatorsCategory(fromGameplay, topPoints, pointsForAscent, pointsForDecline);
        }
        else
        {
            UpdateIndicatorsCategory(fromGameplay, oldTopPoints, oldInfoCategory.pointsForAscent, oldInfoCategory.pointsForDecline);
        }
        
        if (c_UpdateBarProgress != null)
        {
            StopCoroutine(c_UpdateBarProgress);
        }
        c_UpdateBarProgress = UpdateBarProgress(durationCategoryBar, fromGameplay, null);
        StartCoroutine(c_UpdateBarProgress);
    }

    /// <summary>
    /// offset selects the post-race path: the fill goes from the old points to old plus last race,
    /// e.g. 120 + 25 over 250 moves the fill from 0.48 to 0.58. Otherwise it fills from 0 to
    /// currentPoints over topPoints.
    /// </summary>
    private IEnumerator UpdateBarProgress(float duration, bool offset, Action onComplete = null)
    {
        //Vamos  actualizar el número de los puntos
        if (offset)
        {
            m_currentPoints.SetValueAnimated(oldInfoCategory.points + pointsLastRace);
        }
        else
        {
            m_currentPoints.SetValueAnimated(currentPoints);
        }

        float elapsedTime = 0.0f;
        float t = 0;

        // Running one extra frame past duration makes the last step reach t >= 1; Lerp clamps t,
        // so the bar ends exactly on its target.
        while (elapsedTime <= duration + Time.unscaledDeltaTime)
        {
            t = elapsedTime / duration;
            if (offset)
            {
                m_categorySlide.UpdateSliderOffset(0, (oldInfoCategory.points + pointsLastRace), oldInfoCategory.points, oldTopPoints, t);
            }
            else
            {
                m_categorySlide.UpdateSlider(0, currentPoints, topPoints, t);
            }
            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }
        // Reads the field rather than the offset parameter, so the category check follows the
        // current mode.
        if (fromGameplay)
        {
            CheckCategoryStatus();
        }
        onComplete?.Invoke();
    }

    public void UpdateIndicatorsCategory(bool offset, int points, float ascentPoints, float declinePoints)
    {
        if (c_UpdateIndicators != null)
        {
            StopCoroutine(c_UpdateIndicators);
        }
        c_UpdateIndicators = UpdateIndicators(durationIndicators, offset, points, ascentPoints, declinePoints, null);
        StartCoroutine(c_UpdateIndicators);
    }

    private IEnumerator UpdateIndicators(float duration, bool offset, int points, float ascentPoints, float declinePoints, Action onComplete = null)
    {
        // Indicator positions as fractions of the bar's full value, e.g. 200 / 250 = 0.8.
        float ascent = (ascentPoints / points);
        float decline = (declinePoints / points);

        //Animación designada de las lineas de las categoria de arriba y abajo
        float elapsedTime = 0.0f;
        float t = 0;

        while (elapsedTime <= duration + Time.unscaledDeltaTime)
        {
            t = elapsedTime / duration;
            // In offset mode the indicators are pinned at their final spots every frame, because t
            // is not used there. In home mode they slide from 0 to their targets over duration.
            if (offset)
            {
                m_indicatorAscent.anchoredPosition = new Vector2(Mathf.InverseLerp(0, 1, Mathf.Lerp(0.0f, ascent, 1)) * m_backgroundProgressBar.rectTransform.rect.width, m_indicatorAscent.anchoredPosition.y);
                m_indicatorDecline.anchoredPosition = new Vector2(Mathf.InverseLerp(0, 1, Mathf.Lerp(0.0f, decline, 1)) * m_backgroundProgressBar.rectTransform.rect.width, m_indicatorAscent.anchoredPosition.y);
            }
            else
            {
                m_indicatorAscent.anchoredPosition = new Vector2(Mathf.InverseLerp(0, 1, Mathf.Lerp(0.0f, ascent, t)) * m_backgroundProgressBar.rectTransform.rect.width, m_indicatorAscent.anchoredPosition.y);
                m_indicatorDecline.anchoredPosition = new Vector2(Mathf.InverseLerp(0, 1, Mathf.Lerp(0.0f, decline, t)) * m_backgroundProgressBar.rectTransform.rect.width, m_indicatorAscent.anchoredPosition.y);
            }
            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }

        onComplete?.Invoke();
    }

    /// <summary>
    /// Handler for onHomeFromGameplay. isChangeCategory guards it so the particle and the one-race
    /// countdown play once, until something clears the flag.
    /// </summary>
    private void UpdateCurrentRacer()
    {
        if (!isChangeCategory)
        {
            m_particleStateRace.Play();
            m_stateRaceNumber.SetValueAnimated(currentRace-1);
            isChangeCategory = true;
        }
    }

    /// <summary>
    /// Any state other than ascent plays the decline sound. Ascent also enables the shine and the
    /// burst. Both cases swap to the current category's sprites.
    /// </summary>
    public void UpdateSpriteCategory()
    {
        if (isAscent)
        {
            m_shineCategory.gameObject.SetActive(true);
            m_particleCategoryAscend.Play();
            if (audioAscent.IsAvalible()) PlaySound.PlayOneShot(audioAscent.GetAudio());
        }
        else
        {
            if (audioDecline.IsAvalible()) PlaySound.PlayOneShot(audioDecline.GetAudio());
        }
        m_categoryImg.sprite = categoriesSprites.categories[userCurrentCategory - 1].categorySprites;
        m_categoryImgWhite.sprite = categoriesSprites.categories[userCurrentCategory - 1].categorySpritesWhite;
    }

    //Desde el Activar el stand by para reiniciar las cosas
    public void UpdateInfoCategoryBar()
    {
        // Clears the shine and both animator flags so the next run starts with no category-change
        // state.
        m_shineCategory.gameObject.SetActive(false);
        isAscent = false;
        isDecline = false;
        m_animCategoryBar.SetBool("isAscent", false);
        m_animCategoryBar.SetBool("isDecline", false);
        onFinishUpdateCategoryBar?.Invoke();
        //Siempre se resetean para empezar de cero en la categoria
        currentRace = CurrSession_persist.userData.status.categoryRaces;
        // InitHome also sets fromGameplay false, so the refill that follows uses the home path.
        InitHome();
    }
    
    private void OnDestroy()
    {
        // Unsubscribes from the static event so it cannot call into a destroyed object.
        UI_events.onHomeFromGameplay -= UpdateCurrentRacer;
    }

    [Serializable] private class SliderCategory_smodel
    {
        public Image slider;
        public RectTransform thumb;

        public void UpdateSlider(float startValue, float targetValue, float maxValue, float t)
        {
            // Fill is the interpolated value as a fraction of startValue..maxValue, e.g. start 0,
            // target 100, max 250, t 0.5 gives 50 / 250 = 0.2.
            slider.fillAmount = Mathf.InverseLerp(startValue, maxValue, Mathf.Lerp(startValue, targetValue, t));
        }
        public void UpdateSliderOffset(float startValue, float targetValue, float offset, float maxValue, float t)
        {
            // Same as UpdateSlider, but the interpolation starts from offset instead of
            // startValue, while the fraction is still measured from startValue.
            slider.fillAmount = Mathf.InverseLerp(startValue, maxValue, Mathf.Lerp(offset, targetValue, t));
        }
    }
}
