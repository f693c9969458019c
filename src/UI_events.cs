/*
 * Acts as a static event hub for the menu interface. It covers returning home, opening the garage,
 * power-up and store panels, power-up changes and upgrades, and envelope states. Being static, the
 * delegates outlive scenes and instances, so subscribers stay attached until they are removed or
 * cleared.
 */
using UnityEngine;
using System;

public class UI_events : MonoBehaviour
{
    #region Environment Events
    //=====================================================                            
    public static Action onHomeFromGameplay;
    public static Action onHomeFromLogin;
    public static Action onGaragePanel;
    public static Action onPowerupPanel;
    public static Action onStorePanel;
    public static Action onChangePowerupGarage;
    public static Action onAcceptChangePowerupGarage;
    public static Action onEndOpenEnvelopes;
    public static Action onShowCardDetailsPowerup;
    public static Action onUpgradingePowerup;
    public static Action onZeroPowerupUses;
    public static Action onEmptyEnvelopes;
    public static Action onEnvelopeReadyForOpen;
    public static Action onUnlockingEnvelopeTime;
    public static Action onFreeEnvelopeReady;    
    #endregion

    /// <summary>
    /// Resets the delegates to null except onHomeFromLogin, whose handlers stay attached across
    /// this call. Any handler that should survive a reset has to subscribe again afterwards.
    /// </summary>
    public static void ClearAllEvents()
    {
        //-----------------------------------------
        onHomeFromGameplay              = null;
        onGaragePanel                   = null;
        onPowerupPanel                  = null;
        onStorePanel                    = null;
        onChangePowerupGarage           = null;        
        onAcceptChangePowerupGarage     = null;        
        onEndOpenEnvelopes              = null;
        onShowCardDetailsPowerup        = null;        
        onUpgradingePowerup             = null;        
        onZeroPowerupUses               = null;
        onEmptyEnvelopes                = null;        
        onEnvelopeReadyForOpen          = null;
        onUnlockingEnvelopeTime         = null;
        onFreeEnvelopeReady             = null;
        //-----------------------------------------
    }
}
