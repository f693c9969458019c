using UnityEngine;
using UnityEngine.Events;

namespace Player
{
    /// <summary>
    /// Stands for an animation clip of the scene whose event calls a method when it ends.
    /// </summary>
    public class SceneAnimationEvent : MonoBehaviour
    {
        float m_length;
        readonly UnityEvent m_onEvent = new UnityEvent();

        public void Wire(float length, UnityAction call)
        {
            m_length = length;
            m_onEvent.AddListener(call);
        }

        void Start()
        {
            Invoke("Fire", m_length);
        }

        void Fire()
        {
            m_onEvent.Invoke();
        }
    }
}
