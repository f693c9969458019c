using UnityEngine;

/// <summary>
/// Marks a nitro pick-up on the road: the duel AI's turbo radar looks for it on the colliders that
/// it meets.
/// </summary>
public class PowerNitro_ctrl : MonoBehaviour
{
}
