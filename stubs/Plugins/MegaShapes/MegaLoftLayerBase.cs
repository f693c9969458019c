// Plugin stand-in (not the MegaShapes asset's code): one layer of a loft, with its name and lock flag.
using UnityEngine;

public class MegaLoftLayerBase : MonoBehaviour
{
    public string LayerName = "";

    /// <summary>A locked layer is not rebuilt.</summary>
    public bool Lock;
}
