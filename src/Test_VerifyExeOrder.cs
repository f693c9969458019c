using LorbeNix;
using UnityEngine;

/// <summary>
/// Declares an empty MonoBehaviour with no fields or methods.
/// </summary>
public class Test_VerifyExeOrder : MonoBehaviour {
    
}
