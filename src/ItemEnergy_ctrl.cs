/*
 * An energy pickup that charges any IRechargeable collider entering its trigger, then hides and
 * respawns after m_respawnDelay seconds. Collect stops the effect and disables the collider;
 * Respawn replays the effect and re-enables the collider 0.15 s later.
 */
using UnityEngine;

public class ItemEnergy_ctrl : MonoBehaviour {

    [SerializeField] private Collider       m_collider;

    [Header("AudioVisual")]
    [Interface(typeof(IVFXPlayable))]
    [SerializeField] private GameObject     m_vfxEnergy;
    private IVFXPlayable                    m_iVfxEnergy;



    [SerializeField] private float 	        m_energyBonus = 1f;
    [SerializeField] private float 		    m_respawnDelay = 1f;

    void Awake() {
        if (m_vfxEnergy != null) { m_iVfxEnergy = m_vfxEnergy.GetComponent<IVFXPlayable>(); }
    }

    void OnTriggerEnter(Collider otherColl)
	{
        IRechargeable iRechargeable = PowerUtil.GetComponentOptim<IRechargeable>(otherColl);
        if (iRechargeable != null)
		{
			// Collect runs before Respawn is scheduled because Sleep cancels all pending invokes;
			// with a delay of 0 or less, the pickup stays disabled.
			Collect();
            if (m_respawnDelay > 0) { Invoke("Respawn", m_respawnDelay); }
			
            // CarPowerLauncher_ctrl's AddEnergy ignores this unless the launcher is energizing,
            // and caps the total at its maximum.
            iRechargeable.AddEnergy(m_energyBonus);

            Debug.Log(this.name + ": " + iRechargeable.monoBehaviour.name + " was recharged");
		}
        else { Debug.Log(this.name + ": " + otherColl.name + " is NOT Rechargeable"); }
	}
	
    public void Respawn() {
        if (m_iVfxEnergy != null) { m_iVfxEnergy.PlayVFX(); }
        Invoke("AwakeCollid", 0.15f);
    }

    private void AwakeCollid() {
        m_collider.enabled = true;
    }

    public void Collect() {
        if (m_iVfxEnergy != null) { m_iVfxEnergy.StopVFX(); }

        Sleep();
    }

	public void Sleep() {
        CancelInvoke();
        m_collider.enabled = false;
	}

}
