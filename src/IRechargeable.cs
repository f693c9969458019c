using UnityEngine;

/// <summary>
/// Something that takes energy from the track's energy pick-ups: the car's power launcher.
/// (Only the members that its callers use.)
/// </summary>
public interface IRechargeable
{
    MonoBehaviour monoBehaviour { get; }
    void AddEnergy(float energy);
}
