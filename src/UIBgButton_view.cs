using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// The screen-wide background behind an opened card: shown while a card is open, and a tap on it
/// hands its own object (tagged Background by its UISelectableObj_model) to onCardActive, so the
/// controller closes the open card.
/// </summary>
public class UIBgButton_view : MonoBehaviour, IPointerClickHandler
{
    public UnityAction<GameObject> onCardActive;

    public void ShowBgButton()
    {
        gameObject.SetActive(true);
    }

    public void HideBgButton()
    {
        gameObject.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isActiveAndEnabled && onCardActive != null)
        {
            onCardActive(gameObject);
        }
    }
}
