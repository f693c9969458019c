using UnityEngine;

/// <summary>
/// Marker placed on a trigger object; the type says whether it opens or closes a curve, with None
/// as the default.
/// </summary>
public class RoadCurveTrigger_model : MonoBehaviour {

	public enum CurveTriggerType {
		None,
		CurveStart,
		CurveEnd
	} 

	public CurveTriggerType triggerType;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
