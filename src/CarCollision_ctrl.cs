using System;
using UnityEngine;

public class CarCollision_ctrl : MonoBehaviour
{
    [SerializeField]
    private LayerMask m_detectableLayers;
    public Action<Collision> onCarCollision;

    /// <summary>
    /// Called by unity when attached GameObject start to collide with another some collider
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        // Only collisions with layers in m_detectableLayers are reported.
        if (!LorbeNix.DMask.CheckMask(collision.collider.gameObject.layer, this.m_detectableLayers.value))
        {
            return;
        }
        if (this.onCarCollision != null)
        {
            this.onCarCollision(collision);
        }
    }
}
