using UnityEngine;

/// <summary>
/// A data asset with the complete design of a track (its parts and graphics scenes), as the
/// tutorial builder holds it.
/// </summary>
public class TrackDesignComplete_scrObj : ScriptableObject
{
}
