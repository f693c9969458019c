/*
 * Holds the list of special in-app promotions for categories as an asset created from the
 * GameSetup menu.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewInAppsManager", menuName = "GameSetup/InApps Manager", order = 14)]
public class SpecialPromoInAppsManager_scrObj : ScriptableObject
{
    public List<InAppSpecialPromo> promoForCategories;
}
