/*
 * Runs a single twister projectile that moves along a zigzag path and stuns every opposing car it
 * passes through. Init hands the speed to the zigzag mover and builds the body and inhibit
 * effects, then VirtualCreateBhv places and shows the object. LaunchBhv detaches it, starts the
 * move, wakes the triggers and arms the lifetime timers. A timer or Inhibit leads to
 * VirtualDestroyBhv, which reparents and hides the object and fires onVirtualDestroy for reuse.
 */
using UnityEngine;
using RSP;
using System;
using LorbeNix;

public class PowerMainBhvTwister_ctrl : MonoBehaviour, IPowerInhibitable
{
    [Header("Twister behaviour")]
	[SerializeField] float m_twisterLifetime;
	[SerializeField] RemoteTrigger_Ctrl m_collDetector;
	[SerializeField] RemoteTrigger_Ctrl m_collTarget;	
	[SerializeField] PowerBhvMove_ctrl m_powerBhvMove;

	[SerializeField] GameObject m_prefabVFXTwisterBody;

	[Header("Car effect")]
	[SerializeField] PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
	[SerializeField] GameObject m_prefabVFXStartCarfx;
	[SerializeField] GameObject m_prefabVFXIdleCarfx;
	[SerializeField] GameObject m_prefabVFXStopCarfx;

	[Header("Inhibit")]
	[SerializeField] GameObject m_prefabVFXInhibit;

	//------------
    [Header("Current status")]
	[SerializeField, ReadOnly] bool m_isAlive;
	[SerializeField, ReadOnly] bool m_isBhvRunning;


	PowerSharedStats_smodel m_powerStats;
	CarMaster3_ctrl m_carOwner;
	PowerMaster_ctrl m_powerMaster;

	Transform m_projectileParent;

	IVFXPlayable m_vfxProjBody;
	IVFXPlayable m_vfxProjInhibit;

	public Action<PowerMainBhvTwister_ctrl> onVirtualDestroy;
	
//-------------------
	void Awake()
	{
		// Subscribed once in Awake, so the handler is not added again on reuse.
		m_collDetector.onTriggerEnter += OnTriggerEnterRemote;
	}

	public void Init(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, RaceStatus_model raceStatus, 
		Transform projectileParent, PowerSharedStats_smodel powerStats,
		float moveSpeedKmh, float twisterLifetime, GameObject prefabVFXProjectileBody,
		PowerBhvCarEffect_ctrl prefabBhvCarEffect, GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx,
		GameObject prefabVFXInhibit)
	{
		m_powerStats = powerStats;
		m_carOwner = carOwner;
		m_powerMaster = powerMaster;
		m_projectileParent = projectileParent;


		m_twisterLifetime = twisterLifetime;
		m_prefabVFXTwisterBody = prefabVFXProjectileBody;
		m_prefabBhvCarEffect  = prefabBhvCarEffect;
		
		m_prefabVFXStartCarfx = prefabVFXStartCarfx;
		m_prefabVFXIdleCarfx = prefabVFXIdleCarfx;
		m_prefabVFXStopCarfx = prefabVFXStopCarfx;

		m_prefabVFXInhibit = prefabVFXInhibit;

		// The mover is expected to carry a PowerBhvMoveZigzag_ctrl on the same object. Speed goes
		// only to that component, and the generic mover is used later only to start and stop.
		m_powerBhvMove.GetComponent<PowerBhvMoveZigzag_ctrl>().Init(carOwner, moveSpeedKmh);

		gameObject.SetActive(false);

		if(m_prefabVFXTwisterBody)
			m_vfxProjBody = PowerUtil.InstantiateVFX(m_prefabVFXTwisterBody, transform, new DVirtualTransform(transform) );
		
		if(m_prefabVFXInhibit)
			m_vfxProjInhibit = PowerUtil.InstantiateVFX(m_prefabVFXInhibit, transform, new DVirtualTransform(transform) );
	}

	void Update()
	{
	}

	void OnTriggerEnterRemote(Collider coll)
	{
		// Unlike the totem, a hit does not stop the twister, so during one run it can stun several
		// cars, or the same car more than once.
		var carTarget = coll.GetComponentOptim<CarMaster3_ctrl>();
		if(carTarget != null && carTarget != m_carOwner)
		{
            var playerStatus = carTarget.GetComponent<IPlayerStatus>();
            if(playerStatus != null)	{
                // An invulnerable target, or one doing a special move, is skipped without any
                // effect or event.
                if(playerStatus.isInvulnerable || playerStatus.isUnderSpecialMove) {
                    return;
                }
            }

			StunRacerAccomplished(m_carOwner, carTarget);

			// apply powerup to target car
			PowerUtil.CreateCarEffect(true, m_prefabBhvCarEffect, carTarget, m_powerStats, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);
		}
	}

	void StunRacerAccomplished(CarMaster3_ctrl carOwner, CarMaster3_ctrl carTarget) 
	{
		if(Gameplay_events.onStunRacer != null) {
            Gameplay_events.onStunRacer(carOwner, carTarget, m_powerMaster);
		}
	}

	public void LaunchBhv()
	{
		m_isBhvRunning = true;

		transform.SetParent(null);// quit parent

		m_powerBhvMove.StartMove(transform.position, transform.rotation);		
		// The detector wakes 0.2 s after launch, while the target trigger wakes at once.
		m_collDetector.WakeupTrigger(0.2f);
		m_collTarget.WakeupTrigger();

		if(m_vfxProjBody != null) m_vfxProjBody.PlayVFX();		

		// Clears timers left from an earlier run before new ones are set.
		CancelInvoke();

		// With a lifetime of 4, the move stops at 4 s and the object is hidden at 4.2 s. A
		// lifetime of zero or less leaves it running until Inhibit or an outside destroy.
		if(m_twisterLifetime > 0) {
			Invoke("StopBhv", m_twisterLifetime);
			Invoke("VirtualDestroyBhv", m_twisterLifetime + 0.2f);
		}
	}
	public void StopBhv()
	{
		m_powerBhvMove.StopMove();

		m_collDetector.SleepTrigger();
		m_collTarget.SleepTrigger();

		m_isBhvRunning = false;

		if(m_vfxProjBody != null) m_vfxProjBody.StopVFX();
	}


	//--------
	public void VirtualCreateBhv(Vector3 position, Quaternion rotation)
	{
		transform.position = position;
		transform.rotation = rotation;
		gameObject.SetActive(true);

		m_isAlive = true;
	}

	public void VirtualDestroyBhv()
	{
		CancelInvoke();

		// StopBhv runs only when a run is still active, for example when the object is destroyed
		// before its lifetime ends.
		if(m_isBhvRunning) StopBhv();

		m_isAlive = false;
		// Returns the twister under the parent given in Init, undoing the detach done at launch.
		transform.SetParent(m_projectileParent);


		gameObject.SetActive(false);

		if(onVirtualDestroy != null)
			onVirtualDestroy(this);
	}


	//---------------
    public void Inhibit()
    {
		// vfx inhibition sequence
		if(m_vfxProjInhibit != null) m_vfxProjInhibit.PlayVFX();

		StopBhv();

		// A 2 s delay lets the inhibit effect play before the object is hidden.
		Invoke("VirtualDestroyBhv", 2f);
    }

    public GameObject GetObjOwner()
    {
		return m_carOwner.gameObject;
    }



    GameObject IPowerInhibitable.gameObject {
        get {            
            return this.gameObject;
        }
    }
}
