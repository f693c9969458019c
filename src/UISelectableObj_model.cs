using Api4;
using RSP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds only the tag. This type has no behaviour of its own.
/// </summary>
public class UISelectableObj_model : MonoBehaviour
{

    /// <summary>
    /// TAG para seleccionar el mundo 3d el objeto
    /// </summary>
    public enum UIObjectTag
    {
        Untagged,
        Card,
        PowerUp,
        Stores,
        Background
    }

    public UIObjectTag uiObjectTag;

}
