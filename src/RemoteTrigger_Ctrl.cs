using System;
using UnityEngine;

/// <summary>
/// A trigger collider on a child of a power that tells its owner who entered it. The owner puts it
/// to sleep (collider off) while the power moves or after a hit, and wakes it up again, at once or
/// after a delay.
/// </summary>
public class RemoteTrigger_Ctrl : MonoBehaviour
{
    #region Members
    [SerializeField]
    private Collider m_collider;

    public Action<Collider> onTriggerEnter;
    #endregion

    #region Implementation
    private Collider triggerCollider
    {
        get
        {
            if (m_collider == null)
                m_collider = GetComponent<Collider>();
            return m_collider;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (onTriggerEnter != null)
            onTriggerEnter(other);
    }

    public void SleepTrigger()
    {
        CancelInvoke("AwakeTrigger");
        if (triggerCollider != null)
            triggerCollider.enabled = false;
    }

    public void WakeupTrigger(float delay = 0f)
    {
        CancelInvoke("AwakeTrigger");
        if (delay > 0f)
            Invoke("AwakeTrigger", delay);
        else
            AwakeTrigger();
    }

    private void AwakeTrigger()
    {
        if (triggerCollider != null)
            triggerCollider.enabled = true;
    }
    #endregion
}
