using UnityEngine;

namespace Player
{
    /// <summary>
    /// Stands for the showroom car's animator controller: once told to leave (animState 1), the car
    /// plays its exit and a second later rests in the "Disable" state.
    /// </summary>
    public class ShowroomCarAnimation : MonoBehaviour
    {
        float m_exitAt = -1f;

        void Update()
        {
            Animator animator = GetComponent<Animator>();
            if (animator.GetInteger("animState") != 1 || animator.GetCurrentAnimatorStateInfo(0).IsName("Disable")) return;
            if (m_exitAt < 0f) m_exitAt = Time.time;
            else if (Time.time - m_exitAt >= 1f) animator.Play("Disable");
        }
    }
}
