using UnityEngine;

/// <summary>
/// Puts a skin (body and driver) into a functional racing car, in place of the one it had.
/// </summary>
public class CarBuilderRacer : MonoBehaviour
{
    #region Editor
    [Tooltip("Where the skin goes; the driver animation looks for the character below it.")]
    [SerializeField]
    private Transform m_skinParent;

    [SerializeField, ReadOnly]
    private CarSkin_model m_currSkin;
    #endregion

    /// <summary>
    /// Builds the skin from its prefab; without a prefab the car keeps its skin.
    /// </summary>
    public void BuildCar(CarSkin_model carSkinPrefab)
    {
        if (carSkinPrefab == null)
            return;

        Transform parent = m_skinParent != null ? m_skinParent : transform;
        if (m_currSkin != null)
            Destroy(m_currSkin.gameObject);

        m_currSkin = Instantiate(carSkinPrefab, parent);
        m_currSkin.transform.localPosition = Vector3.zero;
        m_currSkin.transform.localRotation = Quaternion.identity;
    }
}
