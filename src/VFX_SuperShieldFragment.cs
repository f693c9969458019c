using UnityEngine;

/// <summary>
/// Plays a shield fragment effect by enabling a hit effect object and an orbiting
/// VFX_RotationObject given this fragment's angle offset. PlayVFX stops first, so calling it again
/// deactivates and reactivates both objects. The rotation object's accumulated angle is not reset.
/// The configured duration is exposed for callers through vfxDuration.
/// </summary>
public class VFX_SuperShieldFragment : MonoBehaviour, IVFXPlayable {

    [Header("Parameters")]
    [SerializeField] private float m_effectDuration;
    [SerializeField] private float m_angleOffset;
    [Header("Components")]
    [SerializeField] private GameObject parentHitVFX;
    [SerializeField] private VFX_RotationObject prefabAudioSourceVFX;

    public float angleOffset {
        get { return m_angleOffset; }
    }

    public float vfxDuration {
        get { return m_effectDuration; }
    }

    public void PlayVFX() {
        StopVFX();
        parentHitVFX.gameObject.SetActive(true);
        // The offset is pushed before activation, so the first orbit frame already uses it.
        prefabAudioSourceVFX.angleOffset = m_angleOffset;
        prefabAudioSourceVFX.gameObject.SetActive(true);
    }

    public void StopVFX() {
        prefabAudioSourceVFX.gameObject.SetActive(false);
        parentHitVFX.gameObject.SetActive(false);
    }
}
