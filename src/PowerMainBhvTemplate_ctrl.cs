using System;
using UnityEngine;

/// <summary>
/// This class is a component part of modular system and it acts as a template.
/// 
/// To use this modular system the new class should follow a template similar
/// to this one, but once the child class is developed, it should be able to use
/// all the structure of modules defined in this class and its children classes.
/// </summary>
public class PowerMainBhvTemplate_ctrl : MonoBehaviour
{
    /////////////
	// Members //
	/////////////
	#region [Header - Launch]
	[Header("Launch")]
	[SerializeField]
	private GameObject m_prefabVFXBulletLaunch;
	#endregion // [Header - Launch]

	#region [Header - Bullet move]
	/// <summary>
	/// Prefab fields are grouped by launch phase in the order a power runs through them: launch,
	/// move, impact, area explosion, car effect and inhibit.
	/// </summary>
	[Header("Bullet move")]
	[SerializeField]
	private GameObject m_prefabBhvMove;
	[SerializeField]
	private float m_reactorLifetime;
	[SerializeField]
	private GameObject m_prefabVFXBulletBody;
	#endregion // [Header - Bullet move]

	#region [Header - Bullet impact]
	[Header("Bullet impact")]
	[SerializeField]
	private GameObject m_prefabVFXBulletImpact;
	#endregion // [Header - Bullet impact]

	#region [Header - Bullet area explosion]
	[Header("Bullet area explosion")]
	[SerializeField]
	private GameObject m_prefabBhvArea;
	[SerializeField]
	private GameObject m_prefabVFXBulletExplosion;
	#endregion // [Header - Bullet area explosion]
	
	#region [Header - Car effect]
	[Header("Car effect")]
	[SerializeField]
	private GameObject m_prefabBhvCarEffect;
	[SerializeField]
	private GameObject m_prefabVFXStartCarfx;
	[SerializeField]
	private GameObject m_prefabVFXIdleCarfx;
	[SerializeField]
	private GameObject m_prefabVFXStopCarfx;
	#endregion // [Header - Car effect]

	#region [Header - Inhibit]
	[Header("Inhibit")]
	[SerializeField]
	private GameObject m_prefabVFXInhibit;
	#endregion // [Header - Inhibit]

	#region [Header - Current status]
	/// <summary>
	/// Status flags are read-only in the Inspector and change only through the methods below.
	/// </summary>
	[Header("Current status")]
	[SerializeField]
	[ReadOnly]
	private bool m_isAlive;
	[SerializeField]
	[ReadOnly]
	private bool m_isBhvRunning;
	#endregion // [Header - Current status]

	#region [Header - Structure components]
	/// <summary>
	/// Parent transforms under which behaviours, bullet body and explosion origin are placed in the
	/// hierarchy.
	/// </summary>
	[Header("Structure components")]
	[SerializeField]
	private Transform m_parentBehaviours;
	[SerializeField]
	private Transform m_parentBulletBody;
	[SerializeField]
	private Transform m_parentExplosionOrigin;
	#endregion // [Header - Structure components]

	/////////////////
	// Subscribers //
	/////////////////
	public Action<PowerMainBhvTemplate_ctrl> onVirtualDestroy;

	////////////////////
	// Implementation //
	////////////////////
	public void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus)
	{

	}

	// Update is called once per frame
	void Update()
	{
		
	}

	void OnTriggerEnter()
	{

	}

	public void LaunchBhv()
	{
		// Only the running flag changes here; launch, stop and the virtual create and destroy
		// pairs each set one flag and nothing else.
		m_isBhvRunning = true;
	}

	public void StopBhv()
	{
		m_isBhvRunning = false;
	}

	public void VirtualCreateBhv()
	{
		// Alive is set and cleared without real object creation or destruction, so the instance
		// stays in the scene between uses.
		m_isAlive = true;
	}

	public void VirtualDestroyBhv()
	{
		m_isAlive = false;
	}

	public void Inhibit() { }

	/// <summary>
	/// Always returns null in this template.
	/// </summary>
	public CarMaster3_ctrl GetObjOwner() { return null; }
}
