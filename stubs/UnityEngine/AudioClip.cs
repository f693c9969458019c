// Engine stand-in (not Unity's code): a sound asset; nothing is played, the reference is kept.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
