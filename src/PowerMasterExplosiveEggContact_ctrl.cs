/*
 * Runs the contact explosive-egg power. Init builds a pool of egg behaviours, passing each one the
 * placement timing, lifetime, charge time, area radius and effect prefabs, then fills an index
 * array with 0 to count-1. Each Launch shuffles that array and starts egg i with a delay fixed by
 * its index but a distance taken from the shuffled array. The set of distances stays the same
 * while which egg gets which one changes per launch. VirtualCreate and VirtualDestroy only switch
 * the active state and the alive flag, and Init must come first.
 */
using System.Collections.Generic;
using UnityEngine;
using RSP;

public class PowerMasterExplosiveEggContact_ctrl : PowerMaster_ctrl
{
    [SerializeField] [ReadOnly]     private bool m_isAlive;
    [SerializeField]                private RSP.PowerUpTag m_powerupTag;
    [SerializeField]                private RSP.PowerSharedStats_smodel m_powerStats;

    //Power motor configuration
    [Header("Main Launch")]
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXLaunch;

    //ExplosiveEgg configuration
    [Header("ExplosiveEgg body")]
    [SerializeField]                private PowerMainBhvExplosiveEggContact_ctrl m_prefabExplosiveEggBody;
    [Header("ExplosiveEgg Area Setup")]
    [SerializeField]                private PowerBhvAreaSphereDetect_ctrl m_prefabAreaDetector;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXCountdown;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXExplosion;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXExplosiveEggBody;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXExplosiveEggOnGround;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXExplosiveEggHit;

    //Car effect - ExplosiveEgg
    [Header("Car effect")]
    [SerializeField]                private PowerBhvCarEffect_ctrl m_prefabBhvCarEffect;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXStartCarfx;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXIdleCarfx;
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXStopCarfx;

    [Header("Inhibit")]
    [SerializeField]                private UnityEngine.GameObject m_prefabVFXInhibit;

    private PowerBhvAreaSphereDetect_ctrl m_areaBhv;

    //ExplosiveEgg configuration
    [SerializeField]                private PowerUpType m_powerupType = PowerUpType.Ahead;
    /// <summary>
    /// Passed by value to each egg in Init, together with lifetime, charge time and radius, so
    /// edits after Init do not reach existing eggs.
    /// </summary>
    [SerializeField]                private float m_timeToLocate = 0.5f;
    [SerializeField]                private float m_explosiveEggLifetime = 20.0f;
    [SerializeField]                private int m_explosiveEggCount = 3;
    [SerializeField]                private float m_locateDistanceFromCar = 10f;
    /// <summary>
    /// Spacing between distance slots. With the defaults, the slots are 10, 14 and 18 units from
    /// the car.
    /// </summary>
    [SerializeField]                private float m_locateDistanceStep = 4f;
    [SerializeField]                private float m_chargeTime = 1f;
    [SerializeField]                private float m_areaRadius = 5f;

    private List<PowerMainBhvExplosiveEggContact_ctrl> m_explosiveEggProjectiles;
    private IVFXPlayable m_vfxProjLaunch;
    /// <summary>
    /// A permutation of 0 to count-1, built in Init and reshuffled on every Launch. Entry i picks
    /// the distance slot for egg i.
    /// </summary>
    private int[] m_randomLocation;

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
        m_explosiveEggProjectiles = new List<PowerMainBhvExplosiveEggContact_ctrl>();
        for(int i=0; i<m_explosiveEggCount; ++i) {
            // Each egg is created under this master at its pose. The pool size is fixed here, so
            // changing m_explosiveEggCount later has no effect until Init runs again.
            PowerMainBhvExplosiveEggContact_ctrl explosiveEggBhv = GameObject.Instantiate(m_prefabExplosiveEggBody, transform.position, transform.rotation, transform);
            explosiveEggBhv.Init(carOwner, this, raceStatus, 
                transform, 
                m_powerStats,
                m_timeToLocate,
                m_explosiveEggLifetime,
                m_chargeTime,
                m_areaRadius,
                m_prefabVFXCountdown,
                m_prefabVFXExplosiveEggBody,
                m_prefabVFXExplosiveEggOnGround,
                m_prefabVFXExplosiveEggHit,
                m_prefabVFXExplosion, m_prefabBhvCarEffect, m_prefabVFXStartCarfx, m_prefabVFXIdleCarfx, m_prefabVFXStopCarfx, m_prefabVFXInhibit);
            m_explosiveEggProjectiles.Add(explosiveEggBhv);
        }
        if(m_prefabVFXLaunch) {
            m_vfxProjLaunch = PowerUtil.InstantiateVFX(m_prefabVFXLaunch, transform, new LorbeNix.DVirtualTransform(transform));
        }

        // Sized from the same count as the pool, so m_randomLocation[i] exists for every egg index
        // Launch uses.
        m_randomLocation = new int[m_explosiveEggCount];

        for(int i=0; i<m_randomLocation.Length; i++)
        {
            m_randomLocation[i] = i;
        }
    }

    public override void Launch() {
        //Start VFX (ref PowerMotorSetupVFX_link)
        if(m_vfxProjLaunch != null) {
            m_vfxProjLaunch.PlayVFX();
            Debug.DrawRay(transform.position, transform.forward*5, Color.red, 10.0f);
        }

        //Start and activate motor bhv
        float spawningDelayMax = 0.6f;
        // Shuffles in place. The array always holds a permutation, so reshuffling the previous
        // order still uses each slot exactly once.
        Reshuffle(ref m_randomLocation);
        for(int i=0; i<m_explosiveEggProjectiles.Count; ++i) {
            m_explosiveEggProjectiles[i].VirtualCreateBhv(transform.position, transform.rotation);
            // The delays are i*0.6 - 0.6, giving -0.6, 0 and 0.6 for three eggs. The distance uses
            // the shuffled slot: if the array is [2, 0, 1], the eggs get 18, 10 and 14.
            m_explosiveEggProjectiles[i].LaunchBhv((((float)i*spawningDelayMax)-spawningDelayMax), (m_locateDistanceFromCar + m_randomLocation[i]*m_locateDistanceStep));
        }
    }

    /// <summary>
    /// A Fisher-Yates shuffle: each position i swaps with a random index from i to the end. That
    /// range includes i itself, which leaves the element where it is, and every permutation is
    /// equally likely. An empty or one-element array stays unchanged.
    /// </summary>
    void Reshuffle(ref int[] numbers) {
        for(int i=0; i<numbers.Length; i++)
        {
            // Save the value to move in a temporary value
            int temp = numbers[i];
            // Choose the random index to swap. The upper bound of Random.Range is exclusive
            int randomIndex = Random.Range(i, numbers.Length);
 
            // Do the swap.
            numbers[i] = numbers[randomIndex];
            numbers[randomIndex] = temp;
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
