/*
 * Loops a back-and-forth highlight on this object's local position or local scale, whichever type
 * selects. Highlighting(true) starts one coroutine. Highlighting(false) stops it and snaps back to
 * m_From, which is whichever end it holds at that moment, because each leg swaps the two fields.
 */
using UnityEngine;
using System.Collections;

public class Highlight_ctrl : MonoBehaviour {
	private IEnumerator coroutine;

	[SerializeField] private HighlitingType type;
	[SerializeField] private AnimationCurve fadeCurve;

	[SerializeField] private Vector3 m_From;
	[SerializeField] private Vector3 m_To;
	[SerializeField] private float m_Duration;

	public void Highlighting (bool value) 
	{
		if (value) {
			// A second Highlighting(true) while the coroutine is running is ignored, so only one
			// coroutine drives the transform.
			if (coroutine == null) {
				coroutine = HighlightModel();
				StartCoroutine(coroutine);
			}
		} else {
			if (coroutine != null) {
				if (type == HighlitingType.Jump) transform.localPosition = m_From; 
				else if (type == HighlitingType.Scale) 	transform.localScale = m_From;

				StopCoroutine(coroutine);
				coroutine = null;
			}
		}
	}

	private IEnumerator HighlightModel()
	{
		float elapsedTime = 0f;
		float ratio = 0f;
		float localTimeRatio = 0f;
		
		if (ratio != 0f)
		{
			ratio = 1 - ratio;
			localTimeRatio = ratio;
		}

		while (ratio <= 1f + Time.deltaTime)
		{
			// Near the end of a leg (ratio above 0.95) the clock restarts and the endpoints swap.
			// With m_Duration 2 the object turns back after about 1.9 s.
			if (ratio > (1f - 0.05f)) {
				localTimeRatio = elapsedTime = 0f; // Reset

				Vector3 auxVect3 = m_From;
				m_From = m_To;
				m_To = auxVect3;
			}

			ratio = localTimeRatio + elapsedTime / m_Duration;
			
			if (type == HighlitingType.Jump) transform.localPosition = Vector3.Lerp(m_From, m_To, fadeCurve.Evaluate(ratio));
			else if (type == HighlitingType.Scale) transform.localScale = Vector3.Lerp(m_From, m_To, fadeCurve.Evaluate(ratio));

			elapsedTime += Time.deltaTime;
			yield return null;
		}
	}

	private void OnDisable() {
		StopAllCoroutines();
		coroutine = null;
	}
}
