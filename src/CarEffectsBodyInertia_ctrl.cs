/*
 * Makes a car's body sway on a joint by shifting its joint anchors and center of mass sideways
 * while the car turns. Awake sets the anchors in both bodies and reads the ICarPhysics from
 * carTarget. Update reads the car's curve angle, picks a left, right or centered offset, and
 * starts a FadeRotAxis coroutine that eases currAnchorOffset toward it while Update keeps applying
 * the current value.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody), typeof(Joint))]
public class CarEffectsBodyInertia_ctrl : MonoBehaviour
{
    [Interface(typeof(ICarPhysics))]
    public MonoBehaviour carTarget;

    [Tooltip ("Use in order to cause diferent movements by inertia reaction. The movement will by proportional to the distance between Joint anchor and center of mass")]
	public Vector3 centerOfMass = new Vector3(0f, 0.8f, 0f);

	[Tooltip("When the curve angle of Car rise this angle the rotation axis (Joint anchor) will move to respective side offset for a more realistic reaction.[0.01f,180]")]
	public float angleCurveLimit = 1f;

	public float anchorSideOffset = 0.3f;

	public float anchorChangeSpeed = 1f;

	private float currAngleCurve;

	private Vector3 origAnchor;

	private Vector3 origConnectAnchor;

	private Vector3 OldDesiredAnchorOffset;

	private Vector3 currAnchorOffset;

	// To avoid casting
	private ICarPhysics m_carPhysics;

	private Rigidbody m_rigid;

	private Joint m_joint;

	private IEnumerator coroutFadeRotAxis;

	private void OnValidate()
	{
		this.angleCurveLimit = Mathf.Clamp(this.angleCurveLimit, 0.01f, 180f);
		this.anchorSideOffset = Mathf.Max(this.anchorSideOffset, 0f);
		this.anchorChangeSpeed = Mathf.Max(this.anchorChangeSpeed, 0.001f);
	}

	private void Awake()
	{
		this.m_rigid = base.GetComponent<Rigidbody>();
		this.m_joint = base.GetComponent<Joint>();
		this.m_rigid.centerOfMass = this.centerOfMass;
		// The connected anchor is computed once here and then moved by hand, so automatic
		// configuration has to be off.
		this.m_joint.autoConfigureConnectedAnchor = false;
		this.origAnchor = this.m_joint.anchor;
		Transform connectedTransform = this.m_joint.connectedBody.transform;
		// Maps the anchor into the connected body's space so both anchors start at the same world
		// point.
		this.origConnectAnchor = connectedTransform.InverseTransformPoint(base.transform.TransformPoint(this.m_joint.anchor));
		this.m_joint.connectedAnchor = this.origConnectAnchor;

        m_carPhysics = carTarget.GetComponent<ICarPhysics>();
	}

	private void Start ()
    {
	}

    private void Update()
    {
        // A limit of 180 or a zero offset turns the sway off; OnValidate keeps the values within
        // these ranges.
        if (this.angleCurveLimit >= 180f || this.anchorSideOffset <= 0f)
        {
            return;
        }
        this.currAngleCurve = m_carPhysics.moveCurveAngle;
        Vector3 desiredAnchorOffset;
        // An angle below minus the limit shifts the anchor to +X and one above the limit to -X: a
        // limit of 1 and an angle of -5 give +anchorSideOffset.
        if (this.currAngleCurve < -this.angleCurveLimit)
        {
            desiredAnchorOffset = new Vector3(this.anchorSideOffset, 0f, 0f);
        }
        else if (this.currAngleCurve > this.angleCurveLimit)
        {
            desiredAnchorOffset = new Vector3(-this.anchorSideOffset, 0f, 0f);
        }
        else
        {
            desiredAnchorOffset = new Vector3(0f, 0f, 0f);
        }
        // A fade starts only when the target side changes; a running fade is stopped, and the new
        // one starts from the current offset, so the body does not jump.
        if (desiredAnchorOffset != this.OldDesiredAnchorOffset)
        {
            this.OldDesiredAnchorOffset = desiredAnchorOffset;
            if (this.coroutFadeRotAxis != null)
            {
                base.StopCoroutine(this.coroutFadeRotAxis);
            }
            this.coroutFadeRotAxis = this.FadeRotAxis(this.currAnchorOffset, desiredAnchorOffset, this.anchorChangeSpeed);
            base.StartCoroutine(this.coroutFadeRotAxis);
        }
        // All three values take the same offset, so the pivot and the mass center move together.
        this.m_rigid.centerOfMass = this.centerOfMass + this.currAnchorOffset;
        this.m_joint.anchor = this.origAnchor + this.currAnchorOffset;
        this.m_joint.connectedAnchor = this.origConnectAnchor + this.currAnchorOffset;
    }

    private IEnumerator FadeRotAxis(Vector3 fromValue, Vector3 toValue, float speed)
	{
		float elapsedTime = 0f;
		float duration = 0f;
		float t = 0f;
		speed = Mathf.Max(speed, 0.0001f);
		// Duration is distance over speed: 0.3 at speed 1 takes 0.3 s, and the speed floor keeps
		// the divisor non-zero.
		duration = Vector3.Distance(fromValue, toValue) / speed;

		if (duration <= 0f)
		{
			this.currAnchorOffset = toValue;
			yield break;
		}

		// The loop runs about one frame past the duration, and the offset is then set exactly to
		// the target.
		while (elapsedTime <= duration + Time.deltaTime)
		{
			t = elapsedTime / duration;
			this.currAnchorOffset = Vector3.Lerp(fromValue, toValue, t);
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		this.currAnchorOffset = toValue;
		yield break;
	}
}
