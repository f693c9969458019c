using UnityEngine;

/// <summary>
/// Logs world position and local position every frame; the "AnchoredPos" label prints
/// localPosition.
/// </summary>
public class TestPositionRSP : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		Debug.Log("TransformPos: " + transform.position + " _ AnchoredPos: " + transform.localPosition);
	}
}
