using System.Collections;
using UnityEngine;

/// <summary>
/// Stops the racers after the finish line: a racer that finished leaves the race driving and
/// brakes to a stop, later racers a little further on; tells when each one has stopped.
/// </summary>
public class TriggerStopSystem_ctrl : MonoBehaviour
{
    #region Variables
    [SerializeField] private float m_brakeDelay = 0.5f;
    [SerializeField] private float m_delayPerPosition = 0.2f;
    [SerializeField] private float m_stoppedSpeedKmh = 1f;
    #endregion

    #region Methods
    /// <summary>
    /// Brakes the racer (placed racePosition in the race) after a delay that grows with its place,
    /// so the cars do not stop on top of each other; disabled, it does nothing.
    /// </summary>
    public void EnableSingleStopTrigger(bool enable, CarMaster3_ctrl racer, int racePosition)
    {
        if (!enable || racer == null)
            return;
        StartCoroutine(StopRacer(racer, m_brakeDelay + m_delayPerPosition * Mathf.Max(0, racePosition - 1)));
    }

    private IEnumerator StopRacer(CarMaster3_ctrl racer, float delay)
    {
        ICarGameOrders orders = racer.GetComponent<ICarGameOrders>();
        if (orders != null)
            orders.StopDriveAction();

        yield return new WaitForSeconds(delay);
        if (racer == null)
            yield break;

        if (orders != null)
        {
            orders.FinishBrake(() => OnRacerStopped(racer));
            yield break;
        }

        // A car without race orders (the duel's cars): its input is switched off and it brakes.
        CarInput_ctrl input = racer.GetComponent<CarInput_ctrl>();
        if (input != null)
            input.SetEnableInput(false);
        CarMove_ctrl move = racer.GetComponent<CarMove_ctrl>();
        if (move != null)
        {
            move.accelAmount = 0f;
            move.brakeAmount = 1f;
            while (racer != null && move.speedKmh > m_stoppedSpeedKmh)
                yield return null;
        }
        OnRacerStopped(racer);
    }

    private void OnRacerStopped(CarMaster3_ctrl racer)
    {
        if (Gameplay_events.onRacerFinishStop != null)
            Gameplay_events.onRacerFinishStop(racer);
    }
    #endregion
}
