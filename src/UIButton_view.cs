using UnityEngine.UI;

/// <summary>
/// The menus' button. The views subscribe to its onClick and lock it through interactable; a tap
/// (OnPointerClick) calls the listeners while the button is active, enabled and interactable.
/// </summary>
public class UIButton_view : Button
{
}
