/*
 * Turns the object steadily about the world axes at rotSpeedX, rotSpeedY and rotSpeedZ degrees per
 * second.
 */
using UnityEngine;

public class VFX_RotateToCenter : MonoBehaviour
{
    public float currentAngle;
    public float rotSpeedX;
    public float rotSpeedY = 10f;
    public float rotSpeedZ;

    void Update () 
    {
        Quaternion rotation = Quaternion.Euler(rotSpeedX * Time.deltaTime, rotSpeedY * Time.deltaTime, rotSpeedZ * Time.deltaTime);
        // Multiplying on the left applies the step in world space; the default rotSpeedY of 10
        // gives 10 degrees per second about world Y.
        transform.rotation = rotation * transform.rotation;
    }
}
