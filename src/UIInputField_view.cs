/*
 * Checks a name typed into a child input field and, if it passes, shows a loading indicator and
 * hands the text to listeners. Awake wires the accept button and copies the inspector placeholder
 * and title into their labels. On a bad name, OnClickAccept raises a UI_persist alert. On a good
 * one it calls onStartRegister with the text and then onClickAccept. The loading object stays
 * active until HideLoading is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class UIInputField_view : MonoBehaviour {

    #region Components
    [Header("Parameters")]
    public string placeHolder;
    public string titleInput;
    public int minCharLimit;
    public int maxCharLimit = 12;
    [Header("Components")]
    [SerializeField]
    private Text m_inputText;
    [SerializeField]
    private Text m_placeHolder;
    [SerializeField]
    private Text m_title;
    [SerializeField]
    private UIButton_view m_acceptBtn;
    [SerializeField]
    private GameObject m_loading;
    [SerializeField]
    private Text m_DebugText;
    private InputField m_inputField;

    /// <summary>
    /// Finds the first InputField among this object's children on first access and caches it, so
    /// later reads reuse that reference.
    /// </summary>
    public InputField inputField {
        get {
            if(m_inputField == null) {
                m_inputField = GetComponentInChildren<InputField>();
            }
            return m_inputField;
        }
    }

    public UnityEvent onClickAccept;
    public Action<string> onStartRegister;
    #endregion
    void Awake() {
        // Removing before adding means OnClickAccept is subscribed once, even if it was already
        // registered.
        m_acceptBtn.onClick.RemoveListener(OnClickAccept);
        m_acceptBtn.onClick.AddListener(OnClickAccept);
        Init();
    }

    private void Init() {
        m_placeHolder.text = placeHolder;
        m_title.text = titleInput;
    }

    private void OnClickAccept() {
        // An empty text gets its own message. Otherwise the length must lie within
        // minCharLimit..maxCharLimit inclusive: with 3 and 12, "ab" is rejected, while "abc" and a
        // 12-character name pass.
        if (m_inputText.text == string.Empty) {
            Debug.Log("Register: empty name");
            if (UI_persist.onAlertMessage != null)
                UI_persist.onAlertMessage("You must enter a username to start playing", null);
        } else if (m_inputText.text.Length < minCharLimit || m_inputText.text.Length > maxCharLimit) {
            if (UI_persist.onAlertMessage != null)
                UI_persist.onAlertMessage("Your name must be at least " + minCharLimit + " characters and maximum " + maxCharLimit, null);
            Debug.Log("Tu nombre debe tener mínimo " + minCharLimit + " caracteres. Máximo " + maxCharLimit);
        } else {
            ShowLoading();
            // onStartRegister receives the text first, and the argument-less UnityEvent
            // onClickAccept fires after it.
            if (onStartRegister != null)
                onStartRegister(GetInputText());
            onClickAccept.Invoke();
            Debug.Log("UIInputField Nick: " + GetInputText());
        }
    }

    #region Public Methods
    public string GetInputText() {
        return m_inputText.text;
    }

    public void DebugSetText(string text) {
    }

    public void ShowLoading() {
        m_loading.SetActive(true);
    }

    public void HideLoading() {
        m_loading.SetActive(false);
    }

    #endregion
}
