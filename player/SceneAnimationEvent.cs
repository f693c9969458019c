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
        bool m_eachShow;
        readonly UnityEvent m_onEvent = new UnityEvent();

        /// <summary>eachShow: the clip plays each time its object is shown (else once, at start).</summary>
        public void Wire(float length, UnityAction call, bool eachShow = false)
        {
            m_length = length;
            m_eachShow = eachShow;
            m_onEvent.AddListener(call);
        }

        void Start()
        {
            if (!m_eachShow) Invoke("Fire", m_length);
        }

        void OnEnable()
        {
            if (m_eachShow) Invoke("Fire", m_length);
        }

        void OnDisable()
        {
            if (m_eachShow) CancelInvoke("Fire");
        }

        void Fire()
        {
            m_onEvent.Invoke();
        }
    }
}
