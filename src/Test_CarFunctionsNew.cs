/*
 * Spawns several cars from one prefab and sends them game orders through the ICarGameOrders
 * interface. Awake creates one clone per array slot at this object's pose and caches each clone's
 * interface. Start has to run after that, because it reads those cached interfaces. It sets up
 * slot 0 as the player, fed by the tap input's update method, and every other slot as an autopilot
 * AI. Inspector booleans then act as one-shot buttons: Update acts on a flag once and clears it.
 */
using RSP;
using UnityEngine;

public class Test_CarFunctionsNew : MonoBehaviour {

    [SerializeField] private CarMaster3_ctrl carPrefab;
    [SerializeField] private CarInputHuTap_ctrl inputHu;
    [Header("CarSetup")]
    [SerializeField] private CarSkin_model skinPrefab;
    [SerializeField] private CarGameStats_smodel carGameStats;
    [Header("Game Orders")]
    [SerializeField] private bool onOffCar;
    [SerializeField] private bool onOffAutoPilot;
    [SerializeField] private bool startBurnout;
    [SerializeField] private bool endBurnout;
    [SerializeField] private float burnoutValue;
    [SerializeField] private bool startDriveAction;
    [SerializeField] private bool endDrift;

    private bool isCarOn;
    private bool isAutoPilot;
    /// <summary>
    /// The array length set in the inspector fixes how many cars are spawned, and Awake overwrites
    /// every slot with a fresh clone.
    /// </summary>
    [SerializeField] private CarMaster3_ctrl[] car = new CarMaster3_ctrl[2];
    private ICarGameOrders[] carOrders;

    private void Awake() {
        carOrders = new ICarGameOrders[car.Length];
        for(int i = 0; i < car.Length; i++) {
            car[i] = GameObject.Instantiate<CarMaster3_ctrl>(carPrefab, transform.position, transform.rotation);
            carOrders[i] = car[i].GetComponent<ICarGameOrders>();
        }
    }

    private void Start() {
        for(int i = 0; i < car.Length; i++) {
            if(i == 0) {
                carOrders[i].InitCar(carPrefab.vehicleName + "_Player", null, skinPrefab, carGameStats, null, inputHu.HuInputUpdate);
            } else {
                carOrders[i].InitCar(carPrefab.vehicleName + "_AI " + i, null, skinPrefab, carGameStats, null, null);
                carOrders[i].SetAutoPilot(true);
            }
            // Renames each clone after InitCar, which receives the player or AI name.
            car[i].name = car[i].vehicleName + " (Clone)";
        }
    }

    private void Update() {
        if(onOffCar) {
            onOffCar = false;
            // On/off and autopilot toggles affect only the player car in slot 0.
            isCarOn = !isCarOn;
            carOrders[0].OnOffCar(isCarOn, null);
        }
        if(onOffAutoPilot) {
            onOffAutoPilot = false;
            isAutoPilot = !isAutoPilot;
            carOrders[0].SetAutoPilot(isAutoPilot);
        }
        if(startDriveAction) {
            startDriveAction = false;
            for(int i = 0; i < car.Length; i++) {
                // Each car gets its own random value between 0 and 3.
                carOrders[i].StartDriveAction(Random.Range(0f, 3f));
            }
        }
        if(endDrift) {
            endDrift = false;
            for(int i = 0; i < car.Length; i++) {
                // Sends FinishBrake to all cars, not just the player.
                carOrders[i].FinishBrake(null);
            }
        }
    }
}
