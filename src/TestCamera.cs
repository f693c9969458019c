/*
 * Each frame, projects the 3D object's world position through the camera to screen coordinates and
 * moves the UI rect to that point.
 */
using UnityEngine;

public class TestCamera : MonoBehaviour {

    public RectTransform imageRef;
    public Camera cam;
    public GameObject obj3D;
    public Vector3 pos;

    private void Start() {

    }

    private void Update() {
        pos = cam.WorldToScreenPoint(obj3D.transform.position);
        imageRef.anchoredPosition = new Vector2(pos.x, pos.y);
    }
}
