using LorbeNix;
using UnityEngine;

/// <summary>
/// Helpers shared by the power-ups: finding a racer's components from a collider it touched,
/// creating the visual effects of a power and putting a car effect on a car.
/// </summary>
public static class PowerUtil
{
    #region Components
    /// <summary>
    /// The component T of the main object that a collider (or any component) belongs to: through
    /// its MainObjectsAccess when it has one (the access caches its look-ups), else on the object
    /// or its parents.
    /// </summary>
    public static T GetComponentOptim<T>(this Component component) where T : class
    {
        if (component == null)
            return null;

        MainObjectsAccess access = component as MainObjectsAccess;
        if (access == null)
            access = component.GetComponent<MainObjectsAccess>();
        if (access != null)
            return access.GetMainComponent<T>();

        return component.GetComponentInParent<T>();
    }
    #endregion

    #region VFX
    /// <summary>
    /// Creates a visual effect from its prefab under the parent, at the pose given, and returns its
    /// player (null when the prefab has none).
    /// </summary>
    public static IVFXPlayable InstantiateVFX(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
    {
        if (prefab == null)
            return null;

        GameObject vfx = Object.Instantiate(prefab, position, rotation, parent);
        return vfx.GetComponent<IVFXPlayable>();
    }

    public static IVFXPlayable InstantiateVFX(GameObject prefab, Transform parent, DVirtualTransform pose)
    {
        return InstantiateVFX(prefab, parent, pose.position, pose.rotation);
    }
    #endregion

    #region Car effects
    /// <summary>
    /// Puts a car effect from its prefab on the car (as its child); it is left to the caller to
    /// initialize and start it.
    /// </summary>
    public static PowerBhvCarEffect_ctrl CreateCarEffect(PowerBhvCarEffect_ctrl prefab, CarMaster3_ctrl carTarget)
    {
        return CreateCarEffect(prefab, carTarget.gameObject);
    }

    public static PowerBhvCarEffect_ctrl CreateCarEffect(PowerBhvCarEffect_ctrl prefab, GameObject objTarget)
    {
        if (prefab == null || objTarget == null)
            return null;

        Transform target = objTarget.transform;
        return Object.Instantiate(prefab, target.position, target.rotation, target);
    }

    /// <summary>
    /// Puts a car effect on the car, initialized with the power's stats and visual effects, and
    /// starts it at once when asked.
    /// </summary>
    public static PowerBhvCarEffect_ctrl CreateCarEffect(bool startEffect, PowerBhvCarEffect_ctrl prefab, GameObject objTarget, RSP.PowerSharedStats_smodel powerStats, GameObject prefabVfxStart, GameObject prefabVfxIdle, GameObject prefabVfxStop)
    {
        PowerBhvCarEffect_ctrl carEffect = CreateCarEffect(prefab, objTarget);
        if (carEffect == null)
            return null;

        carEffect.Init(objTarget, powerStats, prefabVfxStart, prefabVfxIdle, prefabVfxStop);
        if (startEffect)
            carEffect.StartCarEffect();
        return carEffect;
    }

    public static PowerBhvCarEffect_ctrl CreateCarEffect(bool startEffect, PowerBhvCarEffect_ctrl prefab, CarMaster3_ctrl carTarget, RSP.PowerSharedStats_smodel powerStats, GameObject prefabVfxStart, GameObject prefabVfxIdle, GameObject prefabVfxStop)
    {
        return CreateCarEffect(startEffect, prefab, carTarget.gameObject, powerStats, prefabVfxStart, prefabVfxIdle, prefabVfxStop);
    }
    #endregion
}
