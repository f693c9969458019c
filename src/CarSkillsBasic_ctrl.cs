using System;
using UnityEngine;

/// <summary>
/// A car's basic skills: the nitro, which tells listeners (the AI) when it starts and ends.
/// </summary>
public class CarSkillsBasic_ctrl : MonoBehaviour
{
    #region Events
    public Action onStartNitro;
    public Action onFinishNitro;
    #endregion
}
