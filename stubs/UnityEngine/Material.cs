// Engine stand-in (not Unity's code): a material asset as the UI holds it; nothing is drawn.
namespace UnityEngine
{
    public class Material : Object { }
}
