using UnityEngine;

/// <summary>
/// An object that reacts when something crashes into it.
/// </summary>
public interface ICrashable
{
    void Crash(GameObject impactedObj);
}
