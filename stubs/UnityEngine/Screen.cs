// Engine stand-in (not Unity's code): a phone screen held landscape.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1920; } }

        public static int height { get { return 1080; } }
    }
}
