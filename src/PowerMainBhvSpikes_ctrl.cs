/*
 * Drives a pooled spike trap that the owner's car places ahead at a given distance and side
 * offset; the trap then stuns the first other racer that touches it. Init wires stats, prefabs and
 * the locate mover, and it leaves the object hidden. VirtualCreateBhv shows the trap at a pose,
 * and LaunchBhv detaches it and starts the locate move with the owner's current speed. The
 * triggers stay asleep until the mover calls OnCompleteLocation, which shows the body and arms
 * them. A hit stops the trap and plays the hit VFX. The lifetime timers or Inhibit end it through
 * VirtualDestroyBhv, which hides it, reparents it and raises onVirtualDestroy.
 */
using System;

using UnityEngine;
public class PowerMainBhvSpikes_ctrl : MonoBehaviour, IPowerInhibitable {
	[Header("Coco behaviour")]
	[SerializeField] private float m_spikesLifetime;
	[SerializeField] private PowerBhvMoveLocate_ctrl m_powerBhvMove;
	[SerializeField] private RemoteTrigger_Ctrl m_collDetector;
	[SerializeField] private RemoteTrigger_Ctrl m_collTarget;
	[SerializeField] private GameObject m_prefabVFXSpikesBody;
	[SerializeField] private GameObject m_prefabVFXSpikesHit;

	[Header("Car effect")]
	[SerializeField] private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
	[SerializeField] private GameObject m_prefabVFXStartCarfx;
	[SerializeField] private GameObject m_prefabVFXIdleCarfx;
	[SerializeField] private GameObject m_prefabVFXStopCarfx;

	[Header("Current status")]
	[SerializeField][ReadOnly] private bool m_isAlive;
	[SerializeField][ReadOnly] private bool m_isBhvRunning;

    private RSP.PowerSharedStats_smodel m_powerStats;
	private CarMaster3_ctrl m_carOwner;
	private PowerMaster_ctrl m_powerMaster;
	private Transform m_bodyParent;

	/// <summary>
	/// Inspector default of 0.5; Init replaces it with the caller's value before it is passed to
	/// the mover.
	/// </summary>
	[SerializeField] private float m_timeToLocate = 0.5f;

	private IVFXPlayable m_vfxProjBody;
	private IVFXPlayable m_vfxProjHit;
	private IVFXPlayable m_vfxProjInhibit;

	public System.Action<PowerMainBhvSpikes_ctrl> onVirtualDestroy;

	private void Awake() {

		m_collDetector.onTriggerEnter += OnTriggerEnterRemote;
	}

	public void Init(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, RaceStatus_model raceStatus, Transform projectileParent, RSP.PowerSharedStats_smodel powerStats, float timeToLocate, float spikesLifetime, GameObject prefabVFXSpikesBody, GameObject prefabVFXSpikesHit, PowerBhvCarEffect_ctrl prefabBhvCarEffect, GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx, GameObject prefabVFXInhibit) {

        m_powerStats = powerStats;

		m_carOwner = carOwner;
		m_powerMaster = powerMaster;
		m_bodyParent = projectileParent;
		m_timeToLocate = timeToLocate;
		m_spikesLifetime = spikesLifetime;
		
		m_prefabVFXSpikesBody = prefabVFXSpikesBody;
		m_prefabVFXSpikesHit = prefabVFXSpikesHit;
		m_prefabBhvCarEffect = prefabBhvCarEffect;
		m_prefabVFXStartCarfx = prefabVFXStartCarfx;
		m_prefabVFXIdleCarfx = prefabVFXIdleCarfx;
		m_prefabVFXStopCarfx = prefabVFXStopCarfx;

		// The locate mover is given the time to locate rather than a move speed.
		m_powerBhvMove.gameObject.GetComponent<PowerBhvMoveLocate_ctrl>().InitPowerBhv(raceStatus, carOwner, m_timeToLocate);

		gameObject.SetActive(false);


		if(m_prefabVFXSpikesBody != null ) {
			m_vfxProjBody = PowerUtil.InstantiateVFX(m_prefabVFXSpikesBody, transform, new LorbeNix.DVirtualTransform(transform));
		}


		if( m_prefabVFXSpikesHit != null) {

			m_vfxProjHit = PowerUtil.InstantiateVFX(m_prefabVFXSpikesHit, transform, new LorbeNix.DVirtualTransform(transform));
		}

	}
	
	private void Update() {
		
	}
	
	
	private void OnTriggerEnterRemote(Collider coll) {

		
		
		MainObjectsAccess objAccess;
		objAccess = coll.GetComponent<MainObjectsAccess>();
		
		if(objAccess != null) {

			CarMaster3_ctrl carTarget = objAccess.GetComponentOptim<CarMaster3_ctrl>();
			
			// The owner's own car is skipped, and so is any target that reports invulnerability or
			// a special move.
			if(carTarget != null && carTarget != m_carOwner) {

				IPlayerStatus playerStatus = carTarget.GetComponent<IPlayerStatus>();
				if( playerStatus != null) {

					// If is invulnerable return
					if( playerStatus.isInvulnerable || playerStatus.isUnderSpecialMove) {
						return;
					}
				}

				// Stun
				StunRacerAccomplished(m_carOwner, carTarget);
				PowerUtil.CreateCarEffect(true, m_prefabBhvCarEffect, carTarget, m_powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);

				// Stop and hit
				StopBhv();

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

	public void LaunchBhv(float xOffset, float distance) {

		m_isBhvRunning = true;
		
		transform.SetParent(null);
		
		// Get speed
		float ownerSpeedMs = 0f;
		// The owner's speed in m/s is handed to the mover; a car without ICarPhysics passes 0.
		ICarPhysics carPhysics = m_carOwner.GetComponent<ICarPhysics>();
		if( carPhysics != null) {
			ownerSpeedMs = carPhysics.speedMs;
		}

		m_powerBhvMove.StartPowerBhv(transform.position, transform.rotation, ownerSpeedMs, distance, xOffset, OnCompleteLocation);

		// Kept asleep until OnCompleteLocation, so the trap cannot hit anything while it is still
		// moving into place; any hit VFX left from a previous use is stopped as well.
		m_collDetector.SleepTrigger();

		if( m_vfxProjHit != null) {
			m_vfxProjHit.StopVFX();
		}

		// With a lifetime of 5, StopBhv runs at 5 s and VirtualDestroyBhv at 5.2 s. These timers
		// stay scheduled after a hit, so the scheduled StopBhv still runs and stops the hit VFX at
		// the lifetime mark. A lifetime of zero or less leaves the trap armed until it is
		// destroyed or inhibited.
		CancelInvoke();
		if( m_spikesLifetime > 0f) {
			Invoke("StopBhv", m_spikesLifetime);
			Invoke("VirtualDestroyBhv", m_spikesLifetime + 0.2f);
		}
	}

	/// <summary>
	/// Callback from the locate mover once the trap reaches its spot. The detector is woken here
	/// with a 0.05 argument, where the other powers pass 0.2 at launch.
	/// </summary>
	private void OnCompleteLocation() {
		
		if( m_vfxProjBody != null) {
			m_vfxProjBody.PlayVFX();
		}

		m_collDetector.WakeupTrigger(0.05f);
		m_collTarget.WakeupTrigger();

	}

	public void StopBhv() {
		
		m_powerBhvMove.StopMove();
		m_collDetector.SleepTrigger();
		m_collTarget.SleepTrigger();
		
		m_isBhvRunning = false;

		if( m_vfxProjHit != null) {
			m_vfxProjHit.StopVFX();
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
	
	/// <summary>
	/// CancelInvoke runs first so timers from this launch cannot act on the object once it has been
	/// reused.
	/// </summary>
	public void VirtualDestroyBhv() {
		
		CancelInvoke();
		if( m_isBhvRunning) {
			StopBhv();
		}
		
		m_isAlive = false;
		
		transform.SetParent(m_bodyParent);
		gameObject.SetActive(false);
		
		if(onVirtualDestroy != null) {
			onVirtualDestroy(this);
		}
	}
	
	
	/// <summary>
	/// Stops at once and hides the object 2 s later; lifetime timers that are already scheduled are
	/// left in place.
	/// </summary>
	public void Inhibit() {
		
		if(m_vfxProjInhibit != null) {
			m_vfxProjInhibit.PlayVFX();
		}
		
		StopBhv();
		Invoke("VirtualDestroyBhv", 2f);
		
	}
	
	
	#region Accessors
	/// <summary>
	/// Returns the GameObject of the owner car set by Init.
	/// </summary>
	public GameObject GetObjOwner() {
		return m_carOwner.gameObject;
	}
	
	
	GameObject IPowerInhibitable.gameObject {
		get {
			return gameObject;
		}
	}
	#endregion
}
