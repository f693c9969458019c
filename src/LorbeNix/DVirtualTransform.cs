using UnityEngine;

namespace LorbeNix
{
    /// <summary>
    /// The pose of a transform (a world position and rotation) kept without a GameObject. Splines
    /// use it for their nodes and for the points they return, and car controllers use it for poses
    /// they compute before applying them. It has no scale and no parent. Both values are public
    /// fields so Unity serializes them and Instantiate copies them.
    /// </summary>
    [System.Serializable]
    public class DVirtualTransform
    {
        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;

        #region CONSTRUCTORS
        public DVirtualTransform()
        {
        }

        /// <summary>
        /// Copies the transform's world position and rotation. Moving the transform later does not
        /// move this pose.
        /// </summary>
        public DVirtualTransform(Transform transform)
        {
            SetValues(transform);
        }

        public DVirtualTransform(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        /// <summary>
        /// A copy, not a shared reference.
        /// </summary>
        public DVirtualTransform(DVirtualTransform other)
        {
            position = other.position;
            rotation = other.rotation;
        }
        #endregion //CONSTRUCTORS

        #region GETTERS
        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }
        #endregion //GETTERS

        #region PUBLIC METHODS
        /// <summary>
        /// Takes the transform's world position and rotation.
        /// </summary>
        public void SetValues(Transform transform)
        {
            position = transform.position;
            rotation = transform.rotation;
        }

        /// <summary>
        /// Sets the transform's world position and rotation to this pose.
        /// </summary>
        public void CopyValuesToTransform(Transform transform)
        {
            transform.SetPositionAndRotation(position, rotation);
        }

        /// <summary>
        /// A point given in this pose's local space, returned in world space (no scale).
        /// </summary>
        public Vector3 TransformPoint(Vector3 localPoint)
        {
            return position + (rotation * localPoint);
        }

        /// <summary>
        /// A world point returned in this pose's local space; the reverse of TransformPoint.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 worldPoint)
        {
            return Quaternion.Inverse(rotation) * (worldPoint - position);
        }
        #endregion //PUBLIC METHODS

        #region GIZMOS
        /// <summary>
        /// Draws the right, up and forward axes (red, green, blue) with the given length and alpha.
        /// The gizmo colour is restored afterwards.
        /// </summary>
        public void DrawGizmo(float size, float alpha)
        {
            Color tmpColor = Gizmos.color;

            Gizmos.color = new Color(1.0f, 0.0f, 0.0f, alpha);
            Gizmos.DrawLine(position, position + (right * size));
            Gizmos.color = new Color(0.0f, 1.0f, 0.0f, alpha);
            Gizmos.DrawLine(position, position + (up * size));
            Gizmos.color = new Color(0.0f, 0.0f, 1.0f, alpha);
            Gizmos.DrawLine(position, position + (forward * size));

            Gizmos.color = tmpColor;
        }
        #endregion //GIZMOS
    }
}
