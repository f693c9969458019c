// Engine stand-in (not Unity's code): the canvas that holds a UI and the raycaster that lets taps
// reach it; both are switched on and off, nothing is drawn or cast.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        /// <summary>The camera that a world-space canvas faces (kept, not used).</summary>
        public Camera worldCamera { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour { }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster { }
}
