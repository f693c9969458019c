/*
 * Warns the player's car about Ahead-type moving power-ups coming from behind. FixedUpdate scans a
 * sphere and keeps the nearest threat per lane (left, center, right), plus a chaser aimed at this
 * car. Each threat is stored as a gap normalized by the detection radius. Update passes those gaps
 * to the UI detector view. InitDetector must succeed first, and a gap of 0 means nothing detected.
 */
using UnityEngine;

public class CarPowersDetector_ctrl : MonoBehaviour
{ 
	[SerializeField] private Transform m_parentUIDetector;
	[SerializeField][ReadOnly] private bool m_initialized;
	[SerializeField][ReadOnly] private CarMaster3_ctrl m_playerCar;
	[SerializeField][ReadOnly] private UIPowersDetector_view m_detectorView;

	[SerializeField] private LayerMask m_powerUpsLayer;
	
	[SerializeField] private float m_radiusDetection;
	[SerializeField] private float m_minLaneOffset;

	private Collider[] m_powerUpsAttacking = new Collider[20];
	
	private IPlayerStatus m_iPlayerStatus;
	
	private float m_gapChaser;
	private float m_gapLeft;
	private float m_gapCenter;
	private float m_gapRight;
	
	void FixedUpdate()
	{
		if (!m_initialized) { return; }
		PowersDetection();
	}
	
	void Update()
	{
		if (!m_initialized) { return; }
		ShowDetection();
	}
	
	public UIPowersDetector_view InitDetector(CarMaster3_ctrl playerCar, UIPowersDetector_view prefabDetectorView)
	{
		this.m_playerCar = playerCar;
		this.m_iPlayerStatus = playerCar.GetComponent<IPlayerStatus>();

		this.m_detectorView = Instantiate<UIPowersDetector_view>(prefabDetectorView, m_parentUIDetector);
		this.m_detectorView.InitUIPowersDetector();
		
		// The view is already instantiated, but without IPlayerStatus the detector stays off and
		// null is returned.
		if (m_iPlayerStatus == null) return null;
		
		m_initialized = true;

		return m_detectorView;
	}
	
	private void PowersDetection()
	{
		m_gapChaser = m_gapLeft = m_gapCenter = m_gapRight = 0f;
		
		// During a special move all gaps stay 0, so the indicators clear.
		if (m_iPlayerStatus.isUnderSpecialMove) { return; }
		
		int overlapsCount = Physics.OverlapSphereNonAlloc(transform.position, m_radiusDetection, m_powerUpsAttacking, m_powerUpsLayer, QueryTriggerInteraction.Collide);
		for (int i = 0; i < overlapsCount; i++)
		{
			MainObjectsAccess objAccess = m_powerUpsAttacking[i].GetComponent<MainObjectsAccess>();
			if (objAccess == null) { continue; }
			PowerBhvMove_ctrl powerUp = objAccess.GetComponentOptim<PowerBhvMove_ctrl>();
			if (powerUp == null) { continue; }
			if (powerUp.powerUpType != RSP.PowerUpType.Ahead) { continue; }

			// Positive only when the projectile has travelled less than the car, meaning it is
			// behind. Example: car at 500 m, projectile at 495 m and radius 10 give 0.5.
			float distanceForDetection = (m_playerCar.carPos.fromStartMeters - powerUp.traveledDistance) / m_radiusDetection;
			if (distanceForDetection <= 0) { continue; }
			
			// Evaluate if it's a chaser projectile
			if (powerUp.isChaser && powerUp.carTarget == m_playerCar)
			{
				// 0 marks an empty slot, so the first hit fills it and later ones keep the
				// smallest gap.
				if (m_gapChaser == 0 || distanceForDetection < m_gapChaser)
					m_gapChaser = distanceForDetection;
			}
			
			// Evaluate side
			if (powerUp.offsetValue > m_minLaneOffset)
			{
				// Offsets beyond plus or minus m_minLaneOffset count as right or left, and
				// anything between counts as center; a chaser is also counted in its lane.
				if (m_gapRight == 0 || distanceForDetection < m_gapRight)
				{
					m_gapRight = distanceForDetection;
				}
				continue;
			}
			if (powerUp.offsetValue < -m_minLaneOffset)
			{
				if (m_gapLeft == 0 || distanceForDetection < m_gapLeft)
				{
					m_gapLeft = distanceForDetection;
				}
				continue;
			}
			
			if (m_gapCenter == 0 || distanceForDetection < m_gapCenter)
				m_gapCenter = distanceForDetection;
		}
	}
	
	private void ShowDetection()
	{
		m_detectorView.SetBoardIndicator(m_gapLeft, m_gapCenter, m_gapRight);
		m_detectorView.EnableProjectileTargeted(m_gapChaser);
	}
}
