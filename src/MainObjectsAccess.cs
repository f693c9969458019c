using UnityEngine;

/// <summary>
/// The marker on an object's main collider that leads to its main components (a car, a power
/// projectile): callers reach them with GetComponentOptim. (Only what the race's files use; the
/// power-up work may add more.)
/// </summary>
public class MainObjectsAccess : MonoBehaviour
{
}
