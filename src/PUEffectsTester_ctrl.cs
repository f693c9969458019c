/*
 * Connects a test scene's buttons to power-up effects on a test car and plays matching particle
 * effects. Awake finds the buttons by name, picks the car, creates each effect prefab under its
 * parent transform and caches each effect component. Start then gives each found button a click
 * handler that starts the car effect, plays its VFX and schedules an End method with Invoke to
 * stop it. The handlers rely on the references Awake cached.
 */
using UnityEngine;

public class PUEffectsTester_ctrl : MonoBehaviour 
{
	[Header("PREFABS")]
	[SerializeField] private GameObject prefab_idleIce;
	[SerializeField] private GameObject prefab_hitIce;
	[SerializeField] private GameObject prefab_destroyIce;

	[SerializeField] private GameObject prefab_idleShield;
	[SerializeField] private GameObject prefab_launchShield;
	[SerializeField] private GameObject prefab_destroyShield;

	[SerializeField] private GameObject prefab_launchTurbo;
	[SerializeField] private GameObject prefab_projectileTurbo;

	[SerializeField] private GameObject prefab_hitMisile;

	[Header("CONFIG")]
	[SerializeField] private Transform vfx_parentIce;
	[SerializeField] private Transform vfx_parentShield;
	[SerializeField] private Transform vfx_parentTurbo;
	[SerializeField] private Transform vfx_parentMisile;

	[Header("REFERENCES")]
	[SerializeField][ReadOnly] private TesterButtons_ctrl btn_Stun1;
	[SerializeField][ReadOnly] private TesterButtons_ctrl btn_Stun2;
	[SerializeField][ReadOnly] private TesterButtons_ctrl btn_Turbo;
	[SerializeField][ReadOnly] private TesterButtons_ctrl btn_Shield;
	[SerializeField][ReadOnly] private TesterButtons_ctrl btn_Ice;
	[SerializeField][ReadOnly] private TesterButtons_ctrl btn_SSpeed;
	[SerializeField][ReadOnly] private CarSpecialMoveToon_ctrl carSpecialMoves;

	[SerializeField][ReadOnly] private VFX_Idle vfx_idleIce;
	[SerializeField][ReadOnly] private VFX_Idle vfx_idleShield;
	[SerializeField][ReadOnly] private VFX_Launch vfx_launchShield;
	[SerializeField][ReadOnly] private VFX_Launch vfx_launchTurbo;
	[SerializeField][ReadOnly] private VFX_Hit vfx_hitIce;
	[SerializeField][ReadOnly] private VFX_Hit vfx_hitMisile;
	[SerializeField][ReadOnly] private VFX_Destroy vfx_destroyIce;
	[SerializeField][ReadOnly] private VFX_Destroy vfx_destroyShield;
	[SerializeField][ReadOnly] private VFX_Projectile vfx_projectileTurbo;

	private void Awake() {
		TesterButtons_ctrl[] testerButtonCtrl = FindObjectsOfType<TesterButtons_ctrl>();
		for(int i = 0; i < testerButtonCtrl.Length; ++i) {
			// Buttons are matched by substring in this order, so a name containing several keys
			// goes to the first match. A later button with the same key overwrites an earlier one.
			if(testerButtonCtrl[i].transform.name.Contains("Stun1")) {
				btn_Stun1 = testerButtonCtrl[i];
			} else if(testerButtonCtrl[i].transform.name.Contains("Stun2")) {
				btn_Stun2 = testerButtonCtrl[i];
			} else if(testerButtonCtrl[i].transform.name.Contains("Turbo")) {
				btn_Turbo = testerButtonCtrl[i];
			} else if (testerButtonCtrl[i].transform.name.Contains("Shield")) {
				btn_Shield = testerButtonCtrl[i];
			} else if (testerButtonCtrl[i].transform.name.Contains("Ice")) {
				btn_Ice = testerButtonCtrl[i];
			} else if (testerButtonCtrl[i].transform.name.Contains("SuperSpeed")) {
				btn_SSpeed = testerButtonCtrl[i];
			} 
		}

		CarSpecialMoveToon_ctrl[] carSpecialMovesCtrl = FindObjectsOfType<CarSpecialMoveToon_ctrl>();
		// Only the first car flagged isTestCar is used. If none is flagged, carSpecialMoves is
		// left as it was.
		for(int i = 0; i < carSpecialMovesCtrl.Length; ++i) {
			if(carSpecialMovesCtrl[i].isTestCar) {
				carSpecialMoves = carSpecialMovesCtrl[i];
				break;
			}
		}

		// Each effect is spawned once here, and every click calls into that same instance rather
		// than creating a new one.
		GameObject idleIce = Instantiate(prefab_idleIce, vfx_parentIce);
		GameObject hitIce = Instantiate(prefab_hitIce, vfx_parentIce);
		GameObject destroyIce = Instantiate(prefab_destroyIce, vfx_parentIce);
		GameObject idleShield = Instantiate(prefab_idleShield, vfx_parentShield);
		GameObject launchShield = Instantiate(prefab_launchShield, vfx_parentShield);
		GameObject destroyShield = Instantiate(prefab_destroyShield, vfx_parentShield);
		GameObject launchTurbo = Instantiate(prefab_launchTurbo, vfx_parentTurbo);
		GameObject projectileTurbo = Instantiate(prefab_projectileTurbo, vfx_parentTurbo);
		GameObject hitMisile = Instantiate(prefab_hitMisile, vfx_parentMisile);

		vfx_idleIce = idleIce.GetComponent<VFX_Idle>();
		vfx_hitIce = hitIce.GetComponent<VFX_Hit>();
		vfx_destroyIce = destroyIce.GetComponent<VFX_Destroy>();
		vfx_idleShield = idleShield.GetComponent<VFX_Idle>();
		vfx_launchShield = launchShield.GetComponent<VFX_Launch>();
		vfx_destroyShield = destroyShield.GetComponent<VFX_Destroy>();
		vfx_launchTurbo = launchTurbo.GetComponent<VFX_Launch>();
		vfx_projectileTurbo = projectileTurbo.GetComponent<VFX_Projectile>();
		vfx_hitMisile = hitMisile.GetComponent<VFX_Hit>();
	}

	// Use this for initialization
	void Start () {
		// Stun1
        if (btn_Stun1 != null) {
            // The Invoke delay matches the first numeric argument passed to StartStun. Invoke
            // finds the method by its name string, so renaming EndMisileVFX without updating this
            // string leaves the hit effect playing.
            btn_Stun1.onBtnClick = () => {
				carSpecialMoves.StartStun(RSP.StunType.Spinning, 3f, 3f, 0.6f, 0f, false);
				vfx_hitMisile.PlayVFX();

				Invoke("EndMisileVFX", 3f);
            };
        }

		// Stun2
        if (btn_Stun2 != null) {
            btn_Stun2.onBtnClick = () => {
				carSpecialMoves.StartStun(RSP.StunType.Somersault, 1.5f, 2f, 0.6f, 2f, false);
				vfx_hitMisile.PlayVFX();

				Invoke("EndMisileVFX", 1.5f);
            };
        }

		// Shield
        if (btn_Shield != null) {
            btn_Shield.onBtnClick = () => {
				carSpecialMoves.StartShield(10f);
				vfx_idleShield.PlayVFX();
				vfx_launchShield.PlayVFX();

				// Shield visuals stop and the destroy effect plays after the same 10 seconds given
				// to StartShield.
				Invoke("EndShieldVFX", 10f);
            };
        }

		// Ice
        if (btn_Ice != null) {
            btn_Ice.onBtnClick = () => {
				// Vector3.right - Vector3.forward is the world direction (1, 0, -1), passed
				// without normalizing.
				carSpecialMoves.StartIceCube(8f, Vector3.right - Vector3.forward);
				vfx_idleIce.PlayVFX();
				vfx_hitIce.PlayVFX();

				// Ends the ice visuals after the same 8 seconds given to StartIceCube.
				Invoke("EndIceVFX", 8f);
            };
        }

		// SuperSpeed
        if (btn_SSpeed != null) {
            btn_SSpeed.onBtnClick = () => {
				// Super speed has no effect objects, so nothing is played or scheduled.
				carSpecialMoves.StartKinematicSpeed(3f, 2f, 0f);
            };
        }
	}

	// Update is called once per frame
	void Update () {
	}

	// EVENTS
	private void EndIceVFX() {
		// Called by Invoke from the Ice handler; replaces the ice idle and hit effects with the
		// destroy effect.
		vfx_idleIce.StopVFX();
		vfx_hitIce.StopVFX();
		vfx_destroyIce.PlayVFX();
	}

	private void EndShieldVFX() {
		// Called by Invoke from the Shield handler; follows the same stop-then-destroy order as
		// the ice.
		vfx_idleShield.StopVFX();
		vfx_launchShield.StopVFX();
		vfx_destroyShield.PlayVFX();
	}

	private void EndTurboVFX() {
		vfx_launchTurbo.StopVFX();
		vfx_projectileTurbo.StopVFX();
	}

	private void EndMisileVFX() {
		vfx_hitMisile.StopVFX();
	}

}
