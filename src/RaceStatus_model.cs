using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The race's standings: the cars in the scene ordered by how far they are along the road, worked
/// out each frame, with an event when the order changes. (Only the members that the car files
/// call; the race flow adds the rest.)
/// </summary>
public class RaceStatus_model : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Raised when a racer passes another.
    /// </summary>
    public Action onPositionsChange;

    private readonly List<PositionOverPath_model> m_order = new List<PositionOverPath_model>();
    #endregion

    #region Properties
    /// <summary>
    /// How many racers take part.
    /// </summary>
    public int enrolledRacersCount
    {
        get { return m_order.Count; }
    }
    #endregion

    #region Unity API
    private void Update()
    {
        UpdatePositions();
    }
    #endregion

    #region Methods
    /// <summary>
    /// The racer's place in the race, 1 for the leader; 0 for an object not racing.
    /// </summary>
    public int GetPositionInTheRaceOf(PositionOverPath_model racerPos)
    {
        if (m_order.Count == 0)
            UpdatePositions();
        return m_order.IndexOf(racerPos) + 1;
    }

    private void UpdatePositions()
    {
        CarMaster3_ctrl[] cars = FindObjectsOfType<CarMaster3_ctrl>();
        List<PositionOverPath_model> order = new List<PositionOverPath_model>(cars.Length);
        for (int i = 0; i < cars.Length; i++)
        {
            if (cars[i].carPos != null)
                order.Add(cars[i].carPos);
        }
        // The farthest along the road leads.
        order.Sort((a, b) => b.fromStartMeters.CompareTo(a.fromStartMeters));

        bool changed = order.Count != m_order.Count;
        for (int i = 0; !changed && i < order.Count; i++)
            changed = order[i] != m_order[i];

        m_order.Clear();
        m_order.AddRange(order);
        if (changed && onPositionsChange != null)
            onPositionsChange();
    }
    #endregion
}
