/*
 * Drives a car's cosmetic effects from an ICarPhysics source. Update handles the engine body
 * shake, the wheelie tilt and the engine audio, and FixedUpdate handles per-wheel smoke, skid
 * trails and skid audio. InitCarBasicEffects stores that source and spawns one smoke prefab per
 * wheel, and both updates read m_iCarPhysics, so it has to run first. OnEnable records the graphic
 * body's rest pose, which shake and tilt are offset from each frame.
 */
using System;
using UnityEngine;
using BWGameUtilities;

public class CarEffectsBasic_ctrl : MonoBehaviour
{
	[Header("Engine Anim")]

	public bool enableEngineShake;

	public AnimationCurve engineShakeAmplitudeBySpeed;
	public float engineShakeFrequency = 5f;


	[Header("Engine Audio")]

	public AnimationCurve enginePitchByAccel;
	public Audio_smodel engineStartAudio;
	public Audio_smodel engineOffAudio;
	public Audio_smodel engineMarchAudio;
	public Audio_smodel engineStopAudio;

	public AudioSource engineMarch;

	public AudioSource engineStop;

	public AudioSource oneShotAudios;

	[Header("Car Inertia")]

	public AnimationCurve wheelieAngleByAccel;

	public Transform graphicBody;

	[Header("Skidmarks")]

	public Audio_smodel skidAudio;
	public AudioSource skidAudioS;

	public Transform effectsParent;

	public GameObject smokePrefab;
	private ParticleSystem[] smokeEffect;
	private bool useParcleDynamics;

	public float trailTime = 0.5f;

	/// <summary>
	/// One trail per wheel, indexed like the physics wheels; it needs at least wheelCount entries.
	/// </summary>
	public TrailRenderer[] trails;

	private float currTimeSlip;

	private ParticleDynamics_ctrl[] smokeEffectDyc;

	private float currTimeAccel;

	/// <summary>
	/// Rest local pose of graphicBody; effects are applied relative to it each frame instead of
	/// accumulating.
	/// </summary>
	private LorbeNix.DVirtualTransform refTranf;
	private float currWheelieXRotSpeed;
	private float currWheelieXRot;

	[SerializeField, ReadOnly]
	private bool m_isInitialized;

	private ICarPhysics m_iCarPhysics;

	private void OnEnable()
	{
		this.refTranf = new LorbeNix.DVirtualTransform(this.graphicBody.localPosition, this.graphicBody.localRotation);
	}

	private void InitCarBasicEffects (ICarPhysics carPhysics)
    {
        m_iCarPhysics = carPhysics;
		// A repeated call only swaps the physics source; smoke objects are created once.
		if (m_isInitialized)
		{
			return;
		}
		smokeEffect = new ParticleSystem[carPhysics.wheelCount];
		smokeEffectDyc = new ParticleDynamics_ctrl[ carPhysics.wheelCount];
		for (int i = 0; i < carPhysics.wheelCount; i++)
		{
			// Effects sit 0.2 above the wheel's base point along the wheel's up.
			Vector3 effectPos = carPhysics.GetWheel(i).basePoint + carPhysics.GetWheel(i).wUp * 0.2f;
			trails[i].transform.position = effectPos;
			GameObject smoke = UnityEngine.Object.Instantiate(this.smokePrefab);
			// Whether the prefab carries ParticleDynamics_ctrl decides, for all wheels, if smoke
			// is scaled by slip continuously or just toggled on strong slip.
			useParcleDynamics = (this.smokePrefab.GetComponentInChildren<ParticleDynamics_ctrl>() != null);
			if (this.useParcleDynamics)
			{
				smokeEffectDyc[i] = smoke.GetComponentInChildren<ParticleDynamics_ctrl>();
			}
			smoke.transform.parent = this.effectsParent;
			smoke.transform.position = effectPos;
			// Smoke faces backward from the wheel's forward.
			smoke.transform.rotation = Quaternion.LookRotation(-carPhysics.GetWheel(i).wForward, carPhysics.GetWheel(i).wUp);
			smokeEffect[i] = smoke.GetComponent<ParticleSystem>();
		}
		m_isInitialized = true;
	}

	private void Update()
	{
        if (this.enableEngineShake)
        {
            if (m_iCarPhysics.isDriveEnable)
            {
                // Example: a curve value of 0.02 at this speed gives 0.01, and the body bobs along
                // its up by up to 0.01 at engineShakeFrequency cycles per second.
                float shakeAmplitude = this.engineShakeAmplitudeBySpeed.Evaluate(Mathf.Abs(m_iCarPhysics.desiredSpeedKmh)) * 0.5f;
                float shakeOffset = shakeAmplitude * Mathf.Sin(Time.time * 2f * 3.14159274f * this.engineShakeFrequency);
                this.graphicBody.localPosition = this.refTranf.position + this.refTranf.up * shakeOffset;
                float targetWheelieAngle = 0f;
                // The body tilts only with at least three wheels grounded; otherwise it eases back
                // to level.
                if (m_iCarPhysics.groundedWheels >= 3)
                {
                    targetWheelieAngle = this.wheelieAngleByAccel.Evaluate(m_iCarPhysics.accelerationMs2);
                }
                // SmoothDampAngle eases the tilt over about 0.2 s, capped at 360 degrees per
                // second.
                this.currWheelieXRot = Mathf.SmoothDampAngle(this.currWheelieXRot, targetWheelieAngle, ref this.currWheelieXRotSpeed, 0.2f, 360f);
                this.graphicBody.localRotation = this.refTranf.rotation * Quaternion.Euler(this.currWheelieXRot, 0f, 0f);
                // Above 0.2 km/h of desired speed the running loop plays and the stop sound halts;
                // at or below it, the reverse.
                if (Mathf.Abs(m_iCarPhysics.desiredSpeedKmh) > 0.2f)
                {
                    this.currTimeAccel += Time.deltaTime;
                    if (this.engineMarch != null && !this.engineMarch.isPlaying)
                    {
                        this.engineMarch.Play();
                    }
                    if (this.engineStop != null && this.engineStop.isPlaying)
                    {
                        this.engineStop.Stop();
                    }
                    if (this.engineMarch != null)
                    {
                        // Pitch follows speed as a fraction of top speed: 50 of 100 km/h evaluates
                        // the curve at 0.5.
                        this.engineMarch.pitch = this.enginePitchByAccel.Evaluate(m_iCarPhysics.speedKmh / m_iCarPhysics.maxForwardSpeedKmh);
                    }
                }
                else
                {
                    this.currTimeAccel = 0f;
                    if (this.engineMarch != null && this.engineMarch.isPlaying)
                    {
                        this.engineMarch.Stop();
                    }
                    if (this.engineStop != null && !this.engineStop.isPlaying)
                    {
                        this.engineStop.Play();
                    }
                }
            }
            else
            {
                // With driving disabled, both engine sounds are silenced.
                if (this.engineStop != null && this.engineStop.isPlaying)
                {
                    this.engineStop.Stop();
                }
                if (this.engineMarch != null && this.engineMarch.isPlaying)
                {
                    this.engineMarch.Stop();
                }
            }
        }
    }

	private void FixedUpdate()
	{
        for (int i = 0; i < m_iCarPhysics.wheelCount; i++)
		{
			// With particle dynamics, smoke plays whenever the wheel is grounded, and its size and
			// emission rate follow slip.
			if (this.useParcleDynamics)
			{
				if (m_iCarPhysics.GetWheel(i).wCollid.isGrounded)
				{
					if (!this.smokeEffect[i].isPlaying)
					{
						this.smokeEffect[i].Play();
					}
					this.smokeEffectDyc[i].startSizeModuler = m_iCarPhysics.GetWheel(i).slip;
					this.smokeEffectDyc[i].emissionRateModuler = m_iCarPhysics.GetWheel(i).slip;
				}
				else if (this.smokeEffect[i].isPlaying)
				{
					this.smokeEffect[i].Stop();
				}
			}
            // Slip of 5 or more on a grounded wheel counts as skidding: the trail gets its time
            // and draws, while a time of 0 hides it.
            if (m_iCarPhysics.GetWheel(i).wCollid.isGrounded && m_iCarPhysics.GetWheel(i).slip >= 5f)
            {
                this.trails[i].time = this.trailTime;
                if (!this.useParcleDynamics && !this.smokeEffect[i].isPlaying)
                {
                    this.smokeEffect[i].Play();
                }
                // The one skid source is shared by every wheel, so within a step the last wheel's
                // state decides whether it ends up playing.
                if (this.skidAudioS != null && !this.skidAudioS.isPlaying)
				{
					this.skidAudioS.Play();
				}
			}
			else
			{
				if (!this.useParcleDynamics && this.smokeEffect[i].isPlaying)
				{
					this.smokeEffect[i].Stop();
				}
				this.trails[i].time = 0f;
				if (this.skidAudioS != null && this.skidAudioS.isPlaying)
				{
					this.skidAudioS.Stop();
				}
			}
		}
	}

	public void PlayStartupCarEffects()
	{
		// Both one-shot methods do nothing without oneShotAudios; turning off first stops whatever
		// that source was playing.
		if (this.oneShotAudios)
		{
			this.engineStartAudio.PlayOneShot(this.oneShotAudios);
		}
	}

	public void PlayTurnoffCarEffects()
	{
		if (this.oneShotAudios)
		{
			this.oneShotAudios.Stop();
			this.engineOffAudio.PlayOneShot(this.oneShotAudios);
		}
	}
}
