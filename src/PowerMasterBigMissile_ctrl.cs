/*
 * Manages the big missile power-up. Init builds one missile projectile as a child and passes this
 * master's speed, lifetime, effect prefabs and stats to it. Each Launch plays the launch effect
 * and then creates and launches that same projectile from the master's current pose. VirtualCreate
 * and VirtualDestroy only move, show or hide the master and set its alive flag.
 */
using UnityEngine;
using RSP;
using LorbeNix;

public class PowerMasterBigMissile_ctrl : PowerMaster_ctrl
{    
    [SerializeField, ReadOnly] PowerUpTag m_powerupTag = PowerUpTag.MegaRocket;
    public override PowerUpTag powerupTag { get{return m_powerupTag;} }
    
    [SerializeField, ReadOnly] PowerUpType m_powerupType = PowerUpType.Ahead;
    public override PowerUpType powerupType { get{return m_powerupType;} }

    [SerializeField, ReadOnly] bool m_isAlive;

    [SerializeField] PowerSharedStats_smodel m_powerStats;
    public override PowerSharedStats_smodel powerStats { get { return m_powerStats; } set{ m_powerStats = value; } }

    public override bool isAlive { get{return m_isAlive;} }


    [SerializeField] float m_moveSpeedKmh = 200f;
    [SerializeField] float m_projectileLifetime = 10f;

    //------
	[Header("Main Launch")]
	[SerializeField] GameObject m_prefabVFXLaunch;


	[Header("Projectile body")]
	[SerializeField] PowerMainBhvBigMissile_ctrl m_prefabMissileProjectile;
	[SerializeField] GameObject m_prefabVFXProjectileBody;

	PowerMainBhvBigMissile_ctrl m_missileProjectile;
	IVFXPlayable m_vfxProjLaunch;
	
	
	//----------------
	[Header("Car effect")]
	[SerializeField] PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
	[SerializeField] GameObject m_prefabVFXStartCarfx;
	[SerializeField] GameObject m_prefabVFXIdleCarfx;
	[SerializeField] GameObject m_prefabVFXStopCarfx;

	//----------------
	[Header("Inhibit")]
	[SerializeField] GameObject m_prefabVFXInhibit;

//----------------
    void Start()
	{

	}


    public override void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus)
    {
        // create missile
        m_missileProjectile = Instantiate(m_prefabMissileProjectile, transform.position, transform.rotation, transform);
		// The master's own transform is passed as the projectile's parent, so after each virtual
		// destroy the projectile returns under this master, ready for the next Launch.
		m_missileProjectile.Init(carOwner, this, raceStatus, transform, m_powerStats,
			m_moveSpeedKmh, m_projectileLifetime, 
			m_prefabVFXProjectileBody,  
			m_prefabBhvCarEffect, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx,
			m_prefabVFXInhibit);

		if(m_prefabVFXLaunch)
			m_vfxProjLaunch = PowerUtil.InstantiateVFX(m_prefabVFXLaunch, transform, new DVirtualTransform(transform) );
    }

    public override void Launch()
    {
		
		if(m_vfxProjLaunch != null) {
			m_vfxProjLaunch.PlayVFX();
            // Debug.DrawRay draws only in the editor Scene view, here for 10 s, and has no effect
            // on gameplay.
            Debug.DrawRay(transform.position, transform.forward*5f, Color.red, 10f);
        }

		// Placement must come before launch, because the projectile takes its start position and
		// rotation from its own transform when it launches.
		m_missileProjectile.VirtualCreateBhv(transform.position, transform.rotation);
		m_missileProjectile.LaunchBhv();
    }



	public override void VirtualCreate(Vector3 position, Quaternion rotation)
	{
		transform.position = position;
		transform.rotation = rotation;
		gameObject.SetActive(true);
		
		m_isAlive = true;
	}

    public override void VirtualDestroy()
    {
		m_isAlive = false;

		// Hides only the master. The projectile has its own lifetime and hides itself.
		gameObject.SetActive(false);
    }
}
