using UnityEngine;

/// <summary>
/// A log switch set per component in the inspector: its lines go to the game's log only while
/// enabled.
/// </summary>
[System.Serializable]
public class DDebugField
{
    [SerializeField] private bool m_enabled;

    public void Log(object message)
    {
        if (m_enabled)
        {
            DDebug.Log(message);
        }
    }
}
