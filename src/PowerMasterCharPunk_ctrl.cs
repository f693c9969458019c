/*
 * Runs the spikes power. Init builds a fixed pool of spike behaviours once, plus an optional
 * launch effect. Each Launch reuses that pool: every spike is reset to this object's current pose
 * and sent off with its own delay and placement distance. VirtualCreate and VirtualDestroy only
 * switch this object's active state and the flag read through isAlive. Init must run before
 * Launch, because Launch walks the list that only Init creates.
 */
using System.Collections.Generic;
using UnityEngine;
using LorbeNix;
using RSP;

public class PowerMasterCharPunk_ctrl : PowerMaster_ctrl
{
    /// <summary>
    /// Set only by VirtualCreate and VirtualDestroy, and read back through isAlive.
    /// </summary>
    [SerializeField] [ReadOnly]     private bool m_isAlive;
    [SerializeField]                private RSP.PowerUpTag m_powerupTag;
    [SerializeField]                private RSP.PowerSharedStats_smodel m_powerStats;

    //Power motor configuration
    [Header("Main Launch")]
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXLaunch;

    //Spikes configuration
    [Header("Spikes body")]
    [SerializeField]                private PowerMainBhvSpikes_ctrl m_prefabSpikesBody;
    [SerializeField]                private float m_timeToLocate;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXSpikesBody;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXSpikesHit;

    //Car effect - Char Punk
    [Header("Car effect")]
    [SerializeField]                private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXStartCarfx;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXIdleCarfx;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXStopCarfx;
    
    [Header("Inhibit")]
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXInhibit;

    //Spikes configuration
    [SerializeField]                private PowerUpType m_powerupType = PowerUpType.Ahead;
    [SerializeField]                private float m_spikesLifetime = 20.0f;
    [SerializeField]                private int m_spikesCount = 3;
    /// <summary>
    /// This is the distance of the first spike. Each later spike adds m_locateDistanceStep, so the
    /// defaults of 10 and 15 give three spikes the distances 10, 25 and 40.
    /// </summary>
    [SerializeField]                private float m_locateDistanceFromCar = 10f;
    [SerializeField]                private float m_locateDistanceStep = 15f;

    private List<PowerMainBhvSpikes_ctrl> m_spikesProjectiles;
    private IVFXPlayable m_vfxProjLaunch;

    public override RSP.PowerUpTag powerupTag { 
        get { return m_powerupTag; } 
    }

    public override RSP.PowerUpType powerupType { 
        get { return m_powerupType; } 
    }

    public override RSP.PowerSharedStats_smodel powerStats { 
        get { return m_powerStats; }
        set { m_powerStats = value; }
    }

    public override bool isAlive {
        get { return m_isAlive; }
    }    


    public override void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus) {
        m_spikesProjectiles = new List<PowerMainBhvSpikes_ctrl>();
        for(int i=0; i<m_spikesCount; ++i) {
            // Each spike is parented to this master and starts at its pose. The pool size is fixed
            // here, so a count of zero or less leaves the list empty and Launch then fires no
            // spikes.
            PowerMainBhvSpikes_ctrl spikesBhv = GameObject.Instantiate(m_prefabSpikesBody, transform.position, transform.rotation, transform);
            spikesBhv.Init(carOwner, this, raceStatus, 
                transform, 
                m_powerStats,
                m_timeToLocate,
                m_spikesLifetime,
                m_prefabVFXSpikesBody,
                m_prefabVFXSpikesHit, m_prefabBhvCarEffect, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx, m_prefabVFXInhibit);
            m_spikesProjectiles.Add(spikesBhv);
        }
        // UnityEngine.Object's bool conversion skips this when no prefab is assigned.
        // m_vfxProjLaunch then stays null, and Launch skips the effect too.
        if(m_prefabVFXLaunch) {
            m_vfxProjLaunch = PowerUtil.InstantiateVFX(m_prefabVFXLaunch, transform, new LorbeNix.DVirtualTransform(transform));
        }
    }

    public override void Launch() {
        //Start VFX (ref PowerMotorSetupVFX_link)
        if(m_vfxProjLaunch != null) {
            m_vfxProjLaunch.PlayVFX();
            // Draws a red 5-unit ray along the launch direction for 10 seconds in the editor's
            // Scene view, as a visual aid.
            Debug.DrawRay(transform.position, transform.forward*5, Color.red, 10.0f);
        }

        //Start and activate motor bhv
        float totalDelay = 0.3f;
        // Every pooled spike is reset to this transform's pose at call time, so spikes start from
        // wherever the master sits when Launch runs.
        for(int i=0; i<m_spikesProjectiles.Count; ++i) {
            m_spikesProjectiles[i].VirtualCreateBhv(transform.position, transform.rotation);
            // The delay is i*0.3 - 0.3, so three spikes get -0.3, 0 and 0.3. The distance grows
            // linearly from m_locateDistanceFromCar by one step per index.
            m_spikesProjectiles[i].LaunchBhv((((float)i*totalDelay)-totalDelay ), (m_locateDistanceFromCar + m_locateDistanceStep*(float)i));
        }
    }

    public override void VirtualCreate(Vector3 position, Quaternion rotation) {
        // Reset the gameobject to the start
        transform.position = position;
        transform.rotation = rotation;
        gameObject.SetActive(true);
        m_isAlive = true;
    }

    public override void VirtualDestroy() {
        m_isAlive = false;
        gameObject.SetActive(false);
    }

}
