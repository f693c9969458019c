/*
 * Persistent singleton that measures how long the app stays minimized. Pause, or focus loss inside
 * the editor, records the moment. A later focus gain measures the gap and, past secondForReSync
 * seconds, resyncs through SceneManager_Ctrl and returns to the login screen. validOutOfFocus and
 * onIosInAppsProcess let other code suppress that resync. A self-restarting coroutine also keeps a
 * seconds counter, which is topped up with the minimized time.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Api4;


public class AppFocusManager : MonoBehaviour
{
    [Header("Parameters")]
    public int secondForReSync = 5;
    [Header("Components")]
    public bool validOutOfFocus = true;

    [Header("Controllers")]
    public SceneManager_Ctrl sceneManagerCtrl;

    /// <summary>
    /// Running seconds counter, ticked once per second and bumped by the minimized time on return.
    /// </summary>
    private int counterValue;

    /// <summary>
    /// focusCounter is never reset, while pauseCounter goes back to zero after each qualifying
    /// return.
    /// </summary>
    private int focusCounter;
    private int pauseCounter;

    private DateTime lastMinimize;
    private double minimizedSeconds;

    /// <summary>
    /// While true, a long absence does not resync, so an in-app purchase flow is not interrupted.
    /// </summary>
    public bool onIosInAppsProcess;

    #region Singleton

    private static AppFocusManager m_instance;

    public static AppFocusManager instance
    {
        get { return m_instance; }
    }

    [Header("Test")]
    public bool isActive;

    /// <summary>
    /// Registers the first instance and keeps it across scenes, then deactivates its GameObject
    /// when isActive is off.
    /// </summary>
    void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            m_instance = this;
        }

        DontDestroyOnLoad(this.gameObject);

        if (!isActive)
        {
            gameObject.SetActive(false);
        }
    }

    #endregion

    // Pause API
    void OnApplicationPause(bool isGamePause)
    {
        //Pausa
        if (isGamePause)
        {
            pauseCounter++;
            GoToMinimize();
            DDebug.Log("GAME IS PAUSED TRUE");
        }
        else
        {
            DDebug.Log("GAME IS PAUSED FALSE");
        }
    }

    // Focus API
    void OnApplicationFocus(bool isGameFocus)
    {
        //Focus
        if (isGameFocus)
        {
            focusCounter++;
            GoToMaximize();
            DDebug.Log("GAME IS FOCUS TRUE");
        }
        else
        {
            // The editor reports focus loss rather than pause, so it is counted as a pause there
            // to make the timing testable.
            if (CurrSession_persist.isRunningOnEditor)
            {
                pauseCounter++;
                GoToMinimize();
                DDebug.Log("GAME IS PAUSED TRUE ON EDITOR");
            }
            DDebug.Log("GAME IS FOCUS FALSE");
        }
    }

    void Start()
    {
        // Starts the seconds ticker by name, and lets the app keep running while unfocused.
        StartCoroutine("StartCounter");
        Application.runInBackground = true;
    }

    /// <summary>
    /// Waits one second, increments, then starts a fresh copy of itself, so the ticks never end.
    /// </summary>
    IEnumerator StartCounter()
    {
        yield return new WaitForSeconds(1);
        counterValue++;
        StartCoroutine("StartCounter");
    }

    public void GoToMinimize()
    {
        lastMinimize = DateTime.Now;
    }

    public void GoToMaximize()
    {
        // Needs at least two focus gains and one recorded pause since the last reset before any
        // time is measured.
        if (focusCounter >= 2 && pauseCounter >= 1)
        {
            minimizedSeconds = (DateTime.Now - lastMinimize).TotalSeconds;

            DDebug.Log("Total Minimized Seconds : " + (minimizedSeconds).ToString());
            // The cast truncates the gap: 7.8 seconds becomes 7, which is above the default 5 and
            // resyncs, while 5.9 becomes 5 and does not.
            if ((int) minimizedSeconds > secondForReSync)
            {
                if (validOutOfFocus)
                {
                    DDebug.Log("Debo resincronizar");
                    // Resync happens only outside an in-app purchase, but the resets below run in
                    // every case.
                    if (!onIosInAppsProcess)
                    {
                        sceneManagerCtrl.ResyncApp();
                        UI_persist.SetCurrentScreen(RSP.ScreenName.Login);
                    }
                }
                else
                {
                    DDebug.Log("Abortar resincronizar y restart");
                }
            }
            // These resets run whether or not a resync happened, so each minimize is measured
            // once.
            validOutOfFocus = true;
            counterValue += (int) minimizedSeconds;
            pauseCounter = 0;
        }
    }
}
