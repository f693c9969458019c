/*
 * Holds data for syncing several lofts along one MegaShape spline: the spline, a list of
 * BWLoftSegment stretches, sync and edit-lock switches, a length in meters and a MinMetersLength
 * constant of 0.5.
 */
using UnityEngine;
using System.Collections.Generic;
using BWMegaShape;
using LorbeNix;

namespace BWRoadPath3.BWEditor
{
	[SelectionBase]
	public class BWMegaMultiLoftSync : MonoBehaviour 
	{
		public MegaShape m_shapeSpline;
		public List<BWLoftSegment> m_loftSegments;
		public bool m_syncLoft = true;
		public bool m_lockEdition;

		Transform m_shapeTransf;
		public float m_metersLength;

		[SerializeField] bool d_logEvents;

		public const float MinMetersLength = 0.5f;

		#region CONST VECTORS & QUATERNIONS
		/// <summary>
		/// Fixed per-instance values equal to the zero, up and forward vectors and the identity
		/// rotation.
		/// </summary>
		readonly Vector3 VectZero = new Vector3(0, 0, 0);
		readonly Vector3 VectUp = new Vector3(0, 1, 0);
		readonly Vector3 VectForward = new Vector3(0, 0, 1);
		readonly Quaternion QuatIdentity = new Quaternion(0, 0, 0, 1);
		#endregion
	}
}
