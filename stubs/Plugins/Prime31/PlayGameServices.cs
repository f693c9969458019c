// Plugin stand-in (not Prime31's code): Play Game Services sign-in. The local player's id comes
// from the setting GPG_PLAYER_ID, else a fixed local id.
using System;

namespace Prime31
{
    public class GPGPlayerInfo
    {
        public string playerId;
    }

    public static class GPGManager
    {
        public static event Action<string> authenticationSucceededEvent;
        public static event Action<string> authenticationFailedEvent;
    }

    public static class PlayGameServices
    {
        public static GPGPlayerInfo getLocalPlayerInfo()
        {
            string id = Environment.GetEnvironmentVariable("GPG_PLAYER_ID");
            return new GPGPlayerInfo { playerId = string.IsNullOrEmpty(id) ? "local-player" : id };
        }
    }
}
