/*
 * Keyboard test harness for a second set of VFX components, mapping letter keys to PlayVFX and
 * StopVFX calls on inspector-assigned fields. Update is one long if/else-if chain, so at most one
 * key is handled per frame, and when several keys go down together the one tested earliest wins.
 * Key pairs usually start an effect and later end it, often swapping a travelling effect for its
 * impact or destroy effect. Fields used by the chain must be assigned in the inspector, since none
 * are null-checked.
 */
using UnityEngine;

public class Controller_VFX : MonoBehaviour
{
    [Header("Freeze Q-W Z-X")]
    public VFX_Projectile   vfx_Projectilefreeze;
    public VFX_Launch       vfx_launchFreeze;
    public VFX_Destroy      vfx_DestroyIceFreeze;
    public VFX_Hit          vfx_HitIceFreeze;

    [Header("Turbo T-Y")]
    public VFX_Projectile   vfx_TurboProjectile;
    public VFX_Launch       vfx_TurboLaunch;

    [Header("Freeze G-H")]
    public VFX_Hit          vfx_MisilHit;
    public VFX_Launch       vfx_MisilLaunch;

    [Header("Shield A-S")]
    public VFX_Idle         vfx_ShieldIdle;
    public VFX_Destroy      vfx_ShieldDestroy;
    public VFX_Launch       vfx_ShieldLaunch;
    public VFX_Hit          vfx_ShieldRepel;

    [Header("Wave O-P")]
    public VFX_Charge       vfx_WaveCharge;
    public VFX_Launch       vfx_WaveLaunch;
    public VFX_Hit          vfx_WaveHit;

    [Header("Tornado U-M")]
    public VFX_Projectile   vfx_tornadoProjectile;
    public VFX_Idle         vfx_twisterIdle;

    [Header("Rockte H-J")]
    public VFX_Projectile   vfx_rocketProjectile;
    public VFX_Launch       vfx_rocketLaunch;
    public VFX_Hit          vfx_rocketHit;

    [Header("Shaman K-L")]
    public VFX_Launch       vfx_launchShaman;

    [Header("Coconuts C-V")]
    public VFX_Projectile   vfx_projectileCoconuts;
    public VFX_Hit          vfx_hitCoconuts;

    [Header("Bubble B-N")]
    public VFX_Projectile   vfx_projectileBubble;
    public VFX_Destroy      vfx_destroyBubble;

    void Start () 
    {
    }
	
	/// <summary>
	/// Test order decides priority: A, S and D are checked first, so pressing A in the same frame
	/// as any later key only plays the shield.
	/// </summary>
	void Update () 
    {
        // Idle and launch start together; S later stops only the idle and plays the destroy
        // effect, leaving the launch to end through its own particle watcher.
        if (Input.GetKeyDown(KeyCode.A))
        {
            vfx_ShieldIdle.PlayVFX();
            vfx_ShieldLaunch.PlayVFX();
            
        }

        else if (Input.GetKeyDown(KeyCode.S))
        {
            vfx_ShieldIdle.StopVFX();
            vfx_ShieldDestroy.PlayVFX();
        }

        else if (Input.GetKeyDown(KeyCode.D))
        {
            vfx_ShieldRepel.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.K))
        {
            vfx_launchShaman.PlayVFX();
        }

        else if (Input.GetKeyDown(KeyCode.L))
        {
            vfx_launchShaman.StopVFX();
        }

        else if(Input.GetKeyDown(KeyCode.C))
        {
            vfx_projectileCoconuts.PlayVFX();
        }
        
        else if(Input.GetKeyDown(KeyCode.V))
        {
            vfx_projectileCoconuts.StopVFX();
            vfx_hitCoconuts.PlayVFX();
        }

        else if (Input.GetKeyDown(KeyCode.B))
        {
            vfx_projectileBubble.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.N))
        {
            vfx_projectileBubble.StopVFX();
            vfx_destroyBubble.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.Q))
        {
            // Q starts the freeze launch and projectile and W stops both without an impact; the
            // ice hit and destroy effects are driven separately by Z and X.
            vfx_launchFreeze.PlayVFX();
            vfx_Projectilefreeze.PlayVFX();

        }

        else if(Input.GetKeyDown(KeyCode.W))
        {
            vfx_Projectilefreeze.StopVFX();
            vfx_launchFreeze.StopVFX();
        }

        else if(Input.GetKeyDown(KeyCode.Z))
        {
            vfx_HitIceFreeze.PlayVFX();
        }

        else if (Input.GetKeyDown(KeyCode.X))
        {
            vfx_DestroyIceFreeze.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.O))
        {
            vfx_WaveCharge.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.P))
        {
            vfx_WaveCharge.StopVFX();
            vfx_WaveLaunch.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.U))
        {
            // U and M swap between the tornado projectile and the twister idle, each key stopping
            // the other effect, so after either key only one of the two is playing.
            vfx_tornadoProjectile.PlayVFX();
            vfx_twisterIdle.StopVFX(); 
        }

        else if (Input.GetKeyDown(KeyCode.M))
        {
            vfx_tornadoProjectile.StopVFX();
            vfx_twisterIdle.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.T))
        {
            vfx_TurboProjectile.PlayVFX();
            vfx_TurboLaunch.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.Y))
        {
            vfx_TurboProjectile.StopVFX();
            vfx_TurboLaunch.StopVFX();
        }

        else if(Input.GetKeyDown(KeyCode.H))
        {
            // H starts the rocket launch and projectile; J stops the projectile and plays the hit,
            // while the launch ends through its own watcher.
            vfx_rocketLaunch.PlayVFX();
            vfx_rocketProjectile.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.J))
        {
            vfx_rocketProjectile.StopVFX();
            vfx_rocketHit.PlayVFX();
        }
       
	}
}
