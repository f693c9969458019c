using UnityEngine;

namespace LorbeNix
{
    /// <summary>
    /// A data asset holding a set of custom tags.
    /// </summary>
    [CreateAssetMenu(menuName = "LorbeNix/Custom Tags")]
    public class CustomTags_scrObj : ScriptableObject
    {
    }
}
