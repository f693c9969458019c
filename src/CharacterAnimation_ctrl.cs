/*
 * Wraps an Animator's parameters as pose calls. Each pose writes a random variant number from 1 to
 * its configured count, then sets that pose's trigger. The idle pose writes two clamped blend
 * floats instead. Every pose call does nothing until InitCharAnim sets the initialized flag and
 * the idle multiplier. With m_testAnims set, Start initializes the component and Update drives the
 * idle blend and one-shot poses from inspector fields.
 */
using UnityEngine;

public class CharacterAnimation_ctrl : MonoBehaviour {
	public bool isInitialized{get{ return m_initialized; }}

	[SerializeField]
	private Animator m_animator;

	/// Configured animations count
	[SerializeField] 
	private int m_introAnims;
	[SerializeField] 
	private int m_winAnims;
	[SerializeField] 
	private int m_loseAnims;
	[SerializeField] 
	private int m_jumpAnims;
	[SerializeField] 
	private int m_stunAnims;
	[SerializeField] 
	private int m_gladAnims;
	[SerializeField] 
	private int m_letDownAnims;
	[SerializeField] 
	[Range(0, 10.0f)] 
	private float m_idleMultiplier = 1.0f;

	/// Animation test
	[SerializeField]
	private bool m_testAnims;

	[SerializeField] 
	[Range(-1.0f, 1.0f)] 
	private float m_xBlend;

	[SerializeField] 
	[Range(-1.0f, 1.0f)] 
	private float m_zBlend;

	[SerializeField] 
	private bool m_testIntro;
	[SerializeField] 
	private bool m_testWin;
	[SerializeField] 
	private bool m_testLose;
	[SerializeField] 
	private bool m_testJump;
	[SerializeField]
	[ReadOnly]
	private bool m_initialized = false;

	// Use this for initialization
	void Start () {
		if ( m_testAnims )
			InitCharAnim(1.0f);
	}
	
	// Update is called once per frame
	void Update () {
		if ( !m_testAnims )
			return;

		// In test mode the inspector sliders feed the idle blend every frame.
		IdlePose(m_xBlend, m_zBlend);

		if ( m_testIntro )
		{
			// Each test flag is cleared before its pose fires, so one tick in the inspector plays
			// the pose once.
			m_testIntro = false;
			GreetingsPose();
		}

		if ( m_testWin )
		{
			m_testWin = false;
			EndPose(true);
		}

		if ( m_testLose )
		{
			m_testLose = false;
			EndPose(false);
		}

		if ( m_testJump )
		{
			m_testJump = false;
			JumpPose();
		}
	}


	public void InitCharAnim(float idleMultiplier)
	{
		m_initialized = true;
		SetIdleMultiplier(idleMultiplier);
	}


	public void IdlePose(float turnAmount, float fwdAmount)
	{
		if ( !m_initialized )
			return;

		// Inputs are clamped to the blend range, so a turn of 1.4 is sent as 1.
		turnAmount = Mathf.Clamp(turnAmount, -1.0f, 1.0f);
		fwdAmount = Mathf.Clamp(fwdAmount, -1.0f, 1.0f);
		m_animator.SetFloat("IdleX_blend", turnAmount);
		m_animator.SetFloat("IdleZ_blend", fwdAmount);
	}


	public void GreetingsPose()
	{
		if ( !m_initialized )
			return;
			
		// Random.Range with ints excludes the upper bound, so with m_introAnims = 3 this picks 1,
		// 2 or 3. A count of 1 always yields 1.
		m_animator.SetInteger("Intro_num", Random.Range(1, m_introAnims + 1));
		m_animator.SetTrigger("Intro_state");
	}


	public void EndPose(bool isWinner)
	{
		if ( !m_initialized )
			return;

		if ( isWinner )
		{
			m_animator.SetInteger("Win_num", Random.Range(1, m_winAnims + 1));
			m_animator.SetTrigger("Win_state");
		}
		else
		{
			m_animator.SetInteger("Lose_num", Random.Range(1, m_loseAnims + 1));
			m_animator.SetTrigger("Lose_state");
		}
	}

	public void JumpPose()
	{
		if ( !m_initialized )
			return;

		m_animator.SetInteger("Jump_num", Random.Range(1, m_jumpAnims + 1));
		m_animator.SetTrigger("Jump_state");
	}

	public void LaunchPowerUpPose()
	{
		if ( !m_initialized )
			return;

		// The launch pose has no variant number, only the trigger.
		m_animator.SetTrigger("Launch_state");
	}

	public void StunPose()
	{
		if ( !m_initialized )
			return;

		m_animator.SetInteger("Stun_num", Random.Range(1, m_stunAnims + 1));
		m_animator.SetTrigger("Stun_state");
	}

	public void GladPose()
	{
		if ( !m_initialized )
			return;

		m_animator.SetInteger("Glad_num", Random.Range(1, m_gladAnims + 1));
		m_animator.SetTrigger("Glad_state");
	}

	/// Character look like is about to fall 
	public void LetDownPose()
	{
		if ( !m_initialized )
			return;

		m_animator.SetInteger("LetDown_num", Random.Range(1, m_letDownAnims + 1));
		m_animator.SetTrigger("LetDown_state");
	}




	private void SetIdleMultiplier(float idleMultiplier)
	{
		// The multiplier is written to the Animator and also stored in the serialized field.
		m_animator.SetFloat("IdleMultiplier", idleMultiplier);
		m_idleMultiplier = idleMultiplier;
	}
}
