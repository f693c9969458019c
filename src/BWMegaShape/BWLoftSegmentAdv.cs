/*
 * Ties one MegaShapeLoft to a list of per-layer segments that follows the loft's Layers array.
 * SetLoft aligns the list by index: it rebinds the existing entries, appends new ones and trims
 * the extras. RefreshLayerSegments matches by layer reference instead: it drops segments whose
 * layer is null and appends a segment for each layer that has none.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BWMegaShape
{
	[System.Serializable]
	public class BWLoftSegmentAdv
	{
		public bool enable = true;
		public MegaShapeLoft loft;
		public float startRefMeters;
		public List<BWLoftLayerSegment> layerSegs = null;
		public bool editor_isSelected;
		public bool editor_unfold;

		public void SetLoft(MegaShapeLoft loft)
		{
			this.loft = loft;
			int loftLayers = loft.Layers.Length;
			if(layerSegs == null)
				layerSegs = new List<BWLoftLayerSegment>(loftLayers);
			// Count is taken before the loop, so only the old entries are rebound. Example: 3
			// layers and 5 segments rebind entries 0 to 2, then remove the last 2.
			int layerSegsCount = layerSegs.Count;
			for(int i = 0 ; i < loftLayers ; i++)
			{
				if(i < layerSegsCount)
				{
					layerSegs[i].layer = loft.Layers[i];
					continue;
				}

				layerSegs.Add(new BWLoftLayerSegment(loft.Layers[i]));
			}
			if(loftLayers < layerSegsCount){
				layerSegs.RemoveRange(loftLayers, layerSegsCount - loftLayers);
			}
		}

		public void RefreshLayerSegments()
		{
			if(loft == null)
				return;
			
			int megaLayersLenght = loft.Layers.Length;
			// Create list if it doesnt exist. If it doesnt exist it's not necesary to verify existing segments.
			if(layerSegs == null)
			{
				layerSegs = new List<BWLoftLayerSegment>(megaLayersLenght);
			}else{
				// Remove inexisting layers
				layerSegs.RemoveAll(f => f.layer == null);
				// Create segments for all existing layer without segment
				for(int i = 0 ; i < megaLayersLenght ; i++)
				{
					// Matching is by reference, so reordered layers keep their segments, and each
					// new segment goes to the end of the list.
					BWLoftLayerSegment segment = layerSegs.Find(f => f.layer == loft.Layers[i]);
					if(segment == null)
					{
						layerSegs.Add(new BWLoftLayerSegment(loft.Layers[i]));
					}
				}
			}
		}
	}
}
