using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The race's standings: the cars in the scene ordered by how far they are along the road, worked
/// out each frame, with an event when the order changes. The racers that crossed the finish
/// (RegisterFinish) keep the order in which they crossed, ahead of the rest.
/// </summary>
public class RaceStatus_model : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Raised when a racer passes another.
    /// </summary>
    public Action onPositionsChange;

    private readonly List<PositionOverPath_model> m_order = new List<PositionOverPath_model>();
    private readonly List<PositionOverPath_model> m_finished = new List<PositionOverPath_model>();
    private readonly Dictionary<PositionOverPath_model, RacerStatus_smodel> m_statuses = new Dictionary<PositionOverPath_model, RacerStatus_smodel>();
    #endregion

    #region Properties
    /// <summary>
    /// How many racers take part.
    /// </summary>
    public int enrolledRacersCount
    {
        get { return m_order.Count; }
    }

    /// <summary>
    /// How many racers are in the standings.
    /// </summary>
    public int racersCount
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

    /// <summary>
    /// The status of the racer at a place in the race (1 for the leader); null past the last. A
    /// racer keeps one status, so callers tell racers apart by it (the tutorial finds the player's).
    /// </summary>
    public RacerStatus_smodel GetRacerStatus(int racePosition)
    {
        if (m_order.Count == 0)
            UpdatePositions();
        if (racePosition < 1 || racePosition > m_order.Count)
            return null;
        RacerStatus_smodel status;
        if (!m_statuses.TryGetValue(m_order[racePosition - 1], out status))
            m_statuses[m_order[racePosition - 1]] = status = new RacerStatus_smodel(m_order[racePosition - 1], racePosition);
        status.racePosition = racePosition;
        return status;
    }

    /// <summary>
    /// Records that the racer crossed the finish line: from now on its place is fixed by the order
    /// of arrival. Returns its final place.
    /// </summary>
    public int RegisterFinish(PositionOverPath_model racerPos)
    {
        if (!m_finished.Contains(racerPos))
            m_finished.Add(racerPos);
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
        // The racers that finished lead in their order of arrival; then the farthest along the road.
        order.Sort((a, b) =>
        {
            int fa = m_finished.IndexOf(a), fb = m_finished.IndexOf(b);
            if (fa >= 0 || fb >= 0)
                return (fa < 0 ? int.MaxValue : fa).CompareTo(fb < 0 ? int.MaxValue : fb);
            return b.fromStartMeters.CompareTo(a.fromStartMeters);
        });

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
