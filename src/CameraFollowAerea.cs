using UnityEngine;

/// <summary>
/// Trails a reference point at the offset it had when the scene started, without inheriting its
/// rotation.
/// </summary>
public class CameraFollowAerea : MonoBehaviour {

	public Transform referencePoint;

	public bool follow = true;

	[Header("Follow translation")]
	[SerializeField]
	private bool m_enableSmooth = true;
	[SerializeField]
	private float m_followSmoothTime = 0.5f;
	private Vector3 m_followSmoothVelocity;
	private Vector3 m_followPosition;

	private Vector3 m_relativePos;

	// Use this for initialization
	void Start () {
		// Offset is taken in world space and later added in world space, so the
		// reference's rotation and scale do not affect it.
		m_relativePos = transform.position - referencePoint.position;
		m_followPosition = transform.position;

		// Unparented after the offset is captured so the parent stops moving the camera directly.
		transform.parent = null;
	}


	void LateUpdate () {
		if ( referencePoint == null )
			return;

		if ( follow )
		{
			if ( m_enableSmooth )
			{
				Vector3 newPosition = referencePoint.position + m_relativePos;
				m_followPosition = Vector3.SmoothDamp(m_followPosition, newPosition, ref m_followSmoothVelocity, m_followSmoothTime);	
			}
			else
			{
				m_followPosition = referencePoint.position + m_relativePos;				
			}

			transform.position = m_followPosition;
		}
	}
}
