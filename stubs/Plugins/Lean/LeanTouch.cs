// Plugin stand-in (not LeanTouch's code): follows the input's touches and raises a swipe when a
// finger lifts further than SwipeThreshold pixels from where it went down, to the listeners that
// the scene wires.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Lean
{
    public class LeanTouch : MonoBehaviour
    {
        [Serializable]
        public class LeanFingerEvent : UnityEvent<LeanFinger> { }

        public float SwipeThreshold = 50f;
        public LeanFingerEvent OnFingerSwipe = new LeanFingerEvent();

        readonly Dictionary<int, Vector2> m_starts = new Dictionary<int, Vector2>();

        void Update()
        {
            foreach (Touch touch in Input.touches)
            {
                Vector2 start;
                if (touch.phase == TouchPhase.Began) m_starts[touch.fingerId] = touch.position;
                else if (touch.phase == TouchPhase.Ended && m_starts.TryGetValue(touch.fingerId, out start))
                {
                    m_starts.Remove(touch.fingerId);
                    if (Vector2.Distance(start, touch.position) > SwipeThreshold)
                        OnFingerSwipe.Invoke(new LeanFinger { SwipeDelta = touch.position - start });
                }
            }
        }
    }
}
