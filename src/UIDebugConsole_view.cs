/*
 * Keeps one persistent debug overlay across scene loads: a second instance destroys itself, and
 * the survivor subscribes to DDebug's UI log event and mirrors each full log string into a Text.
 * Each frame it shows the FPS from FPSMeter_optim with a color picked by threshold, and
 * UpdateGCMemoryStat reports the managed heap size when called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LorbeNix;

public class UIDebugConsole_view : MonoBehaviour {

    public bool debugLogEnable;
    public Text txtConsoleLog;
    public Text txtFPS;
    public Text txtGCMemory;

    private static UIDebugConsole_view m_instance;

    public static UIDebugConsole_view instance {
        get { return m_instance; }
    }

    void Awake ()
    {
        if (m_instance != null && m_instance != this)
        {
            Destroy (this.gameObject);
            return;
        }
        else
        {
            m_instance = this;
        }

        DontDestroyOnLoad (this.gameObject);
        DontDestroyOnLoad (this.gameObject);

        // Removing before adding keeps the handler from being registered twice.
        DDebug.onNewUILog -= OnUpdateUILog;
        DDebug.onNewUILog += OnUpdateUILog;

        debugLogEnable = DDebug.enableUIConsole;
    }

    void Update ()
    {
        if (txtFPS && txtFPS.isActiveAndEnabled) {
            // Above 27 is green, above 20 amber, otherwise red; for example 24 FPS shows amber.
            if (FPSMeter_optim.currentFPS > 27) {
                txtFPS.text = "<color=green>FPS:</color>";
            }
            else if (FPSMeter_optim.currentFPS > 20) {
                txtFPS.text = "<color=#F5B041>FPS:</color>";
            }
            else {
                txtFPS.text = "<color=red>FPS:</color>";

            }
            txtFPS.text += FPSMeter_optim.currentFPS;
        }

    }

    private void OnUpdateUILog (string completeLog)
    {
        if (txtConsoleLog) {
            txtConsoleLog.text = completeLog;
        }
    }

    public void SetUILogEnable (bool enable)
    {
        DDebug.SetUILogEnable (enable);
        debugLogEnable = DDebug.enableUIConsole;
    }

    public void UpdateGCMemoryStat ()
    {
        txtGCMemory.text = "GCMem: " + System.GC.GetTotalMemory (false).ToBytesText(2);
    }

    void OnDestroy ()
    {
        // Unsubscribing keeps the static event from calling a destroyed object.
        DDebug.onNewUILog -= OnUpdateUILog;
    }

}
