/*
 * Road built from a main DSpline3D, two border splines and a list of sub-paths, with one width
 * scale per node. Width at a point is found by linearly interpolating the scales of the
 * neighbouring nodes and multiplying by baseWidth.
 */
using UnityEngine;
using System.Collections.Generic;
using LorbeNix;

namespace BWRoadPath3
{
	public class RoadPath_model : MonoBehaviour 
	{
		public float curveSmooth = 0.6f;
		public float baseWidth = 10;

		public int nodeLayer;

		[SerializeField] DSpline3D m_mainPath;
		[SerializeField] DSpline3D m_leftBorderPath;
		[SerializeField] DSpline3D m_rightBorderPath;
		[SerializeField] List<RoadSubPath_smodel> m_subPaths = new List<RoadSubPath_smodel>(0);
		[SerializeField] List<float> m_widthScale = new List<float>(0);

		#region PROPS
		public DSpline3D mainPath{
			get{ return m_mainPath;}
		}

		public DSpline3D leftBorderPath
		{
			get{ return m_leftBorderPath;}
		}

		public DSpline3D rightBorderPath
		{
			get{ return m_rightBorderPath;}
		}

		public int subPathsCount
		{
			get{ return m_subPaths.Count;}
		}

		public bool isValidRoadPath
		{
			get{ return m_mainPath != null && m_mainPath.isValid;}
		}
		#endregion

		public RoadSubPath_smodel GetSubPath(int subPathIndex)
		{
			return m_subPaths[subPathIndex];
		}

		public float GetWidthAtDistance(float metersFromStart)
		{
			// The integer part of the index picks a node and the fraction is the lerp factor
			// toward the next node.
			float gIndex = mainPath.GetContinuousIndexByDistance(metersFromStart);
			int iIndex0 = (int)gIndex;
			// Only the next index is clamped, so the last node reuses its own scale, while iIndex0
			// itself must lie inside the list. Example: scales [1, 1.2, 0.8] at index 1.5 give
			// 1.0, or 10 with baseWidth 10; index 2.4 clamps to node 2 and gives 8.
			int iIndex1 = Mathf.Clamp(iIndex0 + 1, 0, m_widthScale.Count - 1);
			float curWidthScale = Mathf.Lerp(m_widthScale[iIndex0], m_widthScale[iIndex1], gIndex - iIndex0);
			return curWidthScale * baseWidth;
		}

		/// <summary>
		/// Same interpolation as GetWidthAtDistance, but takes a continuous node index directly
		/// instead of a distance.
		/// </summary>
		public float GetWidthAt(float continuousIndex)
		{
			int iIndex0 = (int)continuousIndex;
			int iIndex1 = Mathf.Clamp(iIndex0 + 1, 0, m_widthScale.Count - 1);
			float curWidthScale = Mathf.Lerp(m_widthScale[iIndex0], m_widthScale[iIndex1], continuousIndex - iIndex0);
			return curWidthScale * baseWidth;
		}
	}
}
