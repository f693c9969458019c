/*
 * Trigger zone for cars on detectable layers. While a car is inside, it disables the car's
 * movement script, makes its rigidbody kinematic and places it on the main path at its current
 * distance from the start, one unit up. Leaving the trigger restores physics and movement.
 */
using UnityEngine;

public class RespawnDetector_ctrl : MonoBehaviour
{
    [SerializeField] private LayerMask m_detectableElements;

    private void OnTriggerEnter(Collider other) {
        if(!LorbeNix.DMask.CheckMask(other.gameObject.layer, m_detectableElements)) return;

        CarMaster3_ctrl l_car = other.GetComponentInParent<CarMaster3_ctrl>();

        if(l_car == null) return;

        CarMove3_ctrl l_carMove3 = l_car.GetComponent<CarMove3_ctrl>();
       
        // Returns before touching physics when the car has no CarMove3_ctrl, so such a car is
        // never frozen.
        if(l_carMove3 == null) return;

        l_carMove3.enabled = false;

        // Get specific component to disable
        l_car.GetComponent<Rigidbody>().isKinematic = true;
    
        l_car.transform.position = l_car.carPos.roadPath.mainPath.GetPositionByDistance(l_car.carPos.fromStartMeters) + Vector3.up;
        l_car.transform.rotation = l_car.carPos.roadPath.mainPath.GetRotationByDistance(l_car.carPos.fromStartMeters);

    }

    private void OnTriggerExit(Collider other) {
        if(!LorbeNix.DMask.CheckMask(other.gameObject.layer, m_detectableElements)) return;

        CarMove3_ctrl l_carMove3 = other.GetComponentInParent<CarMove3_ctrl>();
       
        if(l_carMove3 == null) return;

        l_carMove3.GetComponent<Rigidbody>().isKinematic = false;
        l_carMove3.enabled = true;
    }
}
