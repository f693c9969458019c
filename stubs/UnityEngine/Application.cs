// Engine stand-in (not Unity's code): the running player: not the editor, an Android device.
namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage { English = 10, Spanish = 34, Unknown = 42 }

    public static class Application
    {
        public static bool isEditor { get { return false; } }

        public static bool isPlaying { get { return true; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool runInBackground { get; set; }

        /// <summary>The app's own folder on the device: one per device id, under the working folder.</summary>
        public static string persistentDataPath
        {
            get { return System.IO.Directory.CreateDirectory(System.IO.Path.Combine("devices", SystemInfo.deviceUniqueIdentifier)).FullName; }
        }

        /// <summary>From the setting LANG (es... is Spanish), else English.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = System.Environment.GetEnvironmentVariable("LANG") ?? "";
                return lang.StartsWith("es") ? SystemLanguage.Spanish : SystemLanguage.English;
            }
        }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit() { EngineHost.quitRequested = true; }
    }
}
