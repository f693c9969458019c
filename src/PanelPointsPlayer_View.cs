/*
 * Component whose Start and Update are empty; it holds no state.
 */
using UnityEngine;

public class PanelPointsPlayer_View : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
