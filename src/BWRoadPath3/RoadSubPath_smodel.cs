/*
 * A sub-path running alongside a road's main spline, shifted sideways at each node by that node's
 * amount plus a shared subpathOffset. The constructors and the width-scaled SetSubPath store the
 * amounts and rebuild the spline by moving each main-path node along its right vector. The other
 * SetSubPath takes ready-made points instead. Amounts are fractions of the half width: their sum
 * is multiplied by the half width and clamped to plus or minus the half width.
 */
using UnityEngine;
using System.Collections.Generic;
using LorbeNix;

namespace BWRoadPath3
{
	[System.Serializable]
	public class RoadSubPath_smodel 
	{
		[HideInInspector] public string name;
		public DSpline3D spline;
		public float subpathOffset;
		public List<float> subpathAmount = new List<float>(0);
		public bool showGizmos = true;

		public RoadSubPath_smodel(DSpline3D mainPath, float[] subpathAmount, float subpathOffset, string name, float baseWidth)
		{
			this.name = name;
			this.subpathAmount = new List<float>(subpathAmount);
			this.subpathOffset = subpathOffset;
			CreateSpline(mainPath, baseWidth);
		}

		/// <summary>
		/// Fills pathLenght zero amounts, so the sub-path starts on top of the main path.
		/// </summary>
		public RoadSubPath_smodel(DSpline3D mainPath, int pathLenght, string name, float baseWidth)
		{
			this.name = name;
			subpathAmount = new List<float>(new float[pathLenght]);
			subpathOffset = 0;
			CreateSpline(mainPath, baseWidth);
		}

		void CreateSpline(DSpline3D mainPath, float baseWidth)
		{
			DVirtualTransform[] virtualPoints; 
			virtualPoints = new DVirtualTransform[mainPath.nodesCount];

			DVirtualTransform posAndRot;
			float halfWidth = baseWidth / 2;
			for(int i = 0 ; i < virtualPoints.Length ; i++ )
			{
				posAndRot = mainPath.GetPosAndRotAt(i);

				// Nodes past the end of the amount list get no extra shift.
				float curSubPathAmount = 0;
				if(i < subpathAmount.Count){
					curSubPathAmount = subpathAmount[i];
				}
					
				// Example: baseWidth 10 gives halfWidth 5. Offset 0.2 plus amount 0.5 places the
				// node 3.5 right of the main path; a sum of 1.5 gives 7.5, clamped to 5. Negative
				// sums shift left.
				float cGlobalOffset =  Mathf.Clamp(halfWidth * (subpathOffset + curSubPathAmount), -halfWidth, halfWidth);

				Vector3 position = posAndRot.position + posAndRot.right * cGlobalOffset;
				virtualPoints[i] = new DVirtualTransform(position, posAndRot.rotation);
			}
			// Takes the main path's curve smoothing and distance resolution.
			spline = new DSpline3D(ref virtualPoints, mainPath.curveSmooth, mainPath.distanceResolution);
		}

		/// <summary>
		/// Like the other overload, but the half width at node i is scaled by widthScale[i]. Past
		/// the end of widthScale it falls back to the unscaled half width.
		/// </summary>
		void CreateSpline(DSpline3D mainPath, float baseWidth, float[] widthScale)
		{
			DVirtualTransform[] virtualPoints; 
			virtualPoints = new DVirtualTransform[mainPath.nodesCount];

			DVirtualTransform posAndRot;
			float halfWidth;
			for(int i = 0 ; i < virtualPoints.Length ; i++ )
			{
				if(i < widthScale.Length)
				{
					// Example: baseWidth 10 with widthScale 0.5 gives halfWidth 2.5, so a summed
					// amount of 1 shifts the node by 2.5.
					halfWidth = baseWidth / 2 * widthScale[i];
				}
				else{
					halfWidth = baseWidth / 2;
				}
					
				posAndRot = mainPath.GetPosAndRotAt(i);

				float curSubPathAmount = 0;
				if(i < subpathAmount.Count){
					curSubPathAmount = subpathAmount[i];
				}

				float cGlobalOffset =  Mathf.Clamp(halfWidth * (subpathOffset + curSubPathAmount), -halfWidth, halfWidth);

				Vector3 position = posAndRot.position + posAndRot.right * cGlobalOffset;
				virtualPoints[i] = new DVirtualTransform(position, posAndRot.rotation);
			}
			spline = new DSpline3D(ref virtualPoints, mainPath.curveSmooth, mainPath.distanceResolution);
		}

		public void SetSubPath(DSpline3D mainPath, float baseWidth, float[] subPathAmount, float[] widthScale)
		{
			this.subpathAmount = new List<float>(subPathAmount);
			CreateSpline(mainPath, baseWidth, widthScale);
		}

		/// <summary>
		/// Leaves subpathOffset unchanged and builds the spline from the given points, so the
		/// stored amounts do not place these points.
		/// </summary>
		public void SetSubPath(DSpline3D mainPath, float[] subPathAmount, List<DVirtualTransform> subPathPoints)
		{
			this.subpathAmount = new List<float>(subPathAmount);
			spline = new DSpline3D(subPathPoints, mainPath.curveSmooth, mainPath.distanceResolution);
		}

		/// <summary>
		/// Returns 0 for a null or empty list, without adding subpathOffset. Out-of-range indices
		/// read the nearest end. Example: amounts [0.1, 0.3], offset 0.2 and index 5 return 0.5.
		/// </summary>
		public float GetSubPathOffsetAmount(int index)
		{
			if(subpathAmount == null || subpathAmount.Count <= 0 ) return 0;
			index = Mathf.Clamp(index, 0, subpathAmount.Count - 1);
			return subpathAmount[index] + subpathOffset;
		}
	}
}
