/*
 * Serializable record that places one loft layer on a stretch of path, from startMeters for
 * lengthMeters, and carries editor selection and focus positions.
 */
namespace BWMegaShape
{
	using UnityEngine;

	[System.Serializable]
	public class BWLoftLayerSegment 
	{
		/// <summary>
		/// Reads layer.LayerName, so a null layer throws here.
		/// </summary>
		public BWLoftLayerSegment(MegaLoftLayerBase layer)
		{
			this.layer = layer;
			this.layerName = layer.LayerName;
		}

		public bool invalid;
		public bool enable = true;
		public MegaLoftLayerBase layer;
		public string layerName;
		public float startMeters = 0;
		public float lengthMeters = 0.2f;

		public bool editor_isSelected;
		public Vector3 editor_focusStartPos;
		public Vector3 editor_focusEndPos;
	}
}
