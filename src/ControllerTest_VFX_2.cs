/*
 * Keyboard test harness that drives inspector-assigned VFX components through their PlayVFX and
 * StopVFX methods. Each Update checks several independent key groups, so keys from different
 * groups pressed in the same frame all take effect, while inside one group the if/else-if order
 * lets only the first matching key act. Several keys chain effects, stopping a travelling or
 * launch effect and at once playing its impact or appear effect. Every referenced field must be
 * assigned, because no call is null-checked.
 */
using UnityEngine;

public class ControllerTest_VFX_2 : MonoBehaviour
{
    [Header("Flash F-G")]
    public VFX_Launch       vfx_launchFlash;
    public VFX_Launch       vfx_launchAppearFlash;

    [Header("Fireball I-O")]
    public VFX_Projectile   vfx_projectileFire;
    public VFX_Hit          vfx_hitFire;

    [Header("Oil Q-W-R-T")]
    public VFX_Projectile   vfx_projectileOil;
    public VFX_Hit          vfx_hitOil; 

    [Header("SuperSHield A-S-D-F")]
    public VFX_Launch       vfx_launchSS;
    public VFX_Hit          vfx_hitSS;
    public VFX_SuperShieldFragment vfx_superShieldFragment_0;
    public VFX_SuperShieldFragment vfx_superShieldFragment_120;
    public VFX_SuperShieldFragment vfx_superShieldFragment_240;
    public VFX_Idle         vfx_idleSS;
    public VFX_Destroy      vfx_destroySS;

    [Header("Storm Z-X")]
    public VFX_Hit          vfx_hitStorm;
    public VFX_Idle         vfx_idleStorm;

    [Header("EggExplosive K-L")]
    public VFX_Launch       vfx_eggLaunch;

    [Header("Malito N-M")]
    public VFX_MalitoLaunch vfx_malitoLaunch;

    /// <summary>
    /// GetKeyDown is true only on the frame the key goes down, so holding a key fires its action
    /// once.
    /// </summary>
    void Update () 
    {
        if(Input.GetKeyDown(KeyCode.N))
        {
            vfx_malitoLaunch.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.M))
        {
            vfx_malitoLaunch.StopVFX();
        }

        if(Input.GetKeyDown(KeyCode.K))
        {
            vfx_eggLaunch.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.L))
        {
            vfx_eggLaunch.StopVFX();
        }

        if(Input.GetKeyDown(KeyCode.F))
        {
            vfx_launchFlash.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.G))
        {
            vfx_launchFlash.StopVFX();
            vfx_launchAppearFlash.PlayVFX();
        }

        if(Input.GetKeyDown(KeyCode.I))
        {
            vfx_projectileFire.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.O))
        {
            vfx_projectileFire.StopVFX();
            vfx_hitFire.PlayVFX();
        }

        if(Input.GetKeyDown(KeyCode.Q))
        {
            vfx_projectileOil.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.W))
        {
            vfx_projectileOil.StopVFX();
            vfx_hitOil.PlayVFX();
        }

        // A starts the whole shield set together: launch, the three fragments and the idle loop; D
        // plays the destroy effect and stops only the launch and idle, not the fragments.
        if(Input.GetKeyDown(KeyCode.A))
        {
            vfx_launchSS.PlayVFX();
            vfx_superShieldFragment_0.PlayVFX();
            vfx_superShieldFragment_120.PlayVFX();
            vfx_superShieldFragment_240.PlayVFX();
            vfx_idleSS.PlayVFX();
        }  

        else if(Input.GetKeyDown(KeyCode.S))
        {
            vfx_hitSS.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.D))
        {
            vfx_destroySS.PlayVFX();
            vfx_launchSS.StopVFX();
            vfx_idleSS.StopVFX();
        }

        // X plays the storm hit without stopping the idle, so both can run at once; C is the key
        // that stops both storm effects together.
        if(Input.GetKeyDown(KeyCode.Z))
        {
            vfx_idleStorm.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.X))
        {
            vfx_hitStorm.PlayVFX();
        }

        else if(Input.GetKeyDown(KeyCode.C))
        {
            vfx_idleStorm.StopVFX();
            vfx_hitStorm.StopVFX();
        }
    }
}
