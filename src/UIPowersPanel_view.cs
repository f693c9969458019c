using UnityEngine;

/// <summary>
/// The HUD panel of the player's power buttons. (A car passes it on to its power launcher; the
/// power-up work gives it its members.)
/// </summary>
public class UIPowersPanel_view : MonoBehaviour
{
}
