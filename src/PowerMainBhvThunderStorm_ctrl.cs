/*
 * Drives a pooled storm projectile that follows ahead of the owner's car and stuns each other
 * racer its detector trigger touches while it runs. Init stores stats, prefabs and the follower
 * mover, creates the body, end, hit and inhibit VFX under this transform, and leaves the object
 * hidden. VirtualCreateBhv places and shows the storm, and LaunchBhv detaches it, starts the
 * follower and the body VFX, and schedules StopBhv and VirtualDestroyBhv. StopBhv swaps the body
 * VFX for the end-of-storm VFX. One second later, VirtualDestroyBhv hides the object, reparents it
 * and raises onVirtualDestroy for the pool.
 */
using System;

using UnityEngine;
public class PowerMainBhvThunderStorm_ctrl : MonoBehaviour, IPowerInhibitable {
	[Header("ThunderStorm behaviour")]
	[SerializeField] private float m_thunderStormLifetime;
	/// <summary>
	/// Held as the base mover type: StopMove is called through it, while Init and LaunchBhv fetch
	/// the PowerBhvMoveFollower_ctrl on the same GameObject for the follower-specific calls.
	/// </summary>
	[SerializeField] private PowerBhvMove_ctrl m_powerBhvMove;
	[SerializeField] private RemoteTrigger_Ctrl m_collDetector;
	[SerializeField] private RemoteTrigger_Ctrl m_collTarget;
	[SerializeField] private GameObject m_prefabVFXThunderStormBody;
	[SerializeField] private GameObject m_prefabVFXCharge;
	[SerializeField] private GameObject m_prefabVFXEndStorm;
	[SerializeField] private GameObject m_prefabVFXThunderStormHit;

	[Header("Stats")]
	[SerializeField] private float m_explodeChargeTime;
	[SerializeField] private float m_areaRadius;
	[SerializeField] private float m_areaLifetime;
	[SerializeField] private float m_effectChargeTime;

	[Header("Car effect")]
	[SerializeField] private PowerBhvAreaSphereHoldDetect_ctrl m_areaHoldDetect;
	[SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
	[SerializeField] private GameObject m_prefabVFXStartCarfx;
	[SerializeField] private GameObject m_prefabVFXIdleCarfx;
	[SerializeField] private GameObject m_prefabVFXStopCarfx;


	[Header("Inhibit")]
	[SerializeField] private GameObject m_prefabVFXInhibit;


	[Header("Current status")]
	[SerializeField][ReadOnly] private bool m_isAlive;
	[SerializeField][ReadOnly] private bool m_isBhvRunning;

    private RSP.PowerSharedStats_smodel m_powerStats;
	private CarMaster3_ctrl m_carOwner;
	private PowerMaster_ctrl m_powerMaster;
	private Transform m_projectileParent;

	private IVFXPlayable m_vfxProjBody;
	private IVFXPlayable m_vfxProjEndBody;
	private IVFXPlayable m_vfxProjHit;
	private IVFXPlayable m_vfxProjInhibit;

	public System.Action<PowerMainBhvThunderStorm_ctrl> onVirtualDestroy;

	private void Awake() {

		m_collDetector.onTriggerEnter += OnTriggerEnterRemote;
	}

	/// <summary>
	/// Overwrites every Inspector value with the caller's, so it must run before VirtualCreateBhv
	/// and LaunchBhv. The prefab tests use Unity's object-to-bool conversion, which is false for
	/// null or destroyed objects. A missing prefab leaves its VFX null, and later plays and stops
	/// on it are skipped.
	/// </summary>
	public void Init(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, RaceStatus_model raceStatus, Transform projectileParent, RSP.PowerSharedStats_smodel powerStats, float explodeChargeTime, float areaRadius, float areaLifetime,  float effectChargeTime, float  moveSpeedKmh, float thunderStormLifetime, GameObject prefabVFXProjectileBody, GameObject prefabVFXCharge, GameObject prefabVFXEndStorm, GameObject prefabVFXProjectileHit, PowerBhvCarEffect_ctrl prefabBhvCarEffect, GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx, GameObject prefabVFXInhibit) {

        m_powerStats = powerStats;

		m_carOwner = carOwner;
		m_powerMaster = powerMaster;
		m_projectileParent = projectileParent;
		m_thunderStormLifetime = thunderStormLifetime;
		m_explodeChargeTime = explodeChargeTime;
		m_areaRadius = areaRadius;
		m_areaLifetime = areaLifetime;
		m_effectChargeTime = effectChargeTime;
		
		m_prefabVFXThunderStormBody = prefabVFXProjectileBody;
		m_prefabVFXEndStorm = prefabVFXEndStorm;
		m_prefabVFXCharge = prefabVFXCharge;
		m_prefabVFXThunderStormHit = prefabVFXProjectileHit;
		m_prefabBhvCarEffect = prefabBhvCarEffect;
		m_prefabVFXStartCarfx = prefabVFXStartCarfx;
		m_prefabVFXIdleCarfx = prefabVFXIdleCarfx;
		m_prefabVFXStopCarfx = prefabVFXStopCarfx;
		m_prefabVFXInhibit = prefabVFXInhibit;
		
		m_powerBhvMove.gameObject.GetComponent<PowerBhvMoveFollower_ctrl>().InitPowerBhv(raceStatus, carOwner, moveSpeedKmh, false);

		gameObject.SetActive(false);

		if(m_prefabVFXEndStorm) {
			
			m_vfxProjEndBody = PowerUtil.InstantiateVFX(m_prefabVFXEndStorm, transform, new LorbeNix.DVirtualTransform(transform));
		}

		if( m_prefabVFXThunderStormBody) {
			
			m_vfxProjBody = PowerUtil.InstantiateVFX(m_prefabVFXThunderStormBody, transform, new LorbeNix.DVirtualTransform(transform));
		}



		if( m_prefabVFXThunderStormHit) {

			m_vfxProjHit = PowerUtil.InstantiateVFX(m_prefabVFXThunderStormHit, transform, new LorbeNix.DVirtualTransform(transform));
		}


		if(m_prefabVFXInhibit) {

			m_vfxProjInhibit = PowerUtil.InstantiateVFX(m_prefabVFXInhibit, transform, new LorbeNix.DVirtualTransform(transform));
		}


	}
	
	private void OnTriggerEnterRemote(Collider coll) {

		
		
		MainObjectsAccess objAccess;
		objAccess = coll.GetComponent<MainObjectsAccess>();
		
		
		if(objAccess != null) {

			CarMaster3_ctrl carTarget = objAccess.GetComponentOptim<CarMaster3_ctrl>();
			
			if(carTarget != null && carTarget != m_carOwner) {

				IPlayerStatus playerStatus = carTarget.GetComponent<IPlayerStatus>();
				if( playerStatus != null) {
					
					// If is invulnerable return
					if( playerStatus.isInvulnerable || playerStatus.isUnderSpecialMove) {
						return;
					}
				}


				// The storm keeps running after a hit, so several cars can be stunned in one
				// launch, and each hit restarts the hit VFX on the storm itself.
				StunRacerAccomplished(m_carOwner, carTarget);

				PowerUtil.CreateCarEffect(true, m_prefabBhvCarEffect, carTarget, m_powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);
				
				if( m_vfxProjHit != null) {
					m_vfxProjHit.PlayVFX();
				}


			}
		}

		

	}
	
	
	private void StunRacerAccomplished(CarMaster3_ctrl carOwner, CarMaster3_ctrl carTarget) {
		
		if(Gameplay_events.onStunRacer != null) {
			Gameplay_events.onStunRacer(carOwner, carTarget, m_powerMaster);
		}
	}
	
	public void LaunchBhv(float xOffset) {
		
		m_isBhvRunning = true;

		transform.SetParent(null);

		// xOffset goes straight to the follower's last argument, where the pixel wave passes 0.
		m_powerBhvMove.gameObject.GetComponent<PowerBhvMoveFollower_ctrl>().StartPowerBhv(transform.position, transform.rotation, true, xOffset);

		m_collDetector.WakeupTrigger(0.2f);
		m_collTarget.WakeupTrigger();
		
		// Stops any hit VFX still playing from a previous use before the body VFX starts.
		if( m_vfxProjHit != null) {
			m_vfxProjHit.StopVFX();
		}

		if( m_vfxProjBody != null)
		{
			m_vfxProjBody.PlayVFX();
		}


		// With a lifetime of 4, StopBhv runs at 4 s and VirtualDestroyBhv at 5 s. The extra
		// second, longer than the 0.2 s of the other powers, keeps the object visible while the
		// end-of-storm VFX plays. A lifetime of zero or less schedules nothing.
		CancelInvoke();
		if(m_thunderStormLifetime > 0f) {
			Invoke("StopBhv", m_thunderStormLifetime);
			Invoke("VirtualDestroyBhv", m_thunderStormLifetime + 1f);
		}
	}
	
	public void StopBhv() {
		
		m_powerBhvMove.StopMove();
		m_collDetector.SleepTrigger();
		m_collTarget.SleepTrigger();
		
		m_isBhvRunning = false;
		
		if( m_vfxProjHit != null) {
			m_vfxProjHit.StopVFX();
		}
		// The end VFX plays on every stop. That includes stops from Inhibit and from
		// VirtualDestroyBhv on a storm that is still running, where the object is hidden right
		// after the VFX starts.
		if( m_vfxProjEndBody != null) {
			m_vfxProjEndBody.PlayVFX();
		}
		if( m_vfxProjBody != null) {
			m_vfxProjBody.StopVFX();
		}

	}
	
	public void VirtualCreateBhv(Vector3 position, Quaternion rotation) {
		
		transform.position = position;
		transform.rotation = rotation;
		
		gameObject.SetActive(true);
		
		m_isAlive = true;
	}
	
	public void VirtualDestroyBhv() {
		
		// Pending timers are cleared first so the schedule of one launch cannot stop or hide the
		// reused object.
		CancelInvoke();
		if( m_isBhvRunning) {
			StopBhv();
		}
		
		m_isAlive = false;
		
		transform.SetParent(m_projectileParent);
		gameObject.SetActive(false);
		
		if(onVirtualDestroy != null) {
			onVirtualDestroy(this);
		}
	}
	
	
	/// <summary>
	/// Plays the inhibit VFX, then the end VFX through StopBhv, and hides the object 2 s later.
	/// Lifetime timers that are already scheduled are not cancelled and may hide it sooner.
	/// </summary>
	public void Inhibit() {
		
		if(m_vfxProjInhibit != null) {
			m_vfxProjInhibit.PlayVFX();
		}
		
		StopBhv();
		Invoke("VirtualDestroyBhv", 2f);
		
	}
	
	#region Accessors
	
	public GameObject GetObjOwner() {
		return m_carOwner.gameObject;
	}
	
	
	/// <summary>
	/// Exposes this component's GameObject through IPowerInhibitable.
	/// </summary>
	GameObject IPowerInhibitable.gameObject {
		get {
			return gameObject;
		}
	}
	#endregion
}
