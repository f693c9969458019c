/*
 * A node of a road path that stores its index and a width scale. It finds its RoadPath_model on
 * the transform parent and derives its width from the path's base width.
 */
using UnityEngine;

namespace BWRoadPath3
{
	[RequireComponent(typeof(SphereCollider))]
	public class RoadNode_model : MonoBehaviour 
	{
		public enum SubPathInfluence{
			Slave,
			Master
		}
		public enum NodeInfluence{
			Slave,
			Master
		}
		[SerializeField] RoadPath_model m_parentPath;
		[SerializeField] int m_nodeIndex = -1;
		[SerializeField] float m_widthScale = 1;

		public RoadPath_model parentPath
		{
			get {
				// Caches the path once found; while the lookup fails, each access retries it.
				if(m_parentPath == null && transform.parent != null)
				{
					m_parentPath = transform.parent.GetComponent<RoadPath_model>();
				}
				return m_parentPath;
			}
		}

		public int nodeIndex
		{
			get{ return m_nodeIndex;}
		}

		public float widthScale
		{
			get{ return m_widthScale;}
		}

		public float width
		{
			// Example: widthScale 1.5 with baseWidth 10 gives 15. Throws if no parent path is
			// found.
			get{ return m_widthScale * parentPath.baseWidth;}
		}
	}
		
}
