using UnityEngine;

/// <summary>
/// Base of the components that show the damage a car takes (a stun's spin, ...).
/// </summary>
public abstract class CarDamage_ctrl : MonoBehaviour
{
}
