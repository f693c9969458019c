/*
 * Zooms the attached camera with a two-finger pinch, changing orthographic size or field of view
 * by how much the distance between the fingers shrank since the last frame.
 */
using UnityEngine;

public class PinchZoom_ctrl : MonoBehaviour
{
    private Camera cam;

    public float minFieldOfView = 50f;
    public float maxFieldOfView = 60f;

    public float perspectiveZoomSpeed = 0.5f;
    public float orthoZoomSpeed = 0.5f;

    void Awake () {
        cam = GetComponent<Camera> ();
    }

    void Start ()
    {
        Input.multiTouchEnabled = true;
    }

    void Update ()
    {
        if (Input.touchCount == 2)
        {
            Touch l_touchZero = Input.GetTouch (0);
            Touch l_touchOne = Input.GetTouch (1);

            Vector2 l_touchZeroPrevPos = l_touchZero.position - l_touchZero.deltaPosition;
            Vector2 l_touchOnePrevPos = l_touchOne.position - l_touchOne.deltaPosition;

            float prevTouchDeltaMag = (l_touchZeroPrevPos - l_touchOnePrevPos).magnitude;
            float touchDeltaMag = (l_touchZero.position - l_touchOne.position).magnitude;

            // Fingers moving together give a positive value and zoom out. For example, 200 to 180
            // pixels gives 20, which times 0.5 adds 10 degrees before the clamp to 50–60.
            float deltaMagDiff = prevTouchDeltaMag - touchDeltaMag;

            if (cam.orthographic)
            {
                cam.orthographicSize += deltaMagDiff * orthoZoomSpeed;

                // Orthographic size only has a lower bound of 0.1.
                cam.orthographicSize = Mathf.Max (cam.orthographicSize, 0.1f);
            }
            else
            {
                cam.fieldOfView += deltaMagDiff * perspectiveZoomSpeed;

                cam.fieldOfView = Mathf.Clamp (cam.fieldOfView, minFieldOfView, maxFieldOfView);
            }
        }
    }
}
