using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A race line's trigger (start or finish): tells of every collider that enters it, and of each
/// racer (a car with its place over the road) the first time it enters.
/// </summary>
public class TriggerRace_ctrl : MonoBehaviour
{
    #region Variables
    public Action<Collider> onTriggerEnter;
    public Action<PositionOverPath_model> onRacerEnter;

    private readonly HashSet<CarMaster3_ctrl> m_racersIn = new HashSet<CarMaster3_ctrl>();
    #endregion

    #region Unity API
    private void OnTriggerEnter(Collider other)
    {
        if (onTriggerEnter != null)
            onTriggerEnter(other);

        CarMaster3_ctrl racer = other.GetComponentInParent<CarMaster3_ctrl>();
        // A car has several colliders; it counts once.
        if (racer == null || racer.carPos == null || !m_racersIn.Add(racer))
            return;
        if (onRacerEnter != null)
            onRacerEnter(racer.carPos);
    }
    #endregion
}
