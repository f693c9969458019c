using System;
using UnityEngine;

/// <summary>
/// The bag of items (coins) that a car picks up on the road: a trigger on the car that catches the
/// items of the chosen layers, counts them, hides them and shows the count on the HUD.
/// </summary>
public class ItemsBag_model : MonoBehaviour
{
    #region Editor
    [SerializeField]
    private LayerMask m_itemLayers;

    [SerializeField, ReadOnly]
    private int m_itemsCount;
    #endregion

    #region Variables
    public UICoinsInGame_view coinsHUD;

    /// <summary>
    /// Raised after each item caught.
    /// </summary>
    public Action onCatchItem;
    #endregion

    #region Properties
    public int itemsCount
    {
        get { return m_itemsCount; }
    }
    #endregion

    #region Unity API
    private void OnTriggerEnter(Collider other)
    {
        if (!LorbeNix.DMask.CheckMask(other.gameObject.layer, m_itemLayers))
            return;

        // The item is hidden, not destroyed, so a track can show it again.
        other.gameObject.SetActive(false);
        m_itemsCount++;

        if (coinsHUD != null)
            coinsHUD.UpdateCoins(m_itemsCount);
        if (onCatchItem != null)
            onCatchItem();
    }
    #endregion
}
