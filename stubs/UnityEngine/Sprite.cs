// Engine stand-in (not Unity's code): an image asset; nothing is drawn, the reference is kept.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
