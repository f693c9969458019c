/*
 * Sends GameAnalytics design events named by the constant strings here, each with a category taken
 * from the name itself. NewDesignEventWithCategory builds the "CATEGORY:NAME" id, so callers pass
 * only the constant. The two race events are private and go out only through
 * RegisterGoToGameplayEvents and RegisterPostGameplayEvents, which wrap that same call. The class
 * holds no state.
 */
using UnityEngine;

/// <summary>
/// The game's analytics design events: their names, and the calls that send them with their
/// category (the name's first word: BTN, PAGE, VIDEO, GAMEPLAY).
/// </summary>
public static class RSPGameAnalytics_EventNames
{
    #region Buttons
    /// <summary>
    /// Every button name begins with BTN_, so its events land in the BTN category; changing a
    /// constant's prefix moves its events to another category.
    /// </summary>
    public const string BTN_GO                          = "BTN_GO";
    public const string BTN_ENVELOPE_OPEN_FREE          = "BTN_ENVELOPE_OPEN_FREE";
    public const string BTN_ENVELOPE_OPEN_FULLSLOTS     = "BTN_ENVELOPE_OPEN_FULLSLOTS";
    public const string BTN_ENVELOPE_OPEN_NOW           = "BTN_ENVELOPE_OPEN_NOW";
    public const string BTN_ENVELOPE_UNLOCK             = "BTN_ENVELOPE_UNLOCK";
    public const string BTN_STORE_IN_APP_1              = "BTN_STORE_IN_APP_1";
    public const string BTN_STORE_IN_APP_2              = "BTN_STORE_IN_APP_2";
    public const string BTN_STORE_IN_APP_3              = "BTN_STORE_IN_APP_3";
    public const string BTN_STORE_IN_APP_4              = "BTN_STORE_IN_APP_4";
    public const string BTN_STORE_POP_UP_IN_APP_1       = "BTN_STORE_POP_UP_IN_APP_1";
    public const string BTN_STORE_POP_UP_IN_APP_2       = "BTN_STORE_POP_UP_IN_APP_2";
    public const string BTN_STORE_POP_UP_IN_APP_3       = "BTN_STORE_POP_UP_IN_APP_3";
    public const string BTN_STORE_POP_UP_IN_APP_4       = "BTN_STORE_POP_UP_IN_APP_4";
    #endregion

    #region Pages
    public const string PAGE_LOGIN                              = "PAGE_LOGIN";
    public const string PAGE_REGISTER                           = "PAGE_REGISTER";
    public const string PAGE_TUTORIAL                           = "PAGE_TUTORIAL";
    public const string PAGE_ASCEND_CATEGORY                    = "PAGE_ASCEND_CATEGORY";
    public const string PAGE_DECLINE_CATEGORY                   = "PAGE_DECLINE_CATEGORY";
    public const string PAGE_CONFIGURATION                      = "PAGE_CONFIGURATION";
    public const string PAGE_CONFIGURATION_CONDITIONS_SERVICE   = "PAGE_CONFIGURATION_CONDITIONS_SERVICE";
    public const string PAGE_CONFIGURATION_HELP                 = "PAGE_CONFIGURATION_HELP";
    public const string PAGE_CONFIGURATION_PRIVACY_POLICIES     = "PAGE_CONFIGURATION_PRIVACY_POLICIES";
    public const string PAGE_ENVELOPES_NEWCHARACTER             = "PAGE_ENVELOPES_NEWCHARACTER";
    public const string PAGE_ENVELOPES_NEWPOWER                 = "PAGE_ENVELOPES_NEWPOWER";
    public const string PAGE_RANKING_CHALLENGES                 = "PAGE_RANKING_CHALLENGES";
    public const string PAGE_RANKING_FORTUNE                    = "PAGE_RANKING_FORTUNE";
    public const string PAGE_STORE_POPUP                        = "PAGE_STORE_POPUP";
    #endregion

    #region Videos
    public const string VIDEO_UNITYADS                  = "VIDEO_UNITYADS";
    #endregion

    #region Gameplay
    /// <summary>
    /// Private, so code outside this class sends race start and end only through the two register
    /// methods below.
    /// </summary>
    private const string GAMEPLAY_START                 = "GAMEPLAY_START";
    private const string GAMEPLAY_END                   = "GAMEPLAY_END";
    #endregion

    /// <summary>
    /// Sends the event as "CATEGORY:NAME", the category being the name's first word.
    /// </summary>
    public static void NewDesignEventWithCategory(string eventName)
    {
        // Only the first underscore counts: "BTN_ENVELOPE_OPEN_FREE" cuts at index 3, giving
        // category "BTN" and the id "BTN:BTN_ENVELOPE_OPEN_FREE".
        int cut = eventName.IndexOf('_');
        // With no underscore (cut is -1) or one at index 0, the whole name becomes the category,
        // so "X" is sent as "X:X".
        string category = cut > 0 ? eventName.Substring(0, cut) : eventName;
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(category + ":" + eventName);
    }

    /// <summary>
    /// A race starts.
    /// </summary>
    public static void RegisterGoToGameplayEvents()
    {
        // Sent as "GAMEPLAY:GAMEPLAY_START".
        NewDesignEventWithCategory(GAMEPLAY_START);
    }

    /// <summary>
    /// A race has ended and its results were sent.
    /// </summary>
    public static void RegisterPostGameplayEvents()
    {
        // Sent as "GAMEPLAY:GAMEPLAY_END".
        NewDesignEventWithCategory(GAMEPLAY_END);
    }
}
