using UnityEngine;

/// <summary>
/// Something that takes energy from the energy pick-ups (the car's power launcher).
/// </summary>
public interface IRechargeable
{
    MonoBehaviour monoBehaviour { get; }
    void AddEnergy(float energy);
}
