/*
 * Turns a world-space canvas to face the camera each frame and hides it when the camera is nearer
 * than visibleAtDistanceMin or farther than visibleAtDistance. The camera is a static shared by
 * every instance: an assigned m_globalTargetCamera overwrites it in Awake, otherwise Camera.main
 * is looked up on first use. Update assigns that camera to the canvas, runs the distance check,
 * and rotates the canvas only while it is visible.
 */
using UnityEngine;

/// <summary>
/// DO NOT USE THIS IF YOU ARE ALREADY USING A BILLBOARD SCRIPT
/// </summary>
public class UICanvasBillboard_view : MonoBehaviour {
    public bool rotateOnlyYAxis;
    public bool inverseForward;

	[SerializeField]
	[Tooltip("If is not assigned MainCamera tag will be used")]
	private Camera m_globalTargetCamera;

	private bool isVisible;

    //SmallerThan minVisibilityDistance will hide the canvas (we want to hide it when the plattform's canvas are near the player)
    public float visibleAtDistanceMin = .5f;
    public float visibleAtDistance = 80;

	private Canvas m_canvas;

    /// <summary>
    /// Static, so the last instance to set it decides the camera for all billboards.
    /// </summary>
    private static Camera m_targetCamera;

    //PROPERTIES
    public static Camera targetCamera {
        get {
            if (m_targetCamera == null) {
                m_targetCamera = Camera.main;
            }
            return m_targetCamera;
        }
		set {
			m_targetCamera = value;
		}
    }
    public Canvas canvas {
        get {
            if (m_canvas == null) {
                m_canvas = GetComponent<Canvas>();
            }
            return m_canvas;
        }
    }

    void OnValidate()
    {
        // Keeps the near limit at least 0.1 below the far limit, so a visible band of distances
        // remains.
        visibleAtDistanceMin = Mathf.Min(visibleAtDistance - 0.1f, visibleAtDistanceMin);
		if(!Application.isPlaying)
			targetCamera = m_globalTargetCamera;
    }

    void Reset()
    {
    }

    void Awake()
    {
        m_canvas = GetComponent<Canvas>();
        if (m_globalTargetCamera != null)
            targetCamera = m_globalTargetCamera;
        m_canvas.worldCamera = m_targetCamera;
    }

    void CheckVisible()
    {
		// Squared distance avoids a square root; both limits are squared below to match.
		float distance = (targetCamera.transform.position - transform.position).sqrMagnitude;

        isVisible = (distance <= visibleAtDistance * visibleAtDistance && distance > visibleAtDistanceMin * visibleAtDistanceMin);

		m_canvas.enabled = isVisible;
    }

    void Update()
    {
        if (Application.isPlaying && targetCamera != null) {
			m_canvas.worldCamera = m_targetCamera;
			CheckVisible();
            if (!isVisible) return;

            float inverse = 1;
            if (inverseForward) {
                inverse = -1;
            }
            if (rotateOnlyYAxis) {
                // Projects the camera's forward onto the horizontal plane so the canvas only turns
                // about the vertical axis; inverseForward flips which way it faces.
                transform.LookAt(transform.position + Vector3.ProjectOnPlane(targetCamera.transform.rotation * (Vector3.forward * inverse), Vector3.up), Vector3.up);
            }
            else {
                // Uses the camera's full orientation, including roll, so the canvas stays parallel
                // to the view plane.
                transform.LookAt(transform.position + targetCamera.transform.rotation * (Vector3.forward * inverse), targetCamera.transform.rotation * Vector3.up);
            }
        }
    }
}
