using UnityEngine;

/// <summary>
/// The root of a car's look (body and driver character), a prefab that the car builder puts into
/// a functional car.
/// </summary>
public class CarSkin_model : MonoBehaviour
{
}
