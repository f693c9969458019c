// Engine stand-in (not Unity's code): a sprite asset as the UI holds it; nothing is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object { }
}
