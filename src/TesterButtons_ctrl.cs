using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button of the effects tester scene: its click runs the action that the tester gives it.
/// </summary>
public class TesterButtons_ctrl : MonoBehaviour
{
    #region Variables
    public Action onBtnClick;
    #endregion

    #region Unity API
    private void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null)
            button.onClick.AddListener(OnClick);
    }
    #endregion

    private void OnClick()
    {
        if (onBtnClick != null)
            onBtnClick();
    }
}
