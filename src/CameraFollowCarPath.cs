/*
 * Follows a car with the camera held at a fixed offset that is turned by the road path's rotation
 * rather than the car's own, eased toward that spot with SmoothDamp on each LateUpdate and aimed
 * at the target. Start captures the offset in referencePoint's local space and detaches the
 * camera; OnEnable snaps it into place only after Start has run. The rotation comes from
 * targetCarPos: either the rotation at its current path point or, when m_pathRotDistanceOffset is
 * nonzero, the path rotation at fromStartMeters plus that offset. Shake animates two pivots with a
 * coroutine, and StartFollow blends shakeYZPivot from another pivot back to this camera over one
 * second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraFollowCarPath : MonoBehaviour
{
    public Transform shakeYZPivot;
    public Transform shakeAnglePivot;

    [Header("Target")]
    public Transform referencePoint;
    public Vector3 lookAtOffset;
    public Rigidbody carRigid;
    public PositionOverPath_model targetCarPos;

    /// <summary>
    /// Shift along the path used when sampling rotation; 0 uses the car's current path point.
    /// </summary>
    [SerializeField]
    private float m_pathRotDistanceOffset;

    /// <summary>
    /// Guards OnEnable the same way: the first OnEnable runs before Start has captured the offset.
    /// </summary>
    private bool m_initialized = false;

    /// <summary>
    /// Offset in referencePoint's local space from Start, reapplied each frame using the path
    /// rotation.
    /// </summary>
    private Vector3 m_relativePos;

    private Vector3 m_followPosition;
    [Header("Follow translation")]
    [SerializeField]
    private float m_followSmoothTime = 0.5f;
    private Vector3 m_followSmoothVelocity;

    public bool isShake = false;
    private Coroutine m_shakeCoroutine;

    [Header("Shake position")]
    [SerializeField]
    private AnimationCurve shakeZCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.182f, 0.9f, 0, 0), new Keyframe(0.650f, -0.46f, 0, 0), new Keyframe(1, 0, 0, 0));
    [SerializeField]
    private float shakeZAmplitude = 0.4f;
    [SerializeField]
    private AnimationCurve shakeYCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.182f, 0.9f, 0, 0), new Keyframe(0.650f, -0.46f, 0, 0), new Keyframe(1, 0, 0, 0));
    [SerializeField]
    private float shakeYAmplitude = 0.4f;
    [Header("Shake angle")]
    [SerializeField]
    private AnimationCurve shakeAngleCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.182f, -0.9f, 0, 0), new Keyframe(0.4f, 0.4f, 0, 0), new Keyframe(0.750f, -0.25f, 0, 0), new Keyframe(1, 0, 0, 0));
    [SerializeField]
    private float shakeMaxAngle = 30f;
    [SerializeField, Space(10)]
    private float shakeDuration = 0.2f;

    private bool m_follow = true;

    /// <summary>
    /// Pose the next StartFollow blends from, set by SetOtherPosition.
    /// </summary>
    public Transform otherPivot;
    /// <summary>
    /// Kept so that a new StartFollow can stop a fade that is still running.
    /// </summary>
    private IEnumerator c_cameraFadeCorout;

    void Start()
    {
        m_relativePos = referencePoint.InverseTransformPoint(transform.position);
        m_followPosition = transform.position;
        transform.parent = null;
        m_initialized = true;
    }

    private void OnEnable()
    {
        if (!m_initialized)
            return;
        transform.parent = null;
        RestartPosition();
    }

    private void OnDisable()
    {
        CancelInvoke();
    }

    void LateUpdate()
    {
        if (referencePoint == null)
            return;

        if (m_follow)
        {
            RotationCalculation();

            transform.position = m_followPosition;
            transform.LookAt(referencePoint.position + lookAtOffset);
        }
    }

    private void RotationCalculation()
    {
        Quaternion currRot = targetCarPos.pointOverPath.rotation;
        if (m_pathRotDistanceOffset != 0)
        {
            currRot = targetCarPos.roadPath.mainPath.GetRotationByDistance(targetCarPos.fromStartMeters + m_pathRotDistanceOffset);
        }

        // Turning the offset by the path rotation keeps the camera aligned with the road as it
        // curves, even when the car body yaws.
        Vector3 currPos = referencePoint.position + currRot * m_relativePos;
        m_followPosition = Vector3.SmoothDamp(m_followPosition, currPos, ref m_followSmoothVelocity, m_followSmoothTime);
    }

    public void FollowActive()
    {
        m_follow = true;
    }

    public void SetFollowActive(bool enabled)
    {
        m_follow = enabled;
    }

    public void RestartPosition()
    {
        // Same rotation choice as RotationCalculation, applied at once without smoothing.
        Quaternion currRot = m_pathRotDistanceOffset != 0
            ? targetCarPos.roadPath.mainPath.GetRotationByDistance(targetCarPos.fromStartMeters + m_pathRotDistanceOffset)
            : targetCarPos.pointOverPath.rotation;
        m_followPosition = referencePoint.position + currRot * m_relativePos;
        transform.position = m_followPosition;
    }

    public void SetPosition(Vector3 targetPos)
    {
        // Adds the offset without rotation and skips smoothing; the next LateUpdate eases back
        // toward the path-based spot.
        m_followPosition = targetPos + m_relativePos;
        transform.position = m_followPosition;
    }

    public void Shake()
    {
        Shake(shakeYCurve, shakeZCurve, shakeAngleCurve, shakeDuration, shakeYAmplitude, shakeZAmplitude, shakeMaxAngle);
    }

    public void Shake(float duration, float shakeYAmplitude, float shakeZAmplitude, float shakeMaxAngle)
    {
        Shake(shakeYCurve, shakeZCurve, shakeAngleCurve, duration, shakeYAmplitude, shakeZAmplitude, shakeMaxAngle);
    }

    public void Shake(AnimationCurve shakeYCurve, AnimationCurve shakeZCurve, AnimationCurve shakeAngleCurve,
                      float duration, float shakeYAmplitude, float shakeZAmplitude, float shakeMaxAngle)
    {
        // A coroutine cannot start on an inactive object, and a missing pivot leaves nothing to
        // animate.
        if (!gameObject.activeInHierarchy)
            return;
        if (shakeYZPivot == null || shakeAnglePivot == null)
            return;
        // Keeps the division by duration in the coroutine valid.
        if (duration <= 0f)
        {
            duration = 0.01f;
        }
        if (isShake && m_shakeCoroutine != null)
            StopCoroutine(m_shakeCoroutine);
        isShake = true;
        m_shakeCoroutine = StartCoroutine(ShakeCorutine(shakeYCurve, shakeZCurve, shakeAngleCurve, duration, shakeYAmplitude, shakeZAmplitude, shakeMaxAngle));
    }

    IEnumerator ShakeCorutine(AnimationCurve shakeYCurve, AnimationCurve shakeZCurve, AnimationCurve shakeAngleCurve,
                              float duration, float shakeYAmplitude, float shakeZAmplitude, float shakeMaxAngle)
    {
        float elapsedTime = 0;
        float t = 0;
        float zShake = 0;
        float yShake = 0;
        // One extra frame lets t reach or pass 1, where the default curves return to 0.
        while (elapsedTime <= duration + Time.deltaTime)
        {
            t = elapsedTime / duration;
            zShake = shakeZAmplitude * shakeZCurve.Evaluate(t);
            yShake = shakeYAmplitude * shakeYCurve.Evaluate(t);
            shakeYZPivot.localPosition = new Vector3(0, yShake, zShake);
            shakeAnglePivot.localRotation = Quaternion.Euler(0, 0, shakeMaxAngle * shakeAngleCurve.Evaluate(t));

            elapsedTime += Time.deltaTime;
            yield return null;
        }
        isShake = false;
    }

    /// <summary>
    /// Snaps shakeYZPivot to another transform's pose and remembers that transform as the starting
    /// point of the next fade.
    /// </summary>
    public void SetOtherPosition(Transform otherPivot)
    {
        this.otherPivot = otherPivot;
        shakeYZPivot.position = otherPivot.position;
        shakeYZPivot.rotation = otherPivot.rotation;
    }
    public void StartFollow()
    {
        // With no other pivot set, the fade runs from this camera to itself, so the pivot simply
        // takes the camera's pose.
        if (otherPivot == null)
        {
            otherPivot = transform;
        }
        if (c_cameraFadeCorout != null)
        {
            StopCoroutine(c_cameraFadeCorout);
        }
        c_cameraFadeCorout = CameraFade(otherPivot, transform, 1f);
        StartCoroutine(c_cameraFadeCorout);
    }

    /// <summary>
    /// Both transforms are read on every frame, so moving endpoints are tracked. Vector3.Lerp and
    /// Quaternion.Lerp clamp t to 0..1, and the final lines set the exact destination pose.
    /// </summary>
    IEnumerator CameraFade(Transform from, Transform to, float duration)
    {
        float elapsedTime = 0;
        float t = 0;
        while (elapsedTime <= duration + Time.deltaTime)
        {
            t = elapsedTime / duration;
            shakeYZPivot.position = Vector3.Lerp(from.position, to.position, t);
            shakeYZPivot.rotation = Quaternion.Lerp(from.rotation, to.rotation, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        shakeYZPivot.position = to.position;
        shakeYZPivot.rotation = to.rotation;
    }
}
