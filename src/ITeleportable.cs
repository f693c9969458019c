using UnityEngine;

/// <summary>
/// An object that can be moved at once to a place, its velocity kept or reset.
/// </summary>
public interface ITeleportable
{
    void Teleport(Vector3 position, Quaternion rotation, bool resetVelocity);
}
