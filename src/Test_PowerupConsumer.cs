/*
 * Pressing F2 consumes `uses` charges of the first currently selected power-up through the session
 * state.
 */
using UnityEngine;

public class Test_PowerupConsumer : MonoBehaviour {

    public int uses;

    private void Start() {

    }

    private void Update() {
        if(Input.GetKeyDown(KeyCode.F2)) {
            CurrSession_persist.GPPlayerConsumePowerUp(CurrSession_persist.currPowerupsSelected[0], uses);
        }
    }
}
