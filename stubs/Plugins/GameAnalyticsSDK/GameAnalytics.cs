// Plugin stand-in (not GameAnalytics' code): each event is written to the log.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName) { Debug.Log("GameAnalytics design event: " + eventName); }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType,
            string receipt, string signature)
        {
            // Signature is ignored; the real SDK uses it to validate receipts.
            Debug.Log("GameAnalytics business event: " + amount + " " + currency + " " + itemType + " " + itemId + " from " + cartType +
                " order " + receipt);
        }
    }
}
