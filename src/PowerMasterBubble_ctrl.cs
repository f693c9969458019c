/*
 * Manages the freeze bubble power-up. Init creates one bubble projectile as a child and passes
 * this master's speed of 90 km/h by default, its lifetime, effect prefabs and stats to it. Each
 * Launch plays the launch effect and then places and launches that one projectile from the
 * master's current pose, so it is reused on every launch. VirtualCreate and VirtualDestroy only
 * move, show or hide the master and set its alive flag.
 */
using UnityEngine;
using RSP;
using LorbeNix;

public class PowerMasterBubble_ctrl : PowerMaster_ctrl
{
    [SerializeField, ReadOnly] PowerUpTag m_powerupTag = PowerUpTag.Freeze;
    public override PowerUpTag powerupTag { get{return m_powerupTag;} }
    
    [SerializeField, ReadOnly] PowerUpType m_powerupType = PowerUpType.Ahead;
    public override PowerUpType powerupType { get{return m_powerupType;} }

    [SerializeField, ReadOnly] bool m_isAlive;

    [SerializeField] PowerSharedStats_smodel m_powerStats;
    public override PowerSharedStats_smodel powerStats { get { return m_powerStats; } set{ m_powerStats = value; } }

    public override bool isAlive { get{return m_isAlive;} }




    [SerializeField] float m_moveSpeedKmh = 90f;
    /// <summary>
    /// Has no default, so it is 0 unless set in the inspector, and it is passed to the projectile
    /// unchanged.
    /// </summary>
    [SerializeField] float m_projectileLifetime;

    //------
	[Header("Main Launch")]
	[SerializeField] GameObject m_prefabVFXLaunch;
    

	[Header("Projectile body")]
	[SerializeField] PowerMainBhvBubble_ctrl m_prefabBubbleProjectile;
	[SerializeField] GameObject m_prefabVFXProjectileBody;
    

	PowerMainBhvBubble_ctrl m_bubbleProjectile;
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
        // create bubble
        m_bubbleProjectile = Instantiate(m_prefabBubbleProjectile, transform.position, transform.rotation, transform);
		// Passing this transform as the projectile parent lets the bubble come back under the
		// master when it is virtually destroyed.
		m_bubbleProjectile.Init(carOwner, this, raceStatus, transform, m_powerStats,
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
            Debug.DrawRay(transform.position, transform.forward*5f, Color.red, 10f);
        }

		// The bubble is placed at the master's pose before LaunchBhv, so the launch starts from
		// where the master currently is.
		m_bubbleProjectile.VirtualCreateBhv(transform.position, transform.rotation);
		m_bubbleProjectile.LaunchBhv();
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

		// Hiding the master leaves the bubble's own timers and state alone.
		gameObject.SetActive(false);
    }
}
