using System;
using UnityEngine;

/// <summary>
/// The base of the component that makes a race's result when the race ends and saves it, then
/// calls back with whether it was saved.
/// </summary>
public abstract class ResultsMaker_ctrl : MonoBehaviour
{
    #region Methods
    public abstract void CreateAndSaveResults(Action<bool> onResultsSaved);
    #endregion
}
