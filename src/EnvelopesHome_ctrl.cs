/*
 * Manages the home screen's envelope slots. Init fills the slot views from the session's
 * raceEnvelopes, counts empty slots and raises onEmptyEnvelopes when four are empty. Update
 * refreshes every slot with the current unix time each frame. A tap arrives through onOpenEnvelop
 * or onAccelTimeForOpen. Each of these records m_lastEnvelopeInfo, then either opens a ready
 * envelope at once or sets up the unlock popup. The popup's accept calls AcceptAccelEnvelope,
 * which starts an unlock timer on the server or pays coins to open now. Coins are taken locally
 * before the server replies and are returned if the request fails; a failure alert offers a retry.
 */
using UnityEngine;
using System.Collections.Generic;
using BWGameUtilities;
using LorbeNix;
using RSP;

using Api4;



//   ************************************************************************************************   //
//   ************************************************************************************************   //
//   ********************************    Envelopes Controller   *************************************    //
//   ************************************************************************************************   //
public class EnvelopesHome_ctrl : MonoBehaviour
{
    /// <summary>
    /// Counted by UpdateInfoEnvelopes for code-0 slots; Init resets it before counting.
    /// </summary>
    public int slotEmpties = 0;

    [Header("Controllers")]
    public Home_Ctrl           homeCtrl;
    public EnvelopContent_ctrl openEnvelopCtrl;

    [Header("Components")]
    public GameObject envelopUIPrefab;
    public Transform  parentGridEnvelops;
    public GameObject imgBlokcer;

    [SerializeField] private UIPopupUnlockEnvelope_view m_unlockEnvelope;
    [SerializeField] private UIPopupNoEnoughtCoins_view m_noCoins;
    [SerializeField] private List<UIEnvelopes_view>     m_envelopesUI;
    /// <summary>
    /// Given to a slot view whose raceEnvelopes entry has code 0.
    /// </summary>
    [SerializeField] private RSP.EnvelopInfo_smodel     m_emptyEnvelopeInfo;

    /// <summary>
    /// The last request's envelope, arguments and coins taken are kept so a failure callback can
    /// refund coins and replay the same request.
    /// </summary>
    [SerializeField]                [ReadOnly] private RSP.EnvelopInfo_smodel              m_lastEnvelopeInfo;
    [SerializeField]                [ReadOnly] private int                                 m_lastCostOrTime;
    [SerializeField]                [ReadOnly] private bool                                m_isOtherUnlock;
    [SerializeField]                [ReadOnly] private RSP.EnvelopInfo_smodel.EnvelopeState m_lastEnvelopState;
    [SerializeField]                [ReadOnly] private int                                 m_lastCoinsTaken;

    /// <summary>
    /// Bounds the slot loop, so raceEnvelopes and m_envelopesUI each need at least this many
    /// entries.
    /// </summary>
    public int slotsCount = 4;

    //   ****************************************************************   //
    //   ****************      Initialization           *****************   //
    //   ****************************************************************   //

    private void Awake()
    {
        imgBlokcer.SetActive(false);

        if (homeCtrl == null)
        {
            homeCtrl = FindObjectOfType<Home_Ctrl>();
        }

        // Removing before adding keeps a single subscription to the popup's accept event.
        m_unlockEnvelope.onAcceptAccel -= AcceptAccelEnvelope;
        m_unlockEnvelope.onAcceptAccel += AcceptAccelEnvelope;
    }

    public void Init()
    {
        slotEmpties = 0;


        UpdateInfoEnvelopes();

        // Compares with the literal 4, not slotsCount, so the empty-envelopes event needs exactly
        // four empty slots.
        if ((slotEmpties == 4) && (UI_events.onEmptyEnvelopes != null) )
        {
            UI_events.onEmptyEnvelopes();
        }
        
    }

    private void UpdateInfoEnvelopes()
    {
        UpdateViews();

        for (int i = 0; i < slotsCount; i++)
        {
            // An envelope code of 0 marks an empty slot.
            if( CurrSession_persist.userData.userEnvelopes.raceEnvelopes[i].envelope.code != 0)
            {
                UserEnvelop_smodel envelope = CurrSession_persist.userData.userEnvelopes.raceEnvelopes[i].envelope;

                int openId = envelope.openId;

                RSP.EnvelopInfo_smodel info;
                // If the session has no info for this openId, the slot view is left unchanged and
                // is not counted as empty.
                if (CurrSession_persist.GetEnvelopInfo(openId, out info))
                {
                    EnvelopeTag tag = (EnvelopeTag)info.gameEnvelopeInfo.code;
                    string name = envelopUIPrefab.name + "_" + tag + " " + info.userEnvelopeInfo.openId;

                    m_envelopesUI[i].envelopeInfo = info;
                    m_envelopesUI[i].isEmptySlot  = false;

                    // Listeners are re-added on each refresh; removing first stops repeated Init
                    // calls from stacking handlers.
                    m_envelopesUI[i].onAccelTimeForOpen.RemoveListener(OnAccelTimeForOpen);
                    m_envelopesUI[i].onAccelTimeForOpen.AddListener(OnAccelTimeForOpen);

                    m_envelopesUI[i].onOpenEnvelop.RemoveListener(OnOpenEnvelop);
                    m_envelopesUI[i].onOpenEnvelop.AddListener(OnOpenEnvelop);
                    m_envelopesUI[i].Init(CurrSession_persist.currentUnixTime);
                }
            }
            else
            {
                string name = envelopUIPrefab.name + "_EmptySlot " + i;

                // Empty slots use the shared placeholder info and count toward slotEmpties.
                m_envelopesUI[i].envelopeInfo = m_emptyEnvelopeInfo;
                m_envelopesUI[i].isEmptySlot  = true;

                m_envelopesUI[i].onAccelTimeForOpen.RemoveListener(OnAccelTimeForOpen);
                m_envelopesUI[i].onAccelTimeForOpen.AddListener(OnAccelTimeForOpen);

                m_envelopesUI[i].onOpenEnvelop.RemoveListener(OnOpenEnvelop);
                m_envelopesUI[i].onOpenEnvelop.AddListener(OnOpenEnvelop);
                m_envelopesUI[i].Init(CurrSession_persist.currentUnixTime);

                slotEmpties++;
            }
        }

        UpdateViews();
    }

    /// <summary>
    /// Scans every raceEnvelopes entry, empty ones included, and returns true at the first one
    /// whose state is Unlocking at the current session time.
    /// </summary>
    private bool HaveEnvelopeUnlocking()
    {
        for (int i = 0; i < CurrSession_persist.userData.userEnvelopes.raceEnvelopes.Count; i++)
        {
            UserEnvelop_smodel envelope = CurrSession_persist.userData.userEnvelopes.raceEnvelopes[i].envelope;

            int openId = envelope.openId;

            RSP.EnvelopInfo_smodel info;
            if (CurrSession_persist.GetEnvelopInfo(openId, out info))
            {
                RSP.EnvelopInfo_smodel.EnvelopeState state = info.GetEnvelopeState(CurrSession_persist.currentUnixTime);

                if (state == RSP.EnvelopInfo_smodel.EnvelopeState.Unlocking)
                {
                    return true;
                }
            }
        }

        return false;
    }


    private void Update()
    {
        // Refreshes each frame so the slot timers and costs follow
        // CurrSession_persist.currentUnixTime.
        UpdateEnvelopesView();
    }

    //   ****************************************************************   //
    //   ********        Dynamically Created UI Envelopes        ********   //
    //   ****************************************************************   //
    private void UpdateEnvelopesView()
    {
        if (m_envelopesUI == null)
        {
            return;
        }

        for (int i = 0; i < m_envelopesUI.Count; i++)
        {
            if (m_envelopesUI[i] != null)
            {
                // Null entries in m_envelopesUI are skipped, not treated as errors.
                m_envelopesUI[i].UpdateView(CurrSession_persist.currentUnixTime);
            }
        }
    }



    /// <summary>
    /// Instantiates the prefab under the grid; passing false to SetParent keeps the prefab's local
    /// layout values rather than its world position.
    /// </summary>
    private UIEnvelopes_view CreateEnvelopView(string objName, RSP.EnvelopInfo_smodel envelopInfo)
    {
        GameObject newEnvelop = Instantiate(envelopUIPrefab);
        newEnvelop.transform.SetParent(parentGridEnvelops, false);
        newEnvelop.name = objName;

        UIEnvelopes_view view = newEnvelop.GetComponent<UIEnvelopes_view>();
        view.envelopeInfo = envelopInfo;

        view.onAccelTimeForOpen.RemoveListener(OnAccelTimeForOpen);
        view.onAccelTimeForOpen.AddListener(OnAccelTimeForOpen);

        view.onOpenEnvelop.RemoveListener(OnOpenEnvelop);
        view.onOpenEnvelop.AddListener(OnOpenEnvelop);
        view.Init(CurrSession_persist.currentUnixTime);

        return view;
    }

    /// <summary>
    /// Handles three cases. In the first, the envelope is waiting while another is unlocking, so it
    /// pays to open now. In the second, it is waiting with nothing unlocking, so the server starts
    /// its timer. In the third, it is unlocking and pays the speed-up cost. The arguments are
    /// stored first so a failure retry can call this again unchanged.
    /// </summary>
    private void AcceptAccelEnvelope(int costOrTime, RSP.EnvelopInfo_smodel.EnvelopeState envelopState,
                                     bool isOtherUnlocking)
    {
        m_lastEnvelopState = envelopState;
        m_lastCostOrTime   = costOrTime;
        m_isOtherUnlock    = isOtherUnlocking;

        if (envelopState == RSP.EnvelopInfo_smodel.EnvelopeState.WaitingForUnlock)
        {
            if (isOtherUnlocking)
            {
                // Uses m_lastEnvelopeInfo, so OnOpenEnvelop or OnAccelTimeForOpen must have run
                // first.
                int unlockedEnvelopeOpenId = m_lastEnvelopeInfo.userEnvelopeInfo.openId;

                if( CurrSession_persist.HaveEnoughFunds(costOrTime) )
                {
                    // The content view and its loading text appear before the coin check, and the
                    // request is sent only when totalCoins covers the cost.
                    openEnvelopCtrl.ShowEnvelopContent();



                    if( CurrSession_persist.userData.status.totalCoins >= costOrTime )
                    {
                        APIDataBase_Ctrl.EnvelopOpen_Req(unlockedEnvelopeOpenId, EnvelopAction.Open,
                         costOrTime, OnRequestOpenEnvelopComplete);

                        // Coins are taken locally before the reply; m_lastCoinsTaken is what the
                        // failure callback gives back.
                        CurrSession_persist.userData.status.totalCoins -= costOrTime;
                        m_lastCoinsTaken = costOrTime;

                        DDebug.Log("EnvelopeHome: ABRIR SOBRE YA DIRECTAMENTE....  "
                                                , LorbeNix.DHTMLColor.Yellow_Palegoldenrod);
                    }

                    openEnvelopCtrl.SetEnvelopOpenedInfo(m_lastEnvelopeInfo);
                    
                           
                    
                }
                else
                {
                    Debug.Log("EnvelopeHome: No Coins - Mostrando Popup");
                    m_noCoins.Init();
                }
            }
            else
            {
                if(UI_events.onUnlockingEnvelopeTime != null)
                {
                    UI_events.onUnlockingEnvelopeTime();
                }

                int openID = m_lastEnvelopeInfo.userEnvelopeInfo.openId;
                
                //Buscamos el envelope y lo seleccionamos
                UIEnvelopes_view envelope = m_envelopesUI.Find(f => f.envelopeInfo.userEnvelopeInfo.openId == openID);
                envelope.isSelect = true;
                
                // Slot buttons stay disabled and the blocker stays shown until
                // OnRequestUnlockEnvelopComplete re-enables them.
                DisableBtnEnvelopes();
                imgBlokcer.SetActive(true);

                // The unlock request is sent at zero cost and only starts the timer.
                APIDataBase_Ctrl.EnvelopOpen_Req(openID, EnvelopAction.UnlockAndStartTime, 
                    0,OnRequestUnlockEnvelopComplete);

                DDebug.Log("EnvelopeHome: DESBLOQUEANDO SOBRE...  ", LorbeNix.DHTMLColor.Yellow_Palegoldenrod);
            }
        }
        else if (envelopState == RSP.EnvelopInfo_smodel.EnvelopeState.Unlocking)
        {

            int openID = m_lastEnvelopeInfo.userEnvelopeInfo.openId;
            // In the Unlocking case the content view opens before the coin check, as in the branch
            // above.
            openEnvelopCtrl.ShowEnvelopContent();
            DDebug.Log("EnevelopesCtrl: OpenId Envelope " + openID, LorbeNix.DHTMLColor.Blue_Lightblue);

            //Buscamos el envelope y lo seleccionamos
            UIEnvelopes_view envelope = m_envelopesUI.Find(f => f.envelopeInfo.userEnvelopeInfo.openId == openID);
            envelope.isSelect = true;


            if( CurrSession_persist.userData.status.totalCoins >= costOrTime )
            {
                APIDataBase_Ctrl.EnvelopOpen_Req(openID, EnvelopAction.Open, 
                    costOrTime,OnRequestOpenEnvelopComplete);


                CurrSession_persist.userData.status.totalCoins -= costOrTime;
                m_lastCoinsTaken = costOrTime;

                DDebug.Log("EnvelopeHome: ABRIR SOBRE YA...  " 
                    , LorbeNix.DHTMLColor.Yellow_Palegoldenrod);
            }

            openEnvelopCtrl.SetEnvelopOpenedInfo(m_lastEnvelopeInfo);
            
        }

        // The popup is hidden on every path, including when the no-coins popup is shown.
        m_unlockEnvelope.HideUnlockEnvelopeUpdate();
    }

    private void RejectAccelEnvelope()
    {

    }

    /// <summary>
    /// The state is worked out at the current session time. For WaitingForUnlock, the popup is set
    /// up for paying now if another envelope is unlocking, or else for starting a timer with the
    /// time left. For ReadyForOpen, the envelope opens directly at its current cost. Any other
    /// state does nothing here.
    /// </summary>
    private void OnOpenEnvelop(RSP.EnvelopInfo_smodel envelopInfo)
    {

        m_lastEnvelopeInfo = envelopInfo;
        Debug.Log("EnvelopHome: OnOpenEnvelop: " + envelopInfo.userEnvelopeInfo.openId);

        int currentCost = envelopInfo.GetCurrentCost(CurrSession_persist.currentUnixTime);
        int openID = envelopInfo.userEnvelopeInfo.openId;
        RSP.EnvelopInfo_smodel.EnvelopeState envelopeState = envelopInfo.GetEnvelopeState(CurrSession_persist.currentUnixTime);

        if (envelopeState == RSP.EnvelopInfo_smodel.EnvelopeState.WaitingForUnlock)
        {
            if (HaveEnvelopeUnlocking())
            {
                DDebug.Log("PopUpUnlockEnv: Acelerando Sobre Bloqueado", DColor.Red_Salmon);

                // The popup gets the cost, not the time, because with another envelope already
                // unlocking the only choice offered is to pay.
                m_unlockEnvelope.accelCost = currentCost;
                m_unlockEnvelope.isOtherUnlocking = true;
                m_unlockEnvelope.envelopState = RSP.EnvelopInfo_smodel.EnvelopeState.WaitingForUnlock;
                m_unlockEnvelope.InitEnvelopeCtrl();
            }
            else
            {
                if (UI_events.onEnvelopeReadyForOpen != null)
                {
                    UI_events.onEnvelopeReadyForOpen();
                }
                DDebug.Log("PopUpUnlockEnv: Desbloqueando sobre", DColor.Red_Salmon);

                m_unlockEnvelope.isOtherUnlocking = false;
                m_unlockEnvelope.timeOpen = envelopInfo.GetTimeLeft(CurrSession_persist.currentUnixTime);
                m_unlockEnvelope.envelopState = RSP.EnvelopInfo_smodel.EnvelopeState.WaitingForUnlock;
                m_unlockEnvelope.InitEnvelopeCtrl();
            }
        }
        else if (envelopeState == RSP.EnvelopInfo_smodel.EnvelopeState.ReadyForOpen)
        {
            Debug.Log("EnvelopeHome: " + currentCost);

            //Buscamos el envelope y lo seleccionamos
            UIEnvelopes_view envelope = m_envelopesUI.Find(f => f.envelopeInfo.userEnvelopeInfo.openId == openID);
            envelope.isSelect = true;

            openEnvelopCtrl.ShowEnvelopContent();

            // The deduction and request happen only if totalCoins covers currentCost; the content
            // view and info are set either way.
            if( CurrSession_persist.userData.status.totalCoins >= currentCost )
            {
                APIDataBase_Ctrl.EnvelopOpen_Req(openID, EnvelopAction.Open, 
                    currentCost,OnRequestOpenEnvelopComplete);

                CurrSession_persist.userData.status.totalCoins -= currentCost;
                m_lastCoinsTaken = currentCost;

                DDebug.Log("EnvelopeHome: ABRIENDO SOBRE....  ");
            }



            openEnvelopCtrl.SetEnvelopOpenedInfo(envelopInfo);

           
        }
    }

    /// <summary>
    /// Funds are checked before the popup, so the popup only offers a speed-up the player can
    /// afford at this moment.
    /// </summary>
    private void OnAccelTimeForOpen(RSP.EnvelopInfo_smodel envelopInfo)
    {
        m_lastEnvelopeInfo = envelopInfo;

        Debug.Log("EnvelopHome: OnAccelTimeForOpen" + envelopInfo.userEnvelopeInfo.openId);

        int currentCost = envelopInfo.GetCurrentCost(CurrSession_persist.currentUnixTime);
        int openID = envelopInfo.userEnvelopeInfo.openId; 

        Debug.Log("EnvelopeHome: " + currentCost);

        if (CurrSession_persist.HaveEnoughFunds(currentCost))
        {
            DDebug.Log("PopUpUnlockEnv: Acelerando Sobre desbloqueado", DColor.Red_Salmon);

            m_unlockEnvelope.accelCost = currentCost;
            m_unlockEnvelope.isOtherUnlocking = false;
            // Unlocking tells AcceptAccelEnvelope to take its paid-open branch.
            m_unlockEnvelope.envelopState = RSP.EnvelopInfo_smodel.EnvelopeState.Unlocking;
            m_unlockEnvelope.InitEnvelopeCtrl();
        }
        else
        {
            Debug.Log("EnvelopeHome: No Coins - Mostrando Popup");
            m_noCoins.Init();
        }
    }

    /// <summary>
    /// On success, slots and home views refresh from the session, and openEnvelopCtrl.Init stops
    /// the loading text. On failure, the coins taken before the reply go back to the local total,
    /// and the alert's retry runs again whatever matches the envelope's state at the time of the
    /// retry.
    /// </summary>
    private void OnRequestOpenEnvelopComplete(bool status, string message)
    {
        DDebug.Log("EnvelopeHome: SOBRE ABIERTO: "+ message);

        if (status)
        {
            UpdateInfoEnvelopes();
            openEnvelopCtrl.Init();
            homeCtrl.UpdateAllViews();
            RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.BTN_ENVELOPE_OPEN_NOW);
        }
        else
        {
            // m_lastCoinsTaken is not reset after use, so it holds the last amount taken by any
            // open path.
            CurrSession_persist.userData.status.totalCoins += m_lastCoinsTaken;
            if (UI_persist.onAlertMessage != null)
            {
                UI_persist.onAlertMessage("Failed to connect to server. Verify your connection.", () =>
                {
                    // The state is read again when retry is pressed, because the timer may have
                    // finished while the alert was shown.
                    RSP.EnvelopInfo_smodel.EnvelopeState envelopState = m_lastEnvelopeInfo.GetEnvelopeState(CurrSession_persist.currentUnixTime);

                    if (envelopState == RSP.EnvelopInfo_smodel.EnvelopeState.ReadyForOpen)
                    {
                        OnOpenEnvelop(m_lastEnvelopeInfo);
                    }
                    else
                    {
                        AcceptAccelEnvelope(m_lastCostOrTime, m_lastEnvelopState, m_isOtherUnlock);
                    }
                });
            }
        }
    }

    /// <summary>
    /// The buttons and blocker are restored before the status check, so a failed unlock does not
    /// leave the slots locked.
    /// </summary>
    private void OnRequestUnlockEnvelopComplete(bool status, string message)
    {
        DDebug.Log("EnvelopeHome: SOBRE DESBLOQUEADO"+ message);

        ActivateBtnEnvelopes();
        imgBlokcer.SetActive(false); 
       
        if (status)
        {

            // Init rereads every slot from the session and may raise onEmptyEnvelopes.
            Init();

            homeCtrl.UpdateAllViews();
            RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.BTN_ENVELOPE_UNLOCK);

        }
        else if ( UI_persist.onAlertMessage != null )
        {
            UI_persist.onAlertMessage("Failed to connect to server. Verify your connection.", () =>
            {
                // The retry replays the stored arguments, which for an unlock send the same
                // zero-cost timer request.
                AcceptAccelEnvelope(m_lastCostOrTime, m_lastEnvelopState, m_isOtherUnlock);
            });
        }
    }

    /// <summary>
    /// Re-enables the buttons on every slot view in the list.
    /// </summary>
    private void ActivateBtnEnvelopes()
    {
        DDebug.Log("EnvelopeHome: Activando botones..  ", LorbeNix.DHTMLColor.Yellow_Palegoldenrod);
        for (int i = 0; i < m_envelopesUI.Count; i++)
        {

            m_envelopesUI[i].ActiveButtonsEnvelopes();
        }
    }

    /// <summary>
    /// Disables the buttons on every slot view, so no second request starts while an unlock is
    /// pending.
    /// </summary>
    private void DisableBtnEnvelopes()
    {
        DDebug.Log("EnvelopeHome: Desativando botones..  ", LorbeNix.DHTMLColor.Yellow_Palegoldenrod);
        for (int i = 0; i < m_envelopesUI.Count; i++)
        {
            m_envelopesUI[i].DisableButtonsEnvelopes();
        }
    }

    public void UpdateViews()
    {

    }

}
