/*
 * Shows the in-game coin count: EnableView toggles the panel, and UpdateCoins, ignored while the
 * panel is inactive in the hierarchy, sets the number and plays a bounce of equal duration.
 */
using UnityEngine;

public class UICoinsInGame_view : MonoBehaviour
{
    [SerializeField]        private GameObject m_panelView;

    public UIBouncingNumber_view coinsNumber;
    public DTweenBouncingObj_view coinBouncing;
    public float bounceDuration = 0.2f;

    public void EnableView(bool enable)
    {
        m_panelView.SetActive(enable);
    }

    public void UpdateCoins(int totalCoins)
    {
        if (!m_panelView.activeInHierarchy)
            return;

        coinsNumber.SetValueInmediatly(totalCoins, bounceDuration);
        coinBouncing.PlayBounceOneShot(bounceDuration);
    }
}
