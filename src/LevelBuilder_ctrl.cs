using System;
using UnityEngine;

/// <summary>
/// The base of a level's builder: builds the level (track, racers, HUD, level master) when the
/// scene starts, and tells when the build is complete or has failed.
/// </summary>
public abstract class LevelBuilder_ctrl : MonoBehaviour
{
    #region Types
    /// <summary>
    /// Where the player starts on the grid.
    /// </summary>
    public enum GridPosition
    {
        First,
        Middle,
        Last
    }
    #endregion

    #region Variables
    [Header("Builder")]
    [SerializeField] private bool m_buildOnStart = true;

    /// <summary>
    /// Raised once the whole level is built.
    /// </summary>
    public Action onBuildComplete;

    /// <summary>
    /// Raised with the reason when the build stops without completing.
    /// </summary>
    public Action<string> onBuildFails;
    #endregion

    #region Properties
    public abstract bool isBuildComplete { get; }
    #endregion

    #region Unity API
    private void Start()
    {
        if (m_buildOnStart)
            BuildLevel();
    }
    #endregion

    #region Methods
    public abstract void BuildLevel();

    public abstract void CancelBuild();
    #endregion
}
