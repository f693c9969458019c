using UnityEngine;

/// <summary>
/// A sprite that always faces the camera rendering it, like UICanvasBillboard_view does for world
/// canvases; the camera is shared by every billboard and falls back to Camera.main.
/// </summary>
public class SpriteBillboard_view : MonoBehaviour
{
    private static Camera m_targetCamera;

    public static Camera targetCamera
    {
        get
        {
            if (m_targetCamera == null)
            {
                m_targetCamera = Camera.main;
            }
            return m_targetCamera;
        }
        set
        {
            m_targetCamera = value;
        }
    }

    void LateUpdate()
    {
        if (targetCamera != null)
        {
            transform.rotation = targetCamera.transform.rotation;
        }
    }
}
