using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Put on a racer's colliders: leads from a collider that a power touched to the racer's main
/// object, and keeps the components found there so later look-ups are quick
/// (PowerUtil.GetComponentOptim).
/// </summary>
public class MainObjectsAccess : MonoBehaviour
{
    #region Members
    /// <summary>
    /// The racer's main object; this object when left empty.
    /// </summary>
    [SerializeField]
    private GameObject m_mainObject;

    private Dictionary<Type, object> m_found = new Dictionary<Type, object>();
    #endregion

    #region Look-up
    public T GetMainComponent<T>() where T : class
    {
        object found;
        if (m_found.TryGetValue(typeof(T), out found) && found != null && !found.Equals(null))
            return (T)found;

        GameObject main = m_mainObject != null ? m_mainObject : gameObject;
        T component = main.GetComponentInParent<T>();
        if (component != null && !component.Equals(null))
            m_found[typeof(T)] = component;
        return component;
    }
    #endregion
}
