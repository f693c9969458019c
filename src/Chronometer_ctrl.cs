/*
 * Times one car's race and logs its progress along the road. The race start event resets the
 * record and stores a first sample. While running, Update refreshes the time and adds a sample
 * each period. This car's finish event adds a last sample, stops the clock and works out the
 * average speed.
 */
using UnityEngine;

/// <summary>
/// A racer's chronometer: runs from the start of the race until its car crosses the finish line,
/// sampling time and distance along the road into a race record.
/// </summary>
public class Chronometer_ctrl : MonoBehaviour
{
    #region Variables
    [SerializeField] private CarMaster3_ctrl m_car;
    [SerializeField] private float m_samplePeriod = 1f;

    [SerializeField, ReadOnly] private bool m_isRunning;
    [SerializeField, ReadOnly] private float m_currentTime;
    [SerializeField, ReadOnly] private RaceRecord_smodel m_raceRecord = new RaceRecord_smodel();
    private float m_startTime;
    private float m_nextSampleTime;
    #endregion

    #region Properties
    /// <summary>
    /// Seconds since the start; the finish time once the car has crossed the line.
    /// </summary>
    public float currentTime
    {
        get { return m_currentTime; }
    }
    #endregion

    #region Unity API
    private void OnEnable()
    {
        Gameplay_events.onStartRace -= StartChrono;
        // Removing before adding keeps the handler from being registered twice.
        Gameplay_events.onStartRace += StartChrono;
        Gameplay_events.onRacerCrossesFinishLine -= OnRacerCrossesFinishLine;
        Gameplay_events.onRacerCrossesFinishLine += OnRacerCrossesFinishLine;
    }

    private void OnDisable()
    {
        Gameplay_events.onStartRace -= StartChrono;
        Gameplay_events.onRacerCrossesFinishLine -= OnRacerCrossesFinishLine;
    }

    private void Update()
    {
        if (!m_isRunning)
            return;
        m_currentTime = Time.time - m_startTime;
        if (Time.time >= m_nextSampleTime)
        {
            Sample();
            // The next time is advanced from the scheduled time, not from now, so samples stay on
            // a fixed grid. With a period of 1, a frame at 2.5 s takes the sample due at 2, and
            // the next is due at 3.
            m_nextSampleTime += m_samplePeriod;
        }
    }
    #endregion

    #region Methods
    public void StartChrono()
    {
        m_isRunning = true;
        m_startTime = Time.time;
        m_currentTime = 0f;
        m_nextSampleTime = Time.time + m_samplePeriod;
        m_raceRecord = new RaceRecord_smodel();
        // This first entry holds the distance at the start, so Sample always has a previous entry
        // and the average counts from here.
        m_raceRecord.records.Add(new ChronoInfo_smodel(0f, Distance(), 0f, 0f));
    }

    public void StopChrono()
    {
        if (!m_isRunning)
            return;
        m_currentTime = Time.time - m_startTime;
        Sample();
        m_isRunning = false;
        // The average is in metres per second. A car starting at 120 m and finishing at 1120 m
        // after 50 s averages 20 m/s.
        float distance = Distance() - m_raceRecord.records[0].distanceTotal;
        m_raceRecord.speedAverage = m_currentTime > 0f ? distance / m_currentTime : 0f;
    }

    private void OnRacerCrossesFinishLine(CarMaster3_ctrl racer)
    {
        // Finishes by other racers are ignored.
        if (racer == m_car)
            StopChrono();
    }

    private void Sample()
    {
        ChronoInfo_smodel last = m_raceRecord.records[m_raceRecord.records.Count - 1];
        float distance = Distance();
        m_raceRecord.records.Add(new ChronoInfo_smodel(m_currentTime, distance, m_currentTime - last.timeTotal, distance - last.distanceTotal));
    }

    private float Distance()
    {
        // Reads 0 when there is no car or no path position.
        return m_car != null && m_car.carPos != null ? m_car.carPos.fromStartMeters : 0f;
    }
    #endregion
}
