/*
 * Editor helper that collects every MegaShapeLoft in the scene and draws each one as a wire gizmo
 * tinted by its state. Ticking m_searchLofts in the inspector makes OnValidate call FindAllLofts,
 * which rebuilds m_loftsInfo. While the object is selected outside play mode, OnDrawGizmosSelected
 * refreshes each entry's flags and picks its color through GetColorForLoft.
 */
namespace BWRoadPath3.BWEditor
{
	using System.Collections.Generic;
	using UnityEngine;
	using BWMegaShape;
	using LorbeNix;

	public class BWLoftFinder : MonoBehaviour 
	{
		[System.Serializable]
		public class LoftEditorInfo
		{
			public MegaShapeLoft loft;
			public bool isFocused;
			public bool isEnable;
			public bool isRealtime;
			public bool isSomeLayerUnlocked;
			public bool isSomeLayerLocked;
			public bool haveCollider;

			/// <summary>
			/// Both lock flags are reset before the scan, so a loft with no layers leaves both
			/// false. A loft with mixed layers sets both true.
			/// </summary>
			public void UpdateLoftInfo()
			{
				if(loft == null)
					return ;
				
				isEnable = loft.enabled;
				isRealtime = loft.realtime;
				isSomeLayerUnlocked = false;
				isSomeLayerLocked = false;
				for(int i = 0 ; i < loft.Layers.Length ; i++)
				{
					if(loft.Layers[i].Lock == false)
					{
						isSomeLayerUnlocked = true;
					}
					if(loft.Layers[i].Lock == true)
					{
						isSomeLayerLocked = true;
					}
				}
				haveCollider = loft.GetComponent<MeshCollider>() != null;
			}
		}

		public bool m_searchLofts;

		public bool m_showGizmos = false;
		public List<LoftEditorInfo> m_loftsInfo = new List<LoftEditorInfo>();
		public Color m_colorAllDisable = Color.black;
		public Color m_colorEnableButNoRealtime = Color.gray;
		public Color m_colorEnableRealtimeButAllLocked = Color.yellow;
		public Color m_colorEnableRealtimeButSomeLocked = DColor.Orange_Orange;
		public Color m_colorAllEnable = Color.red;

		void OnValidate()
		{
			if(m_searchLofts == true)
			{
				// Cleared first so that the checkbox acts as a one-shot button.
				m_searchLofts = false;
				FindAllLofts();
			}
		}

		public void FindAllLofts()
		{
			MegaShapeLoft[] lofts = FindObjectsOfType<MegaShapeLoft>();
			// Replaces the whole list, dropping entries from any earlier search.
			m_loftsInfo = new List<LoftEditorInfo>(lofts.Length);
			for(int i = 0 ; i < lofts.Length ; i++)
			{
				m_loftsInfo.Add(new LoftEditorInfo());
				m_loftsInfo[i].loft = lofts[i];
				m_loftsInfo[i].UpdateLoftInfo();
			}
		}

		/// <summary>
		/// Checks run in priority order: disabled, then not realtime, then no unlocked layer, then
		/// some locked layer, and otherwise all enabled. Example: an enabled realtime loft with one
		/// locked and one unlocked layer gets the some-locked color. A loft with zero layers counts
		/// as all locked.
		/// </summary>
		public Color GetColorForLoft(LoftEditorInfo loftInfo)
		{
			if(loftInfo.isEnable == false)
				return m_colorAllDisable;
			if(loftInfo.isRealtime == false)
				return m_colorEnableButNoRealtime;
			if(loftInfo.isSomeLayerUnlocked == false)
				return m_colorEnableRealtimeButAllLocked;
			if(loftInfo.isSomeLayerLocked == true)
				return m_colorEnableRealtimeButSomeLocked;
			return m_colorAllEnable;
		}

		void OnDrawGizmosSelected()
		{
			if(Application.isPlaying == true) return;

			if(m_showGizmos == true && m_loftsInfo != null)
			{
				for(int i = 0 ; i < m_loftsInfo.Count ; i++)
				{
					// Lofts destroyed since the search compare equal to null and are skipped, but
					// they stay in the list.
					if(m_loftsInfo[i].loft == null)
						continue;
					
					m_loftsInfo[i].UpdateLoftInfo();
					Gizmos.color = GetColorForLoft(m_loftsInfo[i]);
					BWMegaShapeUtil.DrawLoftWireMeshGizmo(m_loftsInfo[i].loft);
				}
			}
		}
	}
}
