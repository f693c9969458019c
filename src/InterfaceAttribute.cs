using System;
using UnityEngine;

/// <summary>
/// Marks a MonoBehaviour field that must hold a component implementing the given interface.
/// </summary>
public class InterfaceAttribute : PropertyAttribute
{
    public readonly Type type;

    public InterfaceAttribute(Type type)
    {
        this.type = type;
    }
}
