// Plugin stand-in (not the MegaShapes asset's code): a shape component holding its curves' knot data; no meshes.
using System.Collections.Generic;
using UnityEngine;

public class MegaShape : MonoBehaviour
{
    public List<MegaSpline> splines = new List<MegaSpline>();

    /// <summary>
    /// Recomputes every curve's length after its knots were changed; returns the first curve's length.
    /// </summary>
    public float CalcLength()
    {
        float first = 0f;
        for (int i = 0; i < splines.Count; i++)
        {
            float len = splines[i].CalcLength();
            if (i == 0)
            {
                first = len;
            }
        }
        return first;
    }
}
