/*
 * Moves a camera along a spline built from the child transforms of a nodes parent. Progress over
 * time is remapped through an animation curve. InitCamera must run first: it builds the spline,
 * places the camera at the start and disables it. StartCameraMove then enables the camera, and
 * Update advances it until the duration passes. In the editor, gizmo callbacks rebuild the spline
 * and preview the camera at testAmount.
 */
using UnityEngine;

using LorbeNix;

public class CameraAnim_ctrl : MonoBehaviour {

	[SerializeField]
	[ReadOnly]
	private bool m_initialized = false;
	public bool initialized { get{ return m_initialized;} private set{m_initialized = value; }}

	[SerializeField]
	[ReadOnly]
	private bool m_running;

	public Camera cam;

	[SerializeField]
	private Transform m_nodesParent;

	[SerializeField]
	private float m_curvatureSmooth;
	[SerializeField]
	private int m_distanceResolution;

	[SerializeField]
	private Transform m_lookAtPoint;

	[SerializeField]
	private AnimationCurve m_timeVsDistance;

	[SerializeField]
	private float m_duration;
	public float duration{get{return m_duration;} set{m_duration = value;} }

	[Range(0.0f, 1.0f)]
	public float testAmount = 0.0f;

	private DSpline3D m_splineCam;

	float m_currTime = 0.0f;

	void Start()
	{		
	}

	// Update is called once per frame
	void Update () {
		if ( ! m_running )
			return;

		m_currTime += Time.deltaTime;

		// Elapsed time is normalized by duration before sampling the curve. For example, with
		// duration 4 and 2 seconds elapsed, the curve is read at 0.5, and its output is clamped to
		// 0..1 as the spline parameter.
		float distAmount = Mathf.Clamp01(m_timeVsDistance.Evaluate(m_currTime/duration));
		MoveCamera(distAmount);
		if ( m_currTime > duration )
			StopCameraMove();
	}


	void OnDrawGizmosSelected()	{
		if ( !Application.isPlaying )
			MoveCamera(testAmount);
	}

	void OnDrawGizmos()	{		
		// Outside play mode the spline is rebuilt on every gizmo draw, so edits to the nodes show
		// up immediately.
		if ( ! Application.isPlaying )
			SplineSetup();

		if ( m_splineCam != null )
			m_splineCam.DrawEditorGizmo(10, 1.0f, false);

	}

	public void InitCamera()
	{
		SplineSetup();
		cam.transform.position = m_splineCam.GetPosition(0.0f);
		cam.transform.LookAt(m_lookAtPoint);
		// The camera stays disabled after placement until StartCameraMove turns it on.
		cam.enabled = false;
		initialized = true;
	}


	/// This methos sets the camera component 'enable' property to true, so the camera can move
	public void StartCameraMove()
	{
		m_running = true;
		cam.enabled = true;
		m_currTime = 0.0f;

		// Billboards read this static target, so they face this camera while it moves.
		UICanvasBillboard_view.targetCamera = cam;
		SpriteBillboard_view.targetCamera = cam;
	}


	/// This methos sets the camera component 'enable' property to false, so the camera can't more anymore
	public void StopCameraMove()
	{
		m_running = false;
		cam.enabled = false;
	}



	private void SplineSetup()
	{
		Transform[] allNodes = m_nodesParent.GetComponentsInChildren<Transform>();
		Transform[] nodes = new Transform[allNodes.Length - 1];
		
		// GetComponentsInChildren includes the parent itself, so a length below 2 means there are
		// no child nodes.
		if ( allNodes.Length < 2 )
		{
			Debug.Log("<color=red>total nodes must be greather than 2 to create spline.</color>");
			return;
		}

		int nodeIndex = 0;
		for (int i = 0; i <  allNodes.Length; i++ )
		{
			if ( allNodes[i] == m_nodesParent )
				continue;

			// The name suffix uses the index in the full array, parent included, not nodeIndex.
			string sectionName = "node_" + (i);		
			if ( allNodes[i].name != sectionName )
				allNodes[i].name = sectionName;		

			nodes[nodeIndex] = allNodes[i];
			nodeIndex++;
		}
		m_splineCam = new DSpline3D(ref nodes, m_curvatureSmooth, m_distanceResolution);
	}

	private void MoveCamera(float amount)
	{
		cam.transform.position = m_splineCam.GetPosition(amount);
		if ( m_lookAtPoint )
			cam.transform.LookAt(m_lookAtPoint);
		else
			cam.transform.rotation = Quaternion.LookRotation(-m_splineCam.GetPosAndRot(amount).right, m_splineCam.GetPosAndRot(amount).up);
	}
}
