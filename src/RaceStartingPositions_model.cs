using UnityEngine;

/// <summary>
/// The race's starting grid: its child transforms are the start slots, in order (slot 0 first).
/// </summary>
public class RaceStartingPositions_model : MonoBehaviour
{
    #region Variables
    [SerializeField] private Transform[] m_slots = new Transform[0];
    #endregion

    #region Methods
    /// <summary>
    /// Takes the slots from the children, in their order.
    /// </summary>
    public void InitStartingPositions()
    {
        m_slots = new Transform[transform.childCount];
        for (int i = 0; i < m_slots.Length; i++)
            m_slots[i] = transform.GetChild(i);
    }

    public Vector3 GetPos(int slot)
    {
        return GetSlot(slot).position;
    }

    public Quaternion GetRot(int slot)
    {
        return GetSlot(slot).rotation;
    }

    private Transform GetSlot(int slot)
    {
        if (m_slots == null || m_slots.Length != transform.childCount)
            InitStartingPositions();
        if (m_slots.Length == 0)
            return transform;
        return m_slots[Mathf.Clamp(slot, 0, m_slots.Length - 1)];
    }
    #endregion
}
