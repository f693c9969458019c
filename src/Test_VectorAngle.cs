/*
 * Draws gizmos for the vector from pointA to this object and from this object to pointB, and
 * computes three angles between them for inspection. The translucent copy of the second vector
 * starts at pointA, so the two directions can be compared from a shared origin.
 */
using LorbeNix;

using UnityEngine;

public class Test_VectorAngle : MonoBehaviour {

    public Transform pointA;
    public Transform pointB;
    public float angle;
    public float signedAngle;
    public float curveAngle;
    

    private void Start() {

    }

    private void Update() {

    }

    private void OnDrawGizmos() {
        Vector3 aToMe = this.transform.position - pointA.position;
        Vector3 meToB = pointB.position - this.transform.position;

        Gizmos.color = Color.red;
        DGizmos.DrawVector(pointA.position, aToMe, 0.5f);
        Gizmos.color = Color.blue;
        DGizmos.DrawVector(this.transform.position, meToB, 0.5f);
        Gizmos.color = new Color(0f, 0f, 1f, 0.4f);
        DGizmos.DrawVector(pointA.position, meToB, 0.5f);

        /// Vector3.Angle
        angle = Vector3.Angle(aToMe, meToB);

        /// DVector.SignedAngle
        signedAngle = DVector.SignedAngle(aToMe, meToB);

        // Passes this object's up axis as the surface normal for the signed angle.
        curveAngle = DVector.SignedAngleOverSurface(aToMe, meToB, this.transform.up);
    }

}
