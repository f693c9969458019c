/*
 * Runs a single ground totem projectile. Init builds the reusable effects and hides the object,
 * and VirtualCreateBhv places and shows it. LaunchBhv detaches it and hands movement to
 * m_powerBhvMoveLocate, which calls OnCompleteLocation once the totem reaches its spot; only then
 * do the triggers wake. The first opposing car to touch it gets the car effect and a stun event,
 * and the totem then ends. A hit, Inhibit and the lifetime timers all finish in VirtualDestroyBhv,
 * which reparents and hides the object and fires onVirtualDestroy so the owner can reuse it.
 */
using UnityEngine;
using RSP;
using System;
using LorbeNix;

public class PowerMainBhvTotem_ctrl : MonoBehaviour, IPowerInhibitable
{
	[Header("Totem Behaviour")]
	[SerializeField] float m_totemLifetime;
	[SerializeField] PowerBhvMoveLocate_ctrl m_powerBhvMoveLocate;
	[SerializeField] RemoteTrigger_Ctrl m_collDetector;
	[SerializeField] RemoteTrigger_Ctrl m_collTarget;

	[Header("VFX")]
	[SerializeField] GameObject m_prefabVFXTotemBodyGroundAppear;
	[SerializeField] GameObject m_prefabVFXTotemBody;	
	[SerializeField] GameObject m_prefabVFXTotemProjUnderground;	
	[SerializeField] GameObject m_prefabVFXTotemHit;

	[Header("Car effect")]
	[SerializeField] PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
	[SerializeField] GameObject m_prefabVFXStartCarfx;
	[SerializeField] GameObject m_prefabVFXIdleCarfx;
	[SerializeField] GameObject m_prefabVFXStopCarfx;

	//------------
    [Header("Current status")]
	[SerializeField, ReadOnly] bool m_isAlive;
	[SerializeField, ReadOnly] bool m_isBhvRunning;

    //--------------------
	[SerializeField] float m_timeToLocate = 0.5f;

	[SerializeField] float m_chargeTime = 3f;
	[SerializeField] float m_areaRadius = 5f;

	PowerBhvAreaSphereDetect_ctrl m_areaBhv;
	PowerSharedStats_smodel m_powerStats;
	CarMaster3_ctrl m_carOwner;
	PowerMaster_ctrl m_powerMaster;

	Transform m_projectileParent;

	IVFXPlayable m_vfxProjTotemUnderground;
	IVFXPlayable m_vfxProjTotemAppear;
	IVFXPlayable m_vfxProjTotemBody;
	IVFXPlayable m_vfxProjHit;
	IVFXPlayable m_vfxProjInhibit;

	
	/// <summary>
	/// Raised at the end of VirtualDestroyBhv, after the object is hidden and reparented, so a
	/// listener receives a totem that is ready to be created again.
	/// </summary>
	public Action<PowerMainBhvTotem_ctrl> onVirtualDestroy;

	//--------------------
	void Awake()
	{
		// Subscribed once in Awake rather than in Init, so repeated Init or launch cycles never
		// add a second handler.
		m_collDetector.onTriggerEnter += OnTriggerEnterRemote;
	}

	public void Init(CarMaster3_ctrl carOwner, PowerMaster_ctrl powerMaster, RaceStatus_model raceStatus, 
		Transform projectileParent, PowerSharedStats_smodel powerStats, float timeToLocate, float totemLifetime, 
		GameObject prefabVFXProjectileBody, GameObject prefabVFXProjectileAppear, GameObject prefabVFXProjectileUnderground,GameObject prefabVFXHit,
		PowerBhvCarEffect_ctrl prefabBhvCarEffect, 
		GameObject prefabVFXStartCarfx, GameObject prefabVFXIdleCarfx, GameObject prefabVFXStopCarfx,
		GameObject prefabVFXInhibit)
	{
		m_powerStats = powerStats;
		m_carOwner = carOwner;
		m_powerMaster = powerMaster;
		m_projectileParent = projectileParent;

		m_timeToLocate = timeToLocate;
		m_totemLifetime = totemLifetime;
		m_prefabVFXTotemBody = prefabVFXProjectileBody;
		m_prefabVFXTotemBodyGroundAppear = prefabVFXProjectileAppear;
		m_prefabVFXTotemProjUnderground = prefabVFXProjectileUnderground;
		m_prefabVFXTotemHit = prefabVFXHit;
		m_prefabBhvCarEffect  = prefabBhvCarEffect;

		m_prefabVFXStartCarfx = prefabVFXStartCarfx;
		m_prefabVFXIdleCarfx = prefabVFXIdleCarfx;
		m_prefabVFXStopCarfx = prefabVFXStopCarfx;

		m_powerBhvMoveLocate.InitPowerBhv(raceStatus, carOwner, m_timeToLocate);


		// The totem stays inactive after Init until VirtualCreateBhv turns it on.
		gameObject.SetActive(false);

		// Each effect is created only when its prefab is assigned, so every later use checks for
		// null. The appear effect below is tested on the parameter, which holds the same reference
		// as the field set just above.
		if(m_prefabVFXTotemProjUnderground)
			m_vfxProjTotemUnderground = PowerUtil.InstantiateVFX(m_prefabVFXTotemProjUnderground, transform, new DVirtualTransform(transform) );

		if(m_prefabVFXTotemBody)
			m_vfxProjTotemBody = PowerUtil.InstantiateVFX(m_prefabVFXTotemBody, transform, new DVirtualTransform(transform) );

		if(m_prefabVFXTotemHit)
			m_vfxProjHit = PowerUtil.InstantiateVFX(m_prefabVFXTotemHit, transform, new DVirtualTransform(transform));

		if(prefabVFXProjectileAppear)
			m_vfxProjTotemAppear = PowerUtil.InstantiateVFX(prefabVFXProjectileAppear, transform, new DVirtualTransform(transform) );
	}

	void OnTriggerEnterRemote(Collider coll)
	{		
		MainObjectsAccess mainObjectsAccess = coll.GetComponent<MainObjectsAccess>();
		if(mainObjectsAccess != null)
		{

			CarMaster3_ctrl carTarget = mainObjectsAccess.GetComponentOptim<CarMaster3_ctrl>();
			// Hits on the owner's own car are ignored.
			if(carTarget != null && carTarget != m_carOwner)
			{

				var playerStatus = carTarget.GetComponent<IPlayerStatus>();
				if(playerStatus != null)	{
					// An invulnerable target, or one doing a special move, takes no effect, and
					// the totem stays armed for the next car.
					if(playerStatus.isInvulnerable || playerStatus.isUnderSpecialMove) {
						return;
					}
				}

				StunRacerAccomplished(m_carOwner, carTarget);

				// apply powerup to target car
				PowerUtil.CreateCarEffect(true, m_prefabBhvCarEffect, carTarget, m_powerStats, 
					m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx);

				// StopBhv stops every totem effect, including the hit effect, so the hit effect
				// has to be played after this call or it would be cut off at once.
				StopBhv();


				// Play and destroy the projectile
				if(m_vfxProjHit != null) m_vfxProjHit.PlayVFX();

				// A 2 s delay lets the hit effect play before the object is hidden.
				// VirtualDestroyBhv cancels every pending Invoke, so any lifetime timer still
				// queued cannot run a second destroy.
				Invoke("VirtualDestroyBhv", 2f);
			}
		}		
	}

	void StunRacerAccomplished(CarMaster3_ctrl carOwner, CarMaster3_ctrl carTarget) 
	{
		if(Gameplay_events.onStunRacer != null) {
            Gameplay_events.onStunRacer(carOwner, carTarget, m_powerMaster);
		}		
	}

//-------------------
	public void LaunchBhv(float distance)
	{
		m_isBhvRunning = true;

		//----------
		transform.SetParent(null);// quit parent		

		var ownerSpeedMs = 0f;
		var carPhysics = m_carOwner.GetComponent<ICarPhysics>();
		if(carPhysics != null)
			ownerSpeedMs = carPhysics.speedMs;

		// The car's lateral offset is turned into a fraction of half the road width. For example,
		// an offset of 2 on a road 8 wide gives 2 / 4 = 0.5, and a car on either edge gives about
		// ±1.
		var offsetX = m_carOwner.carPos.pointOverPath.localOffset.x / (m_carOwner.carPos.currRoadWidth*0.5f);
		m_powerBhvMoveLocate.StartPowerBhv(transform.position, transform.rotation, ownerSpeedMs, distance, 
			offsetX, OnCompleteLocation);

		// The detector stays asleep while the totem travels underground, so no car is hit before
		// OnCompleteLocation wakes it.
		m_collDetector.SleepTrigger();

		// Every effect is stopped before the underground one starts, so nothing from an earlier
		// use carries over when the object is reused.
		if(m_vfxProjHit != null) m_vfxProjHit.StopVFX();
		if(m_vfxProjTotemUnderground != null) m_vfxProjTotemUnderground.StopVFX();
		if(m_vfxProjTotemAppear != null) m_vfxProjTotemAppear.StopVFX();
		if(m_vfxProjTotemBody != null) m_vfxProjTotemBody.StopVFX();

		if(m_vfxProjTotemUnderground != null) m_vfxProjTotemUnderground.PlayVFX();


		// Clears timers left over from an earlier launch before new ones are set.
		CancelInvoke();

		// With a lifetime of 5, StopBhv runs at 5 s and VirtualDestroyBhv at 6.5 s. A lifetime of
		// zero or less sets no timer, so only a hit or Inhibit ends the totem.
		if(m_totemLifetime > 0) {
			Invoke("StopBhv", m_totemLifetime);
			Invoke("VirtualDestroyBhv", m_totemLifetime + 1.5f);
		}
	}

	void OnCompleteLocation()
	{
		if(m_vfxProjTotemUnderground != null) m_vfxProjTotemUnderground.StopVFX();
		if(m_vfxProjTotemAppear != null) m_vfxProjTotemAppear.PlayVFX();
		if(m_vfxProjTotemBody != null) m_vfxProjTotemBody.PlayVFX();

		// The detector wakes after a short 0.05 s delay, while the target trigger wakes at once.
		m_collDetector.WakeupTrigger(0.05f);
		m_collTarget.WakeupTrigger();				
	}


	public void StopBhv()
	{
		m_powerBhvMoveLocate.StopMove();

		m_collDetector.SleepTrigger();
		m_collTarget.SleepTrigger();

		m_isBhvRunning = false;

		// stops old vfx
		if(m_vfxProjHit != null) m_vfxProjHit.StopVFX();
		if(m_vfxProjTotemUnderground != null) m_vfxProjTotemUnderground.StopVFX();
		if(m_vfxProjTotemAppear != null) m_vfxProjTotemAppear.StopVFX();
		if(m_vfxProjTotemBody != null) m_vfxProjTotemBody.StopVFX();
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

		// StopBhv runs only when a run is active, so a totem already stopped by a hit or a timer
		// is not stopped twice.
		if(m_isBhvRunning) StopBhv();

		m_isAlive = false;
		// Returns the totem under the parent passed to Init, undoing the detach done in LaunchBhv.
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

		// Same 2 s grace period as a hit, so the inhibit effect can play before the object is
		// hidden.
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
