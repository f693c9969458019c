/*
 * Scrolls a credits list upward once and then closes. Awake stores the list's start position, sets
 * the end position to its height and calls Init. Init shows the panel, puts the list back at the
 * start and schedules MoveUpCredits after 2 seconds. That method runs a coroutine that moves the
 * list to the end position and then hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICredits_view : MonoBehaviour {

    [Header("Parameters")]
    public Vector2 heightScroll;
    public Vector2 startPosScroll;
    public Vector2 endPosScroll;
    public float lerpDuration = 5f;

    [Header("Components")]
    [SerializeField]
    UIButton_view m_btnClose;
    [SerializeField]
    RectTransform m_scrollCredits;
    private IEnumerator c_MoveUpCreditsCoroutine;

    private void Awake()
    {
        heightScroll = m_scrollCredits.sizeDelta;
        // Moving the list up by its own height scrolls its full length past its anchor.
        endPosScroll = new Vector2(0, m_scrollCredits.sizeDelta.y);
        startPosScroll = m_scrollCredits.anchoredPosition;

        m_btnClose.onClick.AddListener(HideCreditsPanel);

        Init();
    }

    public void Init()
    {
        ShowCreditsgPanel();
        m_scrollCredits.anchoredPosition = startPosScroll;
        // Invoke counts scaled time, so this delay stretches with Time.timeScale, while the scroll
        // itself uses unscaled time.
        Invoke("MoveUpCredits", 2f);       
    }

    private void HideCreditsPanel()
    {
        // Stops the scroll whether hiding comes from the close button or from the scroll
        // finishing.
        if (c_MoveUpCreditsCoroutine != null)
            StopCoroutine(c_MoveUpCreditsCoroutine);
        gameObject.SetActive(false);
        
    }

    private void ShowCreditsgPanel()
    {
        gameObject.SetActive(true);
    }

    public void MoveUpCredits()
    {
        // Stopping any earlier run means repeated Init calls restart the scroll instead of running
        // two at once.
        if(c_MoveUpCreditsCoroutine != null)
        {
            StopCoroutine(c_MoveUpCreditsCoroutine);
        }

        c_MoveUpCreditsCoroutine = MoveUpCreditsCoroutine(m_scrollCredits, endPosScroll, lerpDuration, HideCreditsPanel);
        StartCoroutine(c_MoveUpCreditsCoroutine);
    }

    private IEnumerator MoveUpCreditsCoroutine(RectTransform obj, Vector2 posTo, float duration, System.Action onComplete = null)
    {
        float elapsedTime = 0;
        float t = 0;
        // Runs one frame past the duration. Vector2.Lerp clamps t above 1, and the final
        // assignment snaps the list exactly to the end.
        while (elapsedTime <= duration + Time.unscaledDeltaTime)
        {
            t = elapsedTime / duration;
            Debug.Log("TIEMPO: " + t);
                        
            // Moves between the cached start and end positions. With lerpDuration 5, t is 0.5
            // after 2.5 seconds.
            obj.anchoredPosition = Vector2.Lerp(startPosScroll, endPosScroll, t);

            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }

        obj.anchoredPosition = endPosScroll;
        if (onComplete != null)
            onComplete.Invoke();
    }
}
