/*
 * Holds the same fields as the simpler sync component, but stores BWLoftSegmentAdv entries with
 * per-layer segments. ExecuteInEditMode makes Unity send its MonoBehaviour messages in edit mode
 * too.
 */
using UnityEngine;
using System.Collections.Generic;
using BWMegaShape;
using LorbeNix;

namespace BWRoadPath3.BWEditor
{
	[SelectionBase]
	[ExecuteInEditMode]
	public class BWMegaMultiLoftSyncAdv : MonoBehaviour 
	{
		public MegaShape m_shapeSpline;
		public List<BWLoftSegmentAdv> m_loftSegments;
		public bool m_syncLoft = true;
		public bool m_lockEdition;

		Transform m_shapeTransf;
		public float m_metersLength;

		[SerializeField] bool d_logEvents;

		public const float MinMetersLength = 0.5f;
	}
}
