/*
 * Moves the Transform assigned in its public field across the XZ plane, driven by the Horizontal
 * and Vertical axes at speed units per second.
 */
using UnityEngine;

public class Test_Movement : MonoBehaviour {

    public Transform transform;
    public float speed = 1f;

    private void Start() {

    }

    private void Update() {
        transform.position += new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical")) * speed * Time.deltaTime;
    }
}
