/*
 * Abstract component contract for a power's movement: set up, started from a given position and
 * rotation, then stopped, while exposing its type, target car and travelled distance.
 */
using UnityEngine;

// Abstract
public abstract class PowerBhvMove_ctrl : MonoBehaviour
{
	// Properties
	public abstract bool isBhvRunning { get; }
	public abstract RSP.PowerUpType powerUpType { get; }
	public abstract bool isChaser { get; }
	public abstract float offsetValue { get; }
	public abstract float traveledDistance { get; }
	public abstract CarMaster3_ctrl carTarget { get; }

	// Functionality
	public abstract void Init();
	public abstract void StartMove(Vector3 iniPosition, Quaternion iniRotation);
	public abstract void StopMove();
}
