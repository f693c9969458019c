/*
 * Moves a follower back and forth along a spline and exposes a copy test that contrasts struct and
 * class assignment. Update adds speed meters per second to a running distance and folds it into
 * the spline length. It then places and orients the follower at that distance and records the
 * matching continuous index. The copyData flag is a one-shot button handled in both Update and
 * OnValidate.
 */
using LorbeNix;

using UnityEngine;

public class Test_CreatingSplineBezier : MonoBehaviour {
    public float nodeSize, currInfoSize;
    public Vector2 xyOffset;
    [Space(15f)]
    [Range(-0.5f, 1.5f)] public float amount;
    public float index;
    public float meters;
    [ReadOnly] public float indexByMeters;
    [ReadOnly] public float indexByMeters2;

    [Header("AnimFollower")]
    public Transform follower;
    public float animMeters;
    public float animAmount;

    [Header("PosOverSpline")]
    public float indexUp;
    public float indexDown;
    [ReadOnly] public float betweenAmount;
    public Transform posOverTarget;
    public DPointOverSpline3D posOver;
    public Vector3 bezierAngles;
    public float angleTarget;

    [Header("SetSpline")]
    public Transform refNode;
    public int indexForSet;

    [Space(15f)]
    public DSpline3D spline;

    [Header("Structures Test")]
    public bool copyData;
    public StructExamp structOrigin;
    public StructExamp structCopy;
    public ClassExamp classOrigin;
    public ClassExamp classCopy;

    public float smooth = 0.6f;
    public float speed = 1f;

    private void Start() {

    }

    private void Update() {

        if(copyData) {
            copyData = false;
            // A class assignment makes both fields refer to the same object, while the struct line
            // below copies its values.
            classCopy = classOrigin;
            structCopy = structOrigin;
        }

        meters += Time.deltaTime * speed;
        // PingPong keeps the distance between 0 and the spline length; with a length of 10, a
        // running total of 13 gives 7.
        animMeters = Mathf.PingPong(meters, spline.metersLenght);
        follower.position = spline.GetPositionByDistance(animMeters);
        follower.rotation = spline.GetRotationByDistance(animMeters);
        animAmount = spline.GetContinuousIndexByDistance(animMeters);
    }

    /// <summary>
    /// Runs when inspector values change, and copies only one member from each origin into the
    /// existing copies.
    /// </summary>
    private void OnValidate() {
        if(copyData) {
            copyData = false;
            structCopy.head = structOrigin.head;
            classCopy.chasis = classOrigin.chasis;
        }
    }
}

[System.Serializable]
public struct StructExamp {
    public float head;
    public int eyes;

    /// <summary>
    /// Sets eyes to 2 whatever head is passed.
    /// </summary>
    public StructExamp(float head) {
        this.head = head;
        this.eyes = 2;
    }
}

[System.Serializable]
public class ClassExamp {
    public float chasis = 2f;
    public int wheels = 5;
}
