/*
 * Holds the list of category models as an asset created from the GameSetup menu.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewCategoryManager", menuName = "GameSetup/Category Manager", order = 13)]
public class CategoryManager_scrObj : ScriptableObject
{
    public List<RSP.Category_smodel>  categories;
}
