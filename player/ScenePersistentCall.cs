using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Stands for a button's call set in a prefab or scene file (a persistent listener): the
    /// button calls the target's method. Unlike a listener added in code, it is copied with the
    /// prefab, its references pointing into the copy.
    /// </summary>
    public class ScenePersistentCall : MonoBehaviour
    {
        [SerializeField] Button m_button;
        [SerializeField] MonoBehaviour m_target;
        [SerializeField] string m_method;

        public void Wire(Button button, MonoBehaviour target, string method)
        {
            m_button = button;
            m_target = target;
            m_method = method;
        }

        void Awake()
        {
            m_button.onClick.AddListener(() => m_target.GetType().GetMethod(m_method).Invoke(m_target, null));
        }
    }
}
