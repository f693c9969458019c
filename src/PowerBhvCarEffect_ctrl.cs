/*
 * Abstract component contract for a power's effect on a target object, set up with shared power
 * stats and optional effect prefabs, then started and stopped.
 */
using UnityEngine;

// Abstract
public abstract class PowerBhvCarEffect_ctrl : MonoBehaviour
{
	// Properties
	public abstract bool isBhvRunning { get; }

	// Functionality
	public abstract void Init(GameObject objTarget, RSP.PowerSharedStats_smodel powerStats);
	public abstract void Init(GameObject objTarget, RSP.PowerSharedStats_smodel powerStats, GameObject prefabVfxStart, GameObject prefabVfxIdle, GameObject prefabVfxStop);
	public abstract void StartCarEffect();
	public abstract void StopCarEffect();
}
