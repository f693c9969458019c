// Plugin stand-in (not the MegaShapes asset's code): one curve of a shape, a chain of cubic Bezier spans between its knots.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MegaSpline
{
    const int StepsPerSpan = 32;

    public List<MegaKnot> knots = new List<MegaKnot>();

    /// <summary>The curve's length in shape units, as the last CalcLength found it.</summary>
    public float length;

    /// <summary>
    /// Sums each span (knot i's point and out handle, knot i+1's in handle and point) by short chords.
    /// </summary>
    public float CalcLength()
    {
        float total = 0f;
        for (int i = 0; i + 1 < knots.Count; i++)
        {
            MegaKnot a = knots[i];
            MegaKnot b = knots[i + 1];
            Vector3 prev = a.p;
            for (int s = 1; s <= StepsPerSpan; s++)
            {
                Vector3 curr = Bezier(a.p, a.outvec, b.invec, b.p, (float)s / StepsPerSpan);
                total += Vector3.Distance(prev, curr);
                prev = curr;
            }
        }
        length = total;
        return total;
    }

    static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float u = 1f - t;
        return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
    }
}
