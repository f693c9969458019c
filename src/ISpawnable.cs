using UnityEngine;

/// <summary>
/// An object that something (a respawn point, a trigger) can put back into play.
/// </summary>
public interface ISpawnable
{
    void Spawn(GameObject causeObject);
}
