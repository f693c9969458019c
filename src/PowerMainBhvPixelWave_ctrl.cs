/*
 * Drives a pooled projectile that moves forward from its owner's car and stuns every other racer
 * its detector trigger touches, until its lifetime runs out or it is inhibited. Init is called
 * once to wire stats, prefabs and the mover, and it leaves the object hidden. VirtualCreateBhv
 * places and shows the object, LaunchBhv detaches it and starts the move, and StopBhv and then
 * VirtualDestroyBhv end it. VirtualDestroyBhv puts the object back under the projectile parent,
 * hides it and raises onVirtualDestroy so the holder can reuse it. Hits do not stop the wave, so
 * one launch can stun several cars.
 */
using System;

using UnityEngine;
public class PowerMainBhvPixelWave_ctrl : MonoBehaviour, IPowerInhibitable {
	[Header("Twister behaviour")]
	[SerializeField] private float m_pixelWaveLifetime;
	[SerializeField] private RemoteTrigger_Ctrl m_collDetector;
	[SerializeField] private RemoteTrigger_Ctrl m_collTarget;
	[SerializeField] private PowerBhvMoveFollower_ctrl m_powerBhvMove;
	[SerializeField] private GameObject m_prefabVFXPixelWaveBody;

	[Header("Car effect")]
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
	private IVFXPlayable m_vfxProjInhibit;


	/// <summary>
	/// Raised at the end of VirtualDestroyBhv with this instance, after the object has been hidden
	/// and reparented.
	/// </summary>
	public System.Action<PowerMainBhvPixelWave_ctrl> onVirtualDestroy;

	private void Awake() {

		// Subscribed once in Awake, before Init, so the handler stays attached across every reuse
		// of the pooled object.
		m_collDetector.onTriggerEnter += OnTriggerEnterRemote;
	}

	/// <summary>
	/// Overwrites the Inspector values with the caller's, so Init must run before VirtualCreateBhv
	/// and LaunchBhv. The VFX instances are created here as children of this transform, so they
	/// follow the projectile and are reused on every launch. A null prefab leaves its VFX null, and
	/// every later play or stop on it is skipped.
	/// </summary>
	public void Init(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, RaceStatus_model raceStatus, Transform projectileParent, RSP.PowerSharedStats_smodel powerStats, float moveSpeedKmh, float pixelWaveLifetime, GameObject prefabVFXProjectileBody, PowerBhvCarEffect_ctrl prefabBhvCarEffect, GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx, GameObject prefabVFXInhibit) {

        m_powerStats = powerStats;

		m_carOwner = carOwner;
		m_powerMaster = powerMaster;
		m_projectileParent = projectileParent;
		m_pixelWaveLifetime = pixelWaveLifetime;
		
		m_prefabVFXPixelWaveBody = prefabVFXProjectileBody;
		m_prefabBhvCarEffect = prefabBhvCarEffect;
		m_prefabVFXStartCarfx = prefabVFXStartCarfx;
		m_prefabVFXIdleCarfx = prefabVFXIdleCarfx;
		m_prefabVFXStopCarfx = prefabVFXStopCarfx;
		m_prefabVFXInhibit = prefabVFXInhibit;
		
		m_powerBhvMove.InitPowerBhv(raceStatus, carOwner, moveSpeedKmh, false);

		// Starts hidden; VirtualCreateBhv is what shows it.
		gameObject.SetActive(false);



		if( m_prefabVFXPixelWaveBody != null) {
			m_vfxProjBody = PowerUtil.InstantiateVFX(m_prefabVFXPixelWaveBody, transform, new LorbeNix.DVirtualTransform(transform));
		}

		if( m_prefabVFXInhibit != null) {

			m_vfxProjInhibit = PowerUtil.InstantiateVFX(m_prefabVFXInhibit, transform, new LorbeNix.DVirtualTransform(transform));
		}		
	}
	
	private void Update() {
		
	}


	private void OnTriggerEnterRemote(Collider coll) {

		
		
		MainObjectsAccess objAccess;
		objAccess = coll.GetComponent<MainObjectsAccess>();
		
		// Colliders without MainObjectsAccess, or whose car is the owner, are ignored, so the
		// caster never stuns itself.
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

				// The wave keeps running after a hit and can stun further cars in the same launch.
				StunRacerAccomplished(m_carOwner, carTarget);

				PowerUtil.CreateCarEffect(true, m_prefabBhvCarEffect, carTarget, m_powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);
			}
		}


	}


	private void StunRacerAccomplished(CarMaster3_ctrl carOwner, CarMaster3_ctrl carTarget) {

		if(Gameplay_events.onStunRacer != null) {
			
			Gameplay_events.onStunRacer(carOwner, carTarget, m_powerMaster);
		}


	}
	
	public void LaunchBhv() {

		m_isBhvRunning = true;

		// Detached from its parent so it moves in world space, independent of whatever held it
		// before launch.
		transform.SetParent(null);

		m_powerBhvMove.StartPowerBhv(transform.position, transform.rotation, true, 0f);

		// The detector is woken with a 0.2 argument, while the target trigger is woken without
		// one.
		m_collDetector.WakeupTrigger(0.2f);
		m_collTarget.WakeupTrigger();

		if( m_vfxProjBody != null) {
			m_vfxProjBody.PlayVFX();
		}


		// Clears timers left by an earlier launch before scheduling new ones. With a lifetime of
		// 3, StopBhv runs at 3 s and VirtualDestroyBhv at 3.2 s. A lifetime of zero or less
		// schedules nothing, so the wave runs until VirtualDestroyBhv or Inhibit is called.
		CancelInvoke();
		if( m_pixelWaveLifetime > 0f) {
			Invoke("StopBhv", m_pixelWaveLifetime);
			Invoke("VirtualDestroyBhv", m_pixelWaveLifetime + 0.2f);
		}
	}

	/// <summary>
	/// Halts movement and puts both triggers to sleep so no more hits occur, but leaves the object
	/// active and parented; hiding it is VirtualDestroyBhv's job.
	/// </summary>
	public void StopBhv() {

		m_powerBhvMove.StopMove();
		m_collDetector.SleepTrigger();
		m_collTarget.SleepTrigger();

		m_isBhvRunning = false;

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

		// Cancelling first keeps a pending StopBhv or VirtualDestroyBhv from firing on the object
		// after it has been returned and relaunched.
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
	/// Plays the inhibit VFX, stops at once, and hides the object 1 s later so the effect can be
	/// seen. Lifetime timers are not cancelled here, so an earlier scheduled VirtualDestroyBhv may
	/// still run first.
	/// </summary>
	public void Inhibit() {

		if(m_vfxProjInhibit != null) {
			m_vfxProjInhibit.PlayVFX();
		}

		StopBhv();
		Invoke("VirtualDestroyBhv", 1f);
		
	}


	#region Accessors
	public GameObject GetObjOwner() {
		return m_carOwner.gameObject;
	}


	/// <summary>
	/// Explicit interface implementation that hands the component's own GameObject to
	/// IPowerInhibitable callers.
	/// </summary>
	GameObject IPowerInhibitable.gameObject {
        get {
            return gameObject;
        }
    }
	#endregion
}
