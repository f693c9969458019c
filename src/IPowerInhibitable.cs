using UnityEngine;

/// <summary>
/// A launched power that a shield can stop: it tells whose it is and stops itself when inhibited.
/// </summary>
public interface IPowerInhibitable
{
    GameObject gameObject { get; }
    GameObject GetObjOwner();
    void Inhibit();
}
