/*
 * When the object wakes, switches off realtime rebuilding on its MegaShapeLoft. If
 * m_deleteComponentOnAwake is set, it then destroys each non-null layer and the loft, and forces a
 * garbage collection 0.2 seconds later.
 */
using UnityEngine;
using GC = System.GC;
using BWMegaShape;
using LorbeNix;

public class BWMegaLoftOptim : MonoBehaviour 
{
	[SerializeField] bool m_deleteComponentOnAwake = true;
	[SerializeField] bool m_showGizmoOnSelect = true;

	void Awake()
	{
		MegaShapeLoft megaLoft = this.GetComponent<MegaShapeLoft>();
		if(megaLoft != null)
		{
			BWMegaShapeUtil.OffMegaLoftRealtime(megaLoft);
			if(m_deleteComponentOnAwake == true)
			{
				DestroyMegaLoft(megaLoft);
				Destroy(megaLoft);
				// Invoke finds the method by its string name, so renaming CollectGarbage quietly
				// stops this call.
				Invoke("CollectGarbage", 0.2f);
			}
		}
	}

	void DestroyMegaLoft(MegaShapeLoft megaLoft)
	{
		for(int i = 0 ; i < megaLoft.Layers.Length ; i++)
		{
			if(megaLoft.Layers[i] != null)
			{
				Destroy(megaLoft.Layers[i]);
			}
		}
		Destroy(megaLoft);
	}

	void CollectGarbage()
	{
		GC.Collect();
	}
}
