/*
 * Keeps one alert popup alive across scene loads. The first instance becomes the singleton, and
 * any later copy destroys its own GameObject before subscribing. Alerts arrive through
 * UI_persist.onAlertMessage, which sets the text, stores one completion callback and shows the
 * canvas. Pressing the popup button hides the canvas and then runs that callback. The parent
 * object, canvas and raycaster are switched together, so a hidden popup neither draws nor takes
 * input.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RSP;

public class MessagesPopups_Ctrl : MonoBehaviour
{
    #region > PARAMETERS PRIVATE <
    public delegate void ClickAction();
    public static event ClickAction OnClicked;

    private Animator animatorMessage;
    private System.Action onCompleteMessage;
    #endregion

    #region > PARAMETERS PUBLIC <
    [Header("UI")]
    [SerializeField]
    private Text txt_message;
    [SerializeField]
    private UIButton_view m_btnMessage;

    [Header("Components")]
    [SerializeField]
    private GameObject m_parentPopupMessage;
    [SerializeField]
    private Canvas m_canvasMessage;
    [SerializeField]
    private UnityEngine.UI.GraphicRaycaster m_raycasterCanvas;
    #endregion

    // SINGLETON
    #region > SINGLETON <
    private static MessagesPopups_Ctrl m_instance;
    /// <summary>
    /// Null until the first instance runs Awake.
    /// </summary>
    public static MessagesPopups_Ctrl instance
    {
        get { return m_instance; }
    }
    #endregion

    #region < MONOBEHAVIOUR METHODS >
    private void Awake()
    {
        // A duplicate returns before subscribing, so only the singleton listens for alerts and
        // button clicks.
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        m_instance = this;
        DontDestroyOnLoad(gameObject);
        // The popup starts hidden until an alert arrives.
        HideCanvas();
        // Removing before adding keeps a single subscription on both the static event and the
        // button.
        UI_persist.onAlertMessage -= OnShowAlerMessage;
        UI_persist.onAlertMessage += OnShowAlerMessage;
        m_btnMessage.onClick.RemoveListener(OnHideAlertMessage);
        m_btnMessage.onClick.AddListener(OnHideAlertMessage);
    }
    #endregion

    #region > INTERNAL_EVENTS <

    #region < CANVAS >
    private void ShowCanvas()
    {
        m_parentPopupMessage.SetActive(true);
        m_canvasMessage.enabled = true;
        m_raycasterCanvas.enabled = true;
    }

    private void HideCanvas()
    {
        m_parentPopupMessage.SetActive(false);
        m_canvasMessage.enabled = false;
        m_raycasterCanvas.enabled = false;
    }
    #endregion

    #region _____ INTERNAL_EVENTS _____
    public void AnimEvent_Message_In_Finish()
    {
    }
    public void AnimEvent_Message_Out_Finish()
    {
    }
    #endregion

    #endregion

    #region >GAME_METHODS<

    /// <summary>
    /// Metodo para mostrar mensaje de Alerta y ejecutar un callback despues de cerrar la alerta 
    /// </summary>
    /// <param name="message">Mensaje de alerta</param>
    /// <param name="onComplete">Callback</param>
    private void OnShowAlerMessage(string message, System.Action onComplete)
    {
        txt_message.text = message;

        // Clearing first means a new alert replaces any pending callback, and the callback of an
        // earlier alert that was still open never runs.
        onCompleteMessage = null;
        onCompleteMessage += onComplete;
        ShowCanvas();
    }

    private void OnHideAlertMessage()
    {
        // The callback is copied and cleared before it runs, so each alert's callback fires at
        // most once per button press.
        System.Action callback = onCompleteMessage;
        onCompleteMessage = null;
        HideCanvas();
        if (callback != null)
        {
            // The callback runs after the canvas hides; it is cleared before the call, so an alert
            // it opens keeps its callback and stays visible.
            callback();
        }
    }

    #endregion
}
