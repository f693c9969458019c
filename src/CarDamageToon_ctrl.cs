/*
 * Spins a car in place as a stun. Stun makes the car kinematic through CarMove_ctrl, Update
 * rotates it about its own up axis while stunned, and a delayed Invoke ends the stun and restores
 * physics.
 */
using System.Collections;
using UnityEngine;

public class CarDamageToon_ctrl : CarDamage_ctrl
{
	[SerializeField]
	private bool m_isInGhostState;

	private bool m_stuning;

	private float m_stunTime;

	private float m_spinsCount;

    private CarMove_ctrl m_carMove;

	public bool isInGhostState
	{
		get
		{
			return this.m_isInGhostState;
		}
	}

    private void Start ()
    {
        this.m_carMove = GetComponent<CarMove_ctrl>();
    }

	private void Update()
	{
		if (this.m_stuning)
		{
			 // The spins are spread over the stun time: 2 spins in 1 s turn 720 degrees per
			 // second.
			 base.transform.Rotate(new Vector3(0f, Time.deltaTime * (this.m_spinsCount * 360f / this.m_stunTime), 0f), Space.Self);
		}
	}

	public void Stun(float stunTime, float spinsCount, bool activeGhostState)
	{
		// Ghost state and non-positive times skip the stun entirely.
		if (this.m_isInGhostState)
		{
			return;
		}
		if (stunTime <= 0f)
		{
			return;
		}
	    this.m_spinsCount = spinsCount;
		this.m_stunTime = stunTime;
		this.m_carMove.SetAsKinematic();
		this.m_stuning = true;
		// Invoke finds StopStun by name, so renaming it stops the stun from ending.
		base.Invoke("StopStun", stunTime);
	}

	public void StopStun()
	{
        this.m_stuning = false;
        this.m_carMove.SetAsNonKinematic(false);
	}

	private IEnumerator FadeRotation(Quaternion fromRot, Quaternion toRot, float angularSpeed)
	{
		float elapsedTime = 0f;
		float t = 0f;
		float duration = Quaternion.Angle(fromRot, toRot) / angularSpeed;
		if (duration <= 0f)
		{
			yield break;
		}
		while (elapsedTime <= duration + Time.deltaTime)
		{
			t = elapsedTime / duration;
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		yield break;
	}
}
