/*
 * Extension that overwrites one knot of a MegaShape spline (position, in and out tangents, twist)
 * and then recalculates the shape's length.
 */
using UnityEngine;
using LorbeNix;

public static class BWMegaShapeExtensions {

	public static void BWSetKnot(this MegaShape megaShape, int curve, int knot, Vector3 p, Vector3 intan, Vector3 outtan, float twist)
	{
		megaShape.splines[curve].knots[knot].p = p;
		megaShape.splines[curve].knots[knot].invec = intan;
		megaShape.splines[curve].knots[knot].outvec = outtan;
		megaShape.splines[curve].knots[knot].twist = twist;
		// Runs on every call, so setting several knots repeats the length calculation.
		megaShape.CalcLength();
	}
}
