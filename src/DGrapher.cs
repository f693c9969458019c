using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the recent values of named debug channels over time (the last MaxSamples of each), for a
/// graph of them.
/// </summary>
public static class DGrapher
{
    private const int MaxSamples = 600;
    private static readonly Dictionary<string, Queue<Vector2>> m_channels = new Dictionary<string, Queue<Vector2>>();

    /// <summary>
    /// Adds the value at the current time to the named channel.
    /// </summary>
    public static void Log(float value, string channel)
    {
        Queue<Vector2> samples;
        if (!m_channels.TryGetValue(channel, out samples))
        {
            samples = new Queue<Vector2>();
            m_channels.Add(channel, samples);
        }
        samples.Enqueue(new Vector2(Time.time, value));
        if (samples.Count > MaxSamples)
        {
            samples.Dequeue();
        }
    }
}
