/*
 * Serializable record that places a whole MegaShapeLoft on a stretch of path from StartMeters for
 * LenghtMeters, with editor selection state.
 */
namespace BWMegaShape
{
	using UnityEngine;

	[System.Serializable]
	public class BWLoftSegment {

		public MegaShapeLoft megaLoft;
		public bool enable = true;
		public float StartMeters = 0;
		public bool linkedToNext = true;
		public float LenghtMeters = 0.2f;
		/// <summary>
		/// Keys at 0 and 1 both hold 1, so the default x scale is flat at 1.
		/// </summary>
		public AnimationCurve xScaleCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));

		public bool editor_isSelected;
		public Vector3 editor_focusStartPos;
		public Vector3 editor_focusEndPos;
	}
}
