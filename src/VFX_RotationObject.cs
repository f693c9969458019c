/*
 * Orbits this object around a target in the target's local horizontal plane, facing outward along
 * the orbit radius. Awake deactivates the object, so it moves only after something activates it,
 * as VFX_SuperShieldFragment.PlayVFX does.
 */
using UnityEngine;

public class VFX_RotationObject : MonoBehaviour {

    public Transform target;
    public float angleOffset;
    public float currentRot;
    public float rotSpeed = 10f;
    public float rotRadius = 1f;
    public Vector3 forwardVec = new Vector3(0f, 0f, 1f);

    private void Awake() {
        gameObject.SetActive(false);
    }

    private void Update() {
        currentRot += rotSpeed * Time.deltaTime;
        // Wraps the angle to 0 up to 360, so it never grows without bound; 365 becomes 5.
        currentRot = Mathf.Repeat(currentRot, 360f);
        // angleOffset sets the start angle around Y, so fragments with different offsets sit
        // spaced around the same circle.
        Vector3 localOffset = Quaternion.Euler(0f, angleOffset, 0f) * forwardVec * rotRadius;
        Vector3 worldOffset = target.rotation * (Quaternion.Euler(0f, currentRot, 0f) * localOffset);
        transform.position = target.position + worldOffset;
        // Looks along the outward offset using the target's up, so the object faces away from the
        // centre.
        transform.rotation = Quaternion.LookRotation(worldOffset, target.up);
    }
}
