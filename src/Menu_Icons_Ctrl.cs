/*
 * Drives the menu icon bar. It marks one entry of icons as selected, makes the Go button's white
 * overlay blink every frame, and replays the Go button's scale tween every five seconds, starting
 * after two seconds. InitMenuIcons sets every icon's state in one pass. SetSelectedIcon unselects
 * only the icon that it selected last, which is tracked in previousindex.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Menu_Icons_Ctrl : MonoBehaviour
{
    // INTERNAL EVENTS
    #region > INTERNAL_EVENTS <
    [System.Serializable]
    public class MyUnityEventInteger : UnityEvent<int>
    {
    }
    public MyUnityEventInteger onSelectPage;
    #endregion

    #region > PARAMETERS PUBLIC <
    [Header("Parameters")]
    [Range(0, 1)]
    public float percentAlphaBtnGo;
    [Header("Components")]
    [SerializeField]
    private UITweenScale_view m_btnGo;
    [SerializeField]
    private Image m_btnGoWhite;
    [SerializeField]
    private bool isTweenBtnGo;
    public List<GameObject> icons;
    public List<UIButton_view> btnPanelGarage;
    private int indexPanel;
    #endregion

    #region > PARAMETERS PRIVATE <
    /// <summary>
    /// -1 means SetSelectedIcon has not been called yet, so no previous icon is unselected.
    /// </summary>
    private int previousindex = -1;
    #endregion


    private void Awake()
    {
        isTweenBtnGo = false;
    }

    void Start()
    {
        // The method is called by name, so renaming TweenBtnGo silently stops the repeating tween.
        InvokeRepeating("TweenBtnGo", 2, 5);
    }

    void Update()
    {
        Color c = m_btnGoWhite.color;
        // Alpha follows a one-second sine wave scaled by percentAlphaBtnGo: with 0.5 it is 0.5 at
        // t = 0.25 s, 0 at 0.5 s and -0.5 at 0.75 s.
        float sinForBlink = percentAlphaBtnGo * Mathf.Sin(2 * Mathf.PI * Time.time);
        c.a = sinForBlink;
        m_btnGoWhite.color = c;
    }

    #region > GAME_METHOD <

    public void TweenBtnGo()
    {
        if (isTweenBtnGo)
        {
            isTweenBtnGo = false;
        }
        else
        {
            isTweenBtnGo = true;
        }
        // The tween is reset before playing so every call replays it from the start.
        m_btnGo.Reset(false);
        m_btnGo.PlayForward(null);
    }
    #endregion

    public void InitMenuIcons(int index)
    {
        for (int i = 0; i < icons.Count; i++)
        {
            if (i == index)
            {
                icons[i].GetComponent<Menu_Icon_Info>().SelectIcon();
            }
            else
            {
                icons[i].GetComponent<Menu_Icon_Info>().UnSelectIcon();
            }
        }
    }

    public void SetSelectedIcon(int index)
    {
        // previousindex is set only here, so after InitMenuIcons the icon unselected next is the
        // one this method chose last.
        if (previousindex >= 0)
        {
            icons[previousindex].GetComponent<Menu_Icon_Info>().UnSelectIcon();
        }
        icons[index].GetComponent<Menu_Icon_Info>().SelectIcon();
        previousindex = index;
    }
}
