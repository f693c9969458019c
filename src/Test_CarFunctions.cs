/*
 * Exercises car controller calls from the keyboard, using the car's pose captured in Start as the
 * reference. Home respawns and Insert teleports the car 2 m above that pose, rolled 30 degrees.
 * The Page keys turn driving off and on, and K toggles between kinematic and non-kinematic.
 */
using LorbeNix;

using UnityEngine;

public class Test_CarFunctions : MonoBehaviour {

    public CarMove_ctrl carMove;
    private DVirtualTransform iniTransform;
    /// <summary>
    /// Tracks the kinematic state locally, starting false, so the first K press calls
    /// SetAsKinematic.
    /// </summary>
    bool isKinematic;

    private void Start() {
        iniTransform = new DVirtualTransform(carMove.transform);
    }

    private void Update() {
        if(Input.GetKeyDown(KeyCode.Home)) {
            carMove.Spawn(iniTransform.position + Vector3.up * 2f, iniTransform.rotation * Quaternion.Euler(0f, 0f, 30f));
        }
        if(Input.GetKeyDown(KeyCode.Insert)) {
            carMove.Teleport(iniTransform.position + Vector3.up * 2f, iniTransform.rotation * Quaternion.Euler(0f, 0f, 30f));
        }

        if(Input.GetKeyDown(KeyCode.PageDown)) {
            carMove.SetDriveEnable(false);
        }
        if(Input.GetKeyDown(KeyCode.PageUp)) {
            carMove.SetDriveEnable(true);
        }

        if(Input.GetKeyDown(KeyCode.K)) {
            isKinematic = !isKinematic;
            if(!isKinematic) {
                carMove.SetAsNonKinematic(false);
            } else {
                carMove.SetAsKinematic();
            }
        }
    }
}
