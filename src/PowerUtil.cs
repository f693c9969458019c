using UnityEngine;

/// <summary>
/// Helpers of the powers. (Only GetComponentOptim, which the car's power detector needs to build;
/// the power-up work adds the rest.)
/// </summary>
public static class PowerUtil
{
    #region Methods
    /// <summary>
    /// The component of type T on the object, else on its parents (a car's collider sits on a
    /// child of the car's root).
    /// </summary>
    public static T GetComponentOptim<T>(this Component component) where T : class
    {
        if (component == null)
            return null;
        T found = component.GetComponent<T>();
        if (found == null)
            found = component.GetComponentInParent<T>();
        return found;
    }
    #endregion
}
