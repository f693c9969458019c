// Plugin stand-in (not the MegaShapes asset's code): one knot of a shape's curve, as the game sets it.
using System;
using UnityEngine;

[Serializable]
public class MegaKnot
{
    /// <summary>The knot's point, in the shape's local space.</summary>
    public Vector3 p;

    /// <summary>The handle that shapes the curve coming into the knot (a point, not an offset).</summary>
    public Vector3 invec;

    /// <summary>The handle that shapes the curve leaving the knot (a point, not an offset).</summary>
    public Vector3 outvec;

    /// <summary>Roll about the curve at this knot, in degrees.</summary>
    public float twist;
}
