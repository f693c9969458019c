using UnityEngine;
using UnityEngine.UI;


public class Messages_Ctrl : MonoBehaviour
{
    public delegate void ClickAction();
    /// <summary>
    /// Static, so every instance shares one pending callback.
    /// </summary>
    public static event ClickAction OnClicked;

    public Text txt_message;

    private Animator animatorMessage;

    // Use this for initialization
    void Start()
    {
        animatorMessage = gameObject.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    #region _____ INTERNAL_EVENTS _____
    /// <summary>
    /// Called from animation events; the bools are cleared so each In/Out transition plays once per
    /// request.
    /// </summary>
    public void AnimEvent_Message_In_Finish()
    {
        animatorMessage.SetBool("boolToMessageIn", false);
    }
    public void AnimEvent_Message_Out_Finish()
    {
        animatorMessage.SetBool("boolToMessageOut", false);
    }
    #endregion


    #region _____ GAME_METHODS _____
    /// <summary>
    /// Metodo para mostrar mensaje de Alerta y ejecutar un callback despues de cerrar la alerta 
    /// </summary>
    /// <param name="message">Mensaje de alerta</param>
    /// <param name="onComplete">Callback</param>
    public void ShowAlertmessage(string message, ClickAction onComplete)
    {
        // Clearing first keeps only the latest callback; an earlier alert's callback is dropped,
        // not queued.
        OnClicked = null;
        OnClicked += onComplete;

        txt_message.text = message;
        animatorMessage.SetBool("boolToMessageIn", true);
    }

    public void HideAlertMessage()
    {
        Debug.Log("Hide message");
        ClickAction callback = OnClicked;
        OnClicked = null;

        animatorMessage.SetBool("boolToMessageOut", true);

        if (callback != null)
        {
            // The callback runs after it is cleared and the hide animation starts, so if it opens
            // a new alert, that alert keeps its own callback.
            callback();
        }
    }

    #endregion
}
