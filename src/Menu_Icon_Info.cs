/*
 * A single menu icon. A button press passes the icon's own GameObject to whoever assigned
 * onBtnPress. Selecting or unselecting swaps the background sprite. A new-item badge appears when
 * UI_persist raises a notification whose tag matches this icon's tag, and selecting the icon hides
 * the badge again.
 */
using RSP;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Menu_Icon_Info : MonoBehaviour
{
    public UnityAction<GameObject> onBtnPress;
    public int panelID;
    public Sprite sprite_bg_unselected;
    public Sprite sprite_bg_selected;
    [Header("Components")]
    [SerializeField]
    private NotificationUI m_notificationTag;
    [SerializeField]
    private Image m_imgNewItem;
    [SerializeField]
    private Image img_bg;
    [SerializeField]
    private Sprite sprite_icon_selected;

    private void Awake()
    {
        m_imgNewItem.gameObject.SetActive(false);

        // Removing before adding keeps one subscription to the static event, and OnDestroy removes
        // it so a destroyed icon is no longer called.
        UI_persist.onNotificationNewItem -= ShowNotificacion;
        UI_persist.onNotificationNewItem += ShowNotificacion;
    }

    private void Start()
    {
        // The first UIButton_view in the children is used, and the icon passes its own GameObject
        // so a shared listener can tell which icon was pressed.
        gameObject.GetComponentInChildren<UIButton_view>().onClick.AddListener(() =>
        {
            if (onBtnPress != null)
            {
                onBtnPress(gameObject);
            }
        });
    }

    public void SelectIcon()
    {
        img_bg.sprite = sprite_bg_selected;
        m_imgNewItem.gameObject.SetActive(false);
    }

    public void UnSelectIcon()
    {
        img_bg.sprite = sprite_bg_unselected;
    }

    private void ShowNotificacion(NotificationUI tagNotification)
    {
        if(tagNotification == m_notificationTag)
        {
            m_imgNewItem.gameObject.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        UI_persist.onNotificationNewItem -= ShowNotificacion;
    }
}
