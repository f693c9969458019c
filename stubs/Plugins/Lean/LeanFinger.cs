// Plugin stand-in (not LeanTouch's code): a finger as the game reads it after a swipe.
using UnityEngine;

namespace Lean
{
    public class LeanFinger
    {
        /// <summary>The swipe's move on screen, in pixels.</summary>
        public Vector2 SwipeDelta { get; set; }
    }
}
