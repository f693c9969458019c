/*
 * Places a chase camera around a car on each LateUpdate, using the car's horizontal velocity. The
 * angle between the direction of travel and the car's facing swings the camera sideways around the
 * target, and speed pushes it farther back. Start records the camera's offset in the reference
 * point's local space and detaches the camera; only after that do OnEnable calls reset the
 * position and restart velocity sampling. When filterVelocity is set, FilterVelocity runs on a
 * repeating timer and keeps a moving average, which RotationCalculation reads instead of the raw
 * rigidbody velocity. Shake drives two separate pivot transforms from a coroutine, layered on top
 * of the follow position.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CameraFollowCar : MonoBehaviour
{
    public Transform shakeYZPivot;
    public Transform shakeAnglePivot;
    public Transform referencePoint;
    public Vector3 lookAtOffset;
    public Rigidbody carRigid;

    /// <summary>
    /// Degrees of heading difference that are ignored before the camera starts swinging around the
    /// car.
    /// </summary>
    [SerializeField, Range(0, 20)]
    private float deadZoneForAroundTranslation;
    [SerializeField, Range(0, 80)]
    private float minAwaySpeed;

    /// <summary>
    /// Set at the end of Start. The first OnEnable runs before Start, when relativePos is not yet
    /// known, so OnEnable does nothing until this is true.
    /// </summary>
    private bool initialized = false;

    /// <summary>
    /// Camera position in referencePoint's local space, captured in Start; its y is reused as the
    /// camera height above the target.
    /// </summary>
    private Vector3 relativePos;

    /// <summary>
    /// Target camera position built by RotationCalculation and applied in LateUpdate; x and z are
    /// assigned directly, y is damped.
    /// </summary>
    private Vector3 followPosition;

    public bool isShake = false;
    private Coroutine shakeCoroutine;

    /// <summary>
    /// Horizontal distance to the target at Start, the radius used at or below minAwaySpeed.
    /// </summary>
    private float minRadius;
    private float currRadius;

    /// <summary>
    /// Signed swing demand: the heading angle divided by aroundTranslationRange and clamped, forced
    /// to 0 when the car is almost still.
    /// </summary>
    [Range(-1.5f, 1.5f)]
    private float normalAround; // from -1 to 1
    /// <summary>
    /// Smoothed swing actually applied, clamped to -1..1 in RotationCalculation; times
    /// aroundTranslationRange it is the yaw offset in degrees.
    /// </summary>
    [Range(-1.5f, 1.5f)]
    private float finalAround; // from -1.5 to 1.5
    private Vector3 yTranslation;

    private int lowPassIx;
    private Vector3 filteredVelocity;
    private float absAngleRotVelocity;
    private float smoothVelAngle;
    private Vector3 fixedVelocity;
    /// <summary>
    /// Speed with a sign, negative when the velocity points more than 90 degrees away from the
    /// car's forward.
    /// </summary>
    private float fixVelocitySign;

    /// <summary>
    /// Heading difference in degrees that maps to a full swing, and also the largest yaw offset.
    /// </summary>
    [Header("Around translation")]
    [SerializeField, Range(0, 120)]
    private float aroundTranslationRange = 50f;
    /// <summary>
    /// Height added for a given finalAround; with the default keys the camera drops 0.6 at a full
    /// swing either way and stays level when centred.
    /// </summary>
    [SerializeField]
    private AnimationCurve YvsAroundTransCurve = new AnimationCurve(new Keyframe(-1, -0.6f, 0, 0),
                                                                    new Keyframe(0, 0, 0, 0),
                                                                    new Keyframe(1, -0.6f, 0, 0));
    [Range(-1, 5)]
    private float smoothTime;
    private float smoothVelY;
    [Tooltip("Low values: Smooth and slow transaltion. High values: Hard and accure translation."), SerializeField, Range(0, 10)]
    private float aroundSmooth = 3;
    /// <summary>
    /// Maps normalAround to the swing target when moving forward; the tangent of 2 at zero makes
    /// small heading changes count more.
    /// </summary>
    private AnimationCurve aroundSensitivityCurve = new AnimationCurve(new Keyframe(-1, -1, 1, 1),
                                                                       new Keyframe(0, 0, 2, 2),
                                                                       new Keyframe(1, 1, 1, 1));
    /// <summary>
    /// Used instead when reversing; its keys reach only ±0.5, so the reverse swing target stays
    /// smaller than the forward one.
    /// </summary>
    private AnimationCurve aroundSensitivityBackCurve = new AnimationCurve(new Keyframe(-1, -0.5f, 0, 0.8f),
                                                                           new Keyframe(0, 0, 0.5f, 0.5f),
                                                                           new Keyframe(1, 0.5f, 0.8f, 0));

    /// <summary>
    /// SmoothDamp time for the swing by speed: 1.5 when stopped, easing to 0.3 at speed 5, so the
    /// camera settles slowly at low speed and follows quickly when moving.
    /// </summary>
    [SerializeField]
    private AnimationCurve smoothTimeByRigSpeed = new AnimationCurve(new Keyframe(0, 1.5f, 0, -0.5f), new Keyframe(5, 0.3f, -0.18f, 0));

    [Header("Away translation")]
    [SerializeField, Range(0, 10)]
    private float awayRange = 1.5f;
    [SerializeField, Range(1, 300)]
    private float maxAwaySpeed = 20;
    private AnimationCurve awayCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0),
                                                          new Keyframe(1, 1, 0, 0));
    [SerializeField, Range(0, 10)]
    private float ySmoothTime = 0.3f;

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

    [Header("Advanced setings")]
    public bool filterVelocity = true;
    [Tooltip("High values smooth and slow the camera movement"), Range(2, 40)]
    public int filterLevel = 10;

    private bool follow = true;
    /// <summary>
    /// Replaced in Start by a buffer of filterLevel samples.
    /// </summary>
    private Vector3[] lowPassBuffer = new Vector3[10];

    void Start()
    {
        lowPassBuffer = new Vector3[filterLevel];
        relativePos = referencePoint.InverseTransformPoint(transform.position);
        minRadius = new Vector2(relativePos.x, relativePos.z).magnitude;
        followPosition = transform.position;
        transform.parent = null;
        if (filterVelocity)
        {
            // Samples every 0.080/6 s, about 75 times a second, so with filterLevel 10 the average
            // spans about 0.13 s.
            InvokeRepeating("FilterVelocity", 0.1f, 0.080f / 6);
        }
        initialized = true;
    }

    private void OnEnable()
    {
        if (!initialized)
            return;
        transform.parent = null;
        // Snaps back behind the target so the camera does not sweep in from wherever it was when
        // disabled.
        RestartPosition();
        if (filterVelocity)
        {
            InvokeRepeating("FilterVelocity", 0.1f, 0.080f/6);
        }
    }

    private void OnDisable()
    {
        // Without this, each re-enable would add another FilterVelocity timer.
        CancelInvoke();
    }

    /// <summary>
    /// Runs after the car has moved this frame, then places the camera and aims it at the target
    /// plus lookAtOffset.
    /// </summary>
    void LateUpdate()
    {
        if (referencePoint == null)
            return;

        if (follow)
        {
            RotationCalculation();

            transform.position = followPosition;
            transform.LookAt(referencePoint.position + lookAtOffset);
        }
    }

    private void RotationCalculation()
    {
        Vector3 currVelocity;
        if (filterVelocity)
        {
            currVelocity = filteredVelocity;
        }
        else
        {
            currVelocity = new Vector3(carRigid.velocity.x, 0, carRigid.velocity.z);
        }
        float speed = currVelocity.magnitude;

        // Reversing check: the velocity is more than 90 degrees off the car's forward.
        if (Vector3.Angle(referencePoint.forward, currVelocity) > 90)
        {
            fixVelocitySign = -speed;
        }
        else
        {
            fixVelocitySign = currVelocity.magnitude;
        }

        // Forward flattened onto the ground plane so that car pitch does not tilt the swing.
        Vector3 forw = new Vector3(referencePoint.forward.x, 0, referencePoint.forward.z);
        Quaternion velRot;
        // A near-zero velocity has no direction for LookRotation, so the car's facing is used
        // instead, which gives an angle of 0.
        if (speed <= 0.0001f)
        {
            velRot = Quaternion.LookRotation(forw, Vector3.up);
        }
        else
        {
            velRot = Quaternion.LookRotation(currVelocity, Vector3.up);
        }
        Quaternion forwardRot = Quaternion.LookRotation(forw, Vector3.up);
        absAngleRotVelocity = Quaternion.Angle(velRot, forwardRot);
        // Example: with a 5 degree dead zone, travel 30 degrees right of forward gives 25, made
        // positive by local x, and with aroundTranslationRange 50 normalAround becomes 0.5.
        absAngleRotVelocity = Mathf.Max(absAngleRotVelocity - deadZoneForAroundTranslation, 0);
        Vector3 localVelocity = referencePoint.InverseTransformDirection(currVelocity);
        float rotAngle = absAngleRotVelocity * Mathf.Sign(localVelocity.x);

        // When reversing, the angle is measured from straight back, so backing up in a line still
        // gives a swing near 0.
        if (fixVelocitySign < 0)
        {
            rotAngle = (180 - absAngleRotVelocity) * Mathf.Sign(localVelocity.x);
        }
        normalAround = Mathf.Clamp(rotAngle / aroundTranslationRange, -1f, 1f); //-1 to 1
        if (speed <= 0.01f)
        {
            normalAround = 0;
        }

        // Smooth around rotation
        smoothTime = smoothTimeByRigSpeed.Evaluate(currVelocity.magnitude);
        // Forward and reverse use different curves but share smoothVelAngle, so switching
        // direction keeps the damping continuous.
        if (fixVelocitySign >= 0)
        {
            finalAround = Mathf.Clamp(Mathf.SmoothDamp(finalAround, aroundSensitivityCurve.Evaluate(normalAround), ref smoothVelAngle, smoothTime), -1, 1);
        }
        else
        {
            finalAround = Mathf.Clamp(Mathf.SmoothDamp(finalAround, aroundSensitivityBackCurve.Evaluate(normalAround), ref smoothVelAngle, smoothTime), -1, 1);
        }

        // Around positioning
        Vector3 relativePosFromRef = referencePoint.position + Vector3.up * relativePos.y;
        Quaternion rotOffset = Quaternion.Euler(0, finalAround * aroundTranslationRange, 0);
        // Away positioning
        float speedNorm = Mathf.Clamp01((speed - minAwaySpeed) / (maxAwaySpeed - minAwaySpeed));
        // Example: with minAwaySpeed 0, maxAwaySpeed 20 and speed 10, speedNorm is 0.5, the
        // default awayCurve returns 0.5, and with awayRange 1.5 the radius grows by 0.75.
        currRadius = minRadius + awayRange * awayCurve.Evaluate(speedNorm);
        // Steps back from the target along the flattened forward turned by rotOffset, so a swing
        // of 0 puts the camera directly behind.
        Vector3 newPosRel = relativePosFromRef - forwardRot * rotOffset * Vector3.forward * currRadius;
        // Final
        yTranslation = Vector3.up * YvsAroundTransCurve.Evaluate(finalAround);

        // Horizontal position is taken as is because the swing is already smoothed; only height is
        // damped, over ySmoothTime.
        followPosition.x = (newPosRel + yTranslation).x;
        followPosition.z = (newPosRel + yTranslation).z;
        followPosition.y = Mathf.SmoothDamp(followPosition.y, (newPosRel + yTranslation).y, ref smoothVelY, ySmoothTime);
    }

    public void Shake()
    {
        Shake(shakeYCurve, shakeZCurve, shakeAngleCurve, shakeDuration, shakeYAmplitude, shakeZAmplitude, shakeMaxAngle);
    }

    /// <summary>
    /// Overrides the duration and amplitudes but keeps the inspector curves.
    /// </summary>
    public void Shake(float duration, float shakeYAmplitude, float shakeZAmplitude, float shakeMaxAngle)
    {
        Shake(shakeYCurve, shakeZCurve, shakeAngleCurve, duration, shakeYAmplitude, shakeZAmplitude, shakeMaxAngle);
    }

    public void Shake(AnimationCurve shakeYCurve, AnimationCurve shakeZCurve, AnimationCurve shakeAngleCurve,
                      float duration, float shakeYAmplitude, float shakeZAmplitude, float shakeMaxAngle)
    {
        // A coroutine cannot start on an inactive object, and without both pivots there is nothing
        // to move.
        if (!gameObject.activeInHierarchy)
            return;
        if (shakeYZPivot == null || shakeAnglePivot == null)
            return;
        // Keeps the division elapsedTime / duration in the coroutine valid.
        if (duration <= 0f)
        {
            duration = 0.01f;
        }
        // A new shake replaces a running one instead of stacking on it.
        if (isShake && shakeCoroutine != null)
            StopCoroutine(shakeCoroutine);
        isShake = true;
        shakeCoroutine = StartCoroutine(ShakeCorutine(shakeYCurve, shakeZCurve, shakeAngleCurve, duration, shakeYAmplitude, shakeZAmplitude, shakeMaxAngle));
    }

    IEnumerator ShakeCorutine(AnimationCurve shakeYCurve, AnimationCurve shakeZCurve, AnimationCurve shakeAngleCurve,
                              float duration, float shakeYAmplitude, float shakeZAmplitude, float shakeMaxAngle)
    {
        float elapsedTime = 0;
        float t = 0;
        float zShake = 0;
        float yShake = 0;
        // Runs one frame past duration so t reaches or passes 1, where the default curves return
        // to 0 and leave the pivots at rest.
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

    public void FollowActive()
    {
        follow = true;
    }

    /// <summary>
    /// While following is off, LateUpdate leaves the camera and all smoothing state untouched.
    /// </summary>
    public void SetFollowActive(bool enabled)
    {
        follow = enabled;
    }

    /// <summary>
    /// Jumps straight to the stored offset from the target, bypassing the height damping.
    /// </summary>
    public void RestartPosition()
    {
        followPosition = referencePoint.position + relativePos;
        transform.position = followPosition;
    }

    public void SetPosition(Vector3 targetPos)
    {
        followPosition = targetPos + relativePos;
        transform.position = followPosition;
    }

    /// <summary>
    /// Ring-buffer moving average of horizontal velocity samples. Slots not yet written stay zero,
    /// so right after Start the average reads low until the buffer fills.
    /// </summary>
    private void FilterVelocity()
    {
        lowPassBuffer[lowPassIx] = new Vector3(carRigid.velocity.x, 0, carRigid.velocity.z);
        lowPassIx++;
        if (lowPassIx >= lowPassBuffer.Length)
        {
            lowPassIx = 0;
        }
        Vector3 sum = Vector3.zero;
        foreach (Vector3 point in lowPassBuffer)
        {
            sum += point;
        }
        filteredVelocity = sum / lowPassBuffer.Length;
    }
}
