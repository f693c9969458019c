/*
 * Plays a launch effect and does nothing else. It creates no projectile and applies no car effect,
 * and Init ignores both the owner and the race status. The tag and type fields have no default and
 * rely on the serialized values. VirtualCreate and VirtualDestroy only place, show or hide the
 * object and set the alive flag.
 */
using UnityEngine;
using RSP;
using LorbeNix;

public class PowerMasterBlankBullet_ctrl : PowerMaster_ctrl
{
	[SerializeField, ReadOnly] PowerUpTag m_powerupTag;
	public override PowerUpTag powerupTag { get { return m_powerupTag; } }

	[SerializeField, ReadOnly] PowerUpType m_powerupType;
	public override PowerUpType powerupType { get { return m_powerupType; } }

	[SerializeField, ReadOnly] bool m_isAlive;

	[SerializeField] PowerSharedStats_smodel m_sharedSetup;
	public override PowerSharedStats_smodel powerStats { get { return m_sharedSetup; } set{ m_sharedSetup = value; } }

	public override bool isAlive { get{return m_isAlive;} }	

	//------
	[Header("Main Launch")]
	[SerializeField] GameObject m_prefabVFXMainLaunch;

	IVFXPlayable m_vfxMainLaunch;

    public override void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus)
    {
		// With no prefab assigned, Launch has no visible effect.
		if(m_prefabVFXMainLaunch != null)
			m_vfxMainLaunch = PowerUtil.InstantiateVFX(m_prefabVFXMainLaunch, transform, new DVirtualTransform(transform) );
    }

    public override void Launch()
    {		
		if(m_vfxMainLaunch != null) {
			m_vfxMainLaunch.PlayVFX();
        }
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

		gameObject.SetActive(false);
	}
}
