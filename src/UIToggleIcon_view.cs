/*
 * Shows or hides a set of icons from the state of the Toggle on the same object: each icon is
 * enabled either while the toggle is on or while it is off, per its flag. Awake subscribes to
 * value changes and applies the current state once, so icons are correct before the first click.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class UIToggleIcon_view : MonoBehaviour
{
    [System.Serializable]
    public class ToogleIcon {
        public Image image;
        public bool visibleWhenToogleOn;

        public void SetIcon(bool toogleValue)
        {
            if(visibleWhenToogleOn) {
                image.enabled = toogleValue;
            }
            else {
                image.enabled = !toogleValue;
            }
        }
    }

    public ToogleIcon[] targetIcons;

    private Toggle m_toogleParent;

    public Toggle toogleParent
    {
        get {
            if (m_toogleParent == null) {
                m_toogleParent = GetComponent<Toggle>();
            }
            return m_toogleParent;
        }
    }

    void Awake()
    {
        toogleParent.onValueChanged.AddListener(OnToggleChange);
        OnToggleChange(toogleParent.isOn);
    }

    private void OnToggleChange(bool toogleValue)
    {
        foreach (var icon in targetIcons) {
            // Null entries in the array are skipped.
            if (icon != null) {
                icon.SetIcon(toogleValue);
            }
        }

    }
}
