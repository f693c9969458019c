/*
 * Spawns six power movement behaviours, sets each up with the race status and this object's car,
 * and starts or stops them from keyboard chords. Awake resolves raceStatus and car first because
 * every InitPowerBhv call receives them. Update then maps T pressed this frame plus a held letter
 * key to a StartPowerBhv or StopPowerBhv call on one behaviour.
 */
using UnityEngine;

public class PUTTester_ctrl : MonoBehaviour 
{
    [SerializeField][ReadOnly] private RaceStatus_model raceStatus;
    [SerializeField][ReadOnly] private CarMaster3_ctrl car;
	
	[SerializeField] private GameObject prefab1;
	[SerializeField] private GameObject prefab2;
	[SerializeField] private GameObject prefab3;
	[SerializeField] private GameObject prefab4;
	[SerializeField] private GameObject prefab5;
	[SerializeField] private GameObject prefab6;

	[SerializeField][ReadOnly] private PowerBhvMoveFollower_ctrl roadFollower;
	[SerializeField][ReadOnly] private PowerBhvMoveZigzag_ctrl roadZigzag;
	[SerializeField][ReadOnly] private PowerBhvMoveStepAside_ctrl stepAside;
	[SerializeField][ReadOnly] private PowerBhvMoveLocate_ctrl roadLocate;
	[SerializeField][ReadOnly] private PowerBhvMoveParabolic_ctrl parabolicThrow;
	[SerializeField][ReadOnly] private PowerBhvMoveThreefold_ctrl threefold;

	// Assign course and player components required in the simulation environment
	void Awake() {
        // Inspector values are kept and only empty fields are filled: raceStatus from the first
        // RaceStatus_model in the scene, car from this same GameObject.
        if (!raceStatus) {
            raceStatus = FindObjectOfType(typeof(RaceStatus_model)) as RaceStatus_model;
        }

        if (!car) {
            car = GetComponent<CarMaster3_ctrl>();
        }

		// Each prefab is created without a parent. prefab1 to prefab6 must carry, in order, the
		// follower, zigzag, step-aside, locate, parabolic and threefold components, or
		// GetComponent returns null and the Init call after it fails.
		GameObject followerObj = Instantiate(prefab1);
		GameObject zigzagObj = Instantiate(prefab2);
		GameObject stepAsideObj = Instantiate(prefab3);
		GameObject locateObj = Instantiate(prefab4);
		GameObject parabolicObj = Instantiate(prefab5);
		GameObject threefoldObj = Instantiate(prefab6);

		roadFollower = followerObj.GetComponent<PowerBhvMoveFollower_ctrl > ();
		roadFollower.InitPowerBhv(raceStatus, car, 130, false);

		roadZigzag = zigzagObj.GetComponent<PowerBhvMoveZigzag_ctrl > ();
		roadZigzag.InitPowerBhv(raceStatus, car);

		stepAside = stepAsideObj.GetComponent<PowerBhvMoveStepAside_ctrl > ();
		stepAside.InitPowerBhv(raceStatus, car, 130f);

		roadLocate = locateObj.GetComponent<PowerBhvMoveLocate_ctrl> ();
		roadLocate.InitPowerBhv(raceStatus, car, 0.5f);

		parabolicThrow = parabolicObj.GetComponent<PowerBhvMoveParabolic_ctrl> ();
		parabolicThrow.InitPowerBhv(raceStatus, car);

		threefold = threefoldObj.GetComponent<PowerBhvMoveThreefold_ctrl > ();
		threefold.InitPowerBhv(raceStatus, car, 130f);
	}

	// Use this for initialization
	void Start () {
		

	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.I)) {
			roadFollower.StartPowerBhv(transform.position, transform.rotation, true);
		}

		if(Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.F)) {
			roadFollower.StopPowerBhv();
		}


		if(Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.U)) {
			// Zigzag and step-aside start 0.5 units ahead of and 0.5 units above the car, while
			// the other behaviours start at the car's own position.
			roadZigzag.StartPowerBhv(transform.position + 0.5f * transform.forward + 0.5f * transform.up, transform.rotation);
		}

		if(Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.D)) {
			roadZigzag.StopPowerBhv();
		}


		if(Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.Y)) {
			stepAside.StartPowerBhv(transform.position + 0.5f * transform.forward + 0.5f * transform.up, transform.rotation);
		}

		if(Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.S)) {
			stepAside.StopPowerBhv();

		}

		if(Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.R)) {
			roadLocate.StartPowerBhv(transform.position, transform.rotation);
		}

		if(Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.A)) {
			roadLocate.StopPowerBhv();

		}

		if(Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.E)) {
			parabolicThrow.StartPowerBhv(transform.position, transform.rotation);
		}

		if(Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.W)) {
			parabolicThrow.StopPowerBhv();

		}

		if(Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.H)) {
			threefold.StartPowerBhv(transform.position, transform.rotation);
		}

		if(Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.J)) {
			threefold.StopPowerBhv();

		}


	}


}
