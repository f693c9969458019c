// Plugin stand-in (not the MegaShapes asset's code): a loft component with its layers and its realtime flag; no meshes.
using UnityEngine;

public class MegaShapeLoft : MonoBehaviour
{
    /// <summary>The loft's layers, in the loft's order.</summary>
    public MegaLoftLayerBase[] Layers = new MegaLoftLayerBase[0];

    /// <summary>Whether the loft rebuilds while the game runs.</summary>
    public bool realtime = true;
}
