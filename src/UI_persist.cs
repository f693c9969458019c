/*
 * Keeps menu state in static fields shared across scenes. This covers login and alert callbacks,
 * old points and end-race rewards, selected UI objects, category info and reward flags. The
 * current screen is private and reached only through the methods, which log each access and gate
 * swiping on it.
 */
using UnityEngine;
using System;

public class UI_persist : MonoBehaviour
{
    public static Action                        onLoginComplete;
    /// <summary>
    /// Created at load so readers find an object before any points are stored.
    /// </summary>
    public static Api4.UserStatus_smodel        userOldPoints = new Api4.UserStatus_smodel();

    public static RSP.EndRace_smodel rewardsEndRace = new RSP.EndRace_smodel();

    public static Action<string, Action>        onAlertMessage;

    private static RSP.ScreenName               currentScreen;

    public static UISelectableObj_model         primarySelected;
    public static UISelectableObj_model         secundarySelected;

    public static RSP.CategoryInfoBar_smodel    oldInfoCategory;
    public static int                           lastPointsWon;
    public static bool                          isPowerupAlreadyUpgrade;
    public static Vector3                       positionPowerupAlready;
    public static bool                          isEnvelopeWon = false;

    public static bool                          rewardPending;    

    public static bool                          coinsUpdated;

    public static Action<RSP.NotificationUI>    onNotificationNewItem;

    /// <summary>
    /// Each set and each read writes a log line with the screen name.
    /// </summary>
    public static void SetCurrentScreen(RSP.ScreenName screenName)
    {
        currentScreen = screenName;
        Debug.Log("Current Screen : " + currentScreen.ToString());
    }

    public static RSP.ScreenName GetCurrentScreen()
    {
        Debug.Log("Current Screen : " + currentScreen.ToString());
        return currentScreen;
    }

    /// <summary>
    /// Swiping is allowed only on the Menus screen; any other screen returns false and logs the
    /// refusal. Before the first SetCurrentScreen, currentScreen holds the enum's default value.
    /// </summary>
    public static bool CanSwipeOnScreen()
    {
        if (currentScreen == RSP.ScreenName.Menus)
            return true;

        Debug.Log("Can not drag: " + currentScreen.ToString());
        return false;
    }
}
