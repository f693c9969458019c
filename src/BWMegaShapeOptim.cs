/*
 * In Awake, switches off realtime updating of the object's MegaShape. Depending on two inspector
 * flags, it then destroys that MegaShape in Start, deactivates the object, or both.
 */
using UnityEngine;
using BWMegaShape;

public class BWMegaShapeOptim : MonoBehaviour 
{
	[SerializeField] bool m_destroyOnStart;
	[SerializeField] bool m_deactiveObjOnAwake = true;

	// Use this for initialization
	void Awake () 
	{
		MegaShape megaShape = this.GetComponent<MegaShape>();
		if(megaShape != null)
		{
			BWMegaShapeUtil.OffMegaShapeRealtime(megaShape);
		}

		// Deactivating the object here means Start never runs, because Unity calls Start only on
		// active objects. With the default flags, the object is deactivated in Awake.
		if(m_destroyOnStart == false && m_deactiveObjOnAwake == true)
		{
			gameObject.SetActive(false);
		}
	}

	// Use this for initialization
	void Start () 
	{
		MegaShape megaShape = this.GetComponent<MegaShape>();
		if(m_destroyOnStart == true && megaShape != null)
		{
			Destroy(megaShape);
		}

		if(m_deactiveObjOnAwake == true)
		{
			gameObject.SetActive(false);
		}
	}
}
