/*
 * Draws a yellow sphere of radius radio at this object's position while it is selected in the
 * editor.
 */
using UnityEngine;

public class DrawGizmos_Util : MonoBehaviour
{    
    public float radio;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, radio);
    }
}
