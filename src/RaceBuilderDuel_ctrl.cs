// This file contains all the "Materials" classes

using UnityEngine;




/// <summary>
/// Empty component with no members.
/// </summary>
public class RaceBuilderDuel_ctrl : MonoBehaviour
{
}
