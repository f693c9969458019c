using System;
using UnityEngine;

/// <summary>
/// An input component of a car (human or AI): it names its own type and component.
/// </summary>
public interface ICarController
{
    Type GetAttachedType();
    MonoBehaviour GetAttachedMonoBehaviour();
}
