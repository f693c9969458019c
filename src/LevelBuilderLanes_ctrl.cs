/*
 * Builds a lane race level in stages and reports when it is done. BuildLevel optionally writes
 * persisted data, then asks the track master to load the track and waits for its graphics-loaded
 * event. OnTrackBuilt reads the start and finish line objects and then runs BuildGameplay.
 * BuildGameplay spawns the player and rival cars, configures their powers and AI behaviour, wires
 * the burnout start and the HUD, hands everything to the level master and the cameras, restores
 * persisted data, and raises onBuildComplete. The order matters: racer placement needs the start
 * positions from OnTrackBuilt, and later steps read the cars and the detector view that
 * BuildRacers stores in fields.
 */
using UnityEngine;
using System.Collections.Generic;
using RSP;
using BWRoadPath3;
using LorbeNix;


public class LevelBuilderLanes_ctrl : LevelBuilder_ctrl 
{
    // Control flow
    [SerializeField][ReadOnly]
	private bool m_isBuilding;
    [SerializeField][ReadOnly]
	private bool m_isBuildComplete;
    public override bool isBuildComplete{
        get{return m_isBuildComplete;}
    }

    // Parameters
    [Header("BuildParameters")]
	[SerializeField] private CarGameStats_smodel m_carGameStats;

    [Header("Race Ctrl")]
	[SerializeField] private LevelMasterLanes_ctrl m_levelMaster;
    [SerializeField] private RaceStatus_model m_raceStatus;
	[SerializeField] private RaceBurnout_ctrl m_raceBurnout;
	[SerializeField] private CarInputHu_ctrl m_inputHumanCtrl;
	[SerializeField] private CameraMaster_ctrl m_cameraMaster;
	[SerializeField] private Camera m_mainCamera;
	[Header("Road")]
	[SerializeField] private RoadPath_model m_roadPath;
	[SerializeField] private TrackMaster_ctrl m_trackMaster;
	[Header("Cars")]
	[SerializeField] private Transform m_carsParent;
	[SerializeField] private CharacterManager_scrObj m_characterManager;
	[SerializeField] private CarMaster3_ctrl m_prefabFunctionalCar;
    [SerializeField] private int m_rivalsCount = 3;
	[SerializeField] private int m_playerStartPos;
	[SerializeField] private bool m_playerStartRandomPos;

	[Header("Powerups")]
	[SerializeField] private PowerupManager_scrObj m_powerupManager;
	[SerializeField] private GameplayCategoriesDifficulty_scrObj m_categorySetup;

	[Header("HUD")]
	[SerializeField] private Transform m_parentHUD;
	[SerializeField] private UIHudMaster_ctrl m_hudMaster;
	[SerializeField] private UIPowersDetector_view m_prefabUIPowersDetector;
    [SerializeField][ReadOnly]
	private UIPowersDetector_view m_powersDetectorView;

    [Header("ForDemo")]
	[SerializeField] private HEPersistBuilder m_persistBuilder;


    // Instatiated:
    [Header("Instatiated (ReadOnly)")]
    [SerializeField]
	private PositionOverPath_model m_triggerStart;
    [SerializeField]
	private PositionOverPath_model m_triggerFinish;
    [SerializeField]
	private TriggerStopSystem_ctrl m_triggerStopSys;

    [SerializeField]
	private RaceStartingPositions_model m_startPositions;
    [SerializeField]
	private CarMaster3_ctrl m_carPlayer;
    [SerializeField]
    private List<CarMaster3_ctrl> m_carRivals;


////-----------------------------

	//tools:
        private bool m_isTrackBuildDone;
        private bool isGameplayBuildDone;
        private readonly Color colorBuildDebug = DColor.Gray_Black;


	// Car & character:
		private void BuildRacers()
		{
			// Getting info:
			UserInfo_smodel playerInfo = CurrSession_persist.GPPlayerGetUserInfo();
			int playerStartPosition = 0;
			// Keeps the player's slot in 0..m_rivalsCount-1. For example, with 3 rivals a
			// configured position of 5 becomes 2.
			playerStartPosition = Mathf.Clamp(m_playerStartPos, 0, (m_rivalsCount-1));
			if(m_playerStartRandomPos){
				// Unity's int overload of Random.Range excludes its upper bound, so with 3 rivals
				// this yields 0 or 1.
				playerStartPosition = Random.Range(0,(m_rivalsCount-1));
			}

		// Creating player instance:
			m_carPlayer = Instantiate(m_prefabFunctionalCar, 
				m_startPositions.GetPos(playerStartPosition), 
				m_startPositions.GetRot(playerStartPosition), m_carsParent);

			//---------Player--------
			ICarGameOrders carPlayerCtrl = m_carPlayer.GetComponent<ICarGameOrders>();

			//get custom mat / object
			Character_smodel charac;
			// Looks up the character for the selected car's tag and falls back to the manager's
			// default when the lookup leaves it null.
			m_characterManager.GetCharacter(CurrSession_persist.currCarInfoSelected.characterTag, out charac);
			if(charac == null){ charac = m_characterManager.defaultCharacter;}

			// Only the player receives the human input update delegate. Rivals are initialised
			// without it and are switched to autopilot instead.
			carPlayerCtrl.InitCar("Racer1_Player", playerInfo, charac.gameplaySkinPrefab, m_carGameStats, m_raceStatus, m_inputHumanCtrl.HuInputUpdate);
			m_carPlayer.name = m_carPlayer.vehicleName + " (Clone)";
			//blaze:
			m_carPlayer.carPos.roadPath = m_roadPath;
			//---------------------

			CarPowersDetector_ctrl powersDetectorCtr = m_carPlayer.GetComponentInChildren<CarPowersDetector_ctrl>();
			// The returned view is kept in a field so that BuildGameplay can pass it to
			// InitLevelMaster.
			m_powersDetectorView = powersDetectorCtr.InitDetector(m_carPlayer, m_prefabUIPowersDetector);

		// HUD: 
			BuildCarHud(m_carPlayer, playerInfo.userProfile.userName, isPlayer:true);
			m_carPlayer.GetComponentInChildren<ItemsBag_model>().coinsHUD = m_parentHUD.GetComponentInChildren<UICoinsInGame_view>();

		// Instatiating the rivals (AIs):
			UserInfo_smodel rivalInfo;
			// Walks the starting slots and skips the player's slot. With the player in slot 1 and
			// 3 rivals, the counter gives slots 0, 2 and 3. The start positions must therefore
			// cover slots 0..m_rivalsCount.
			int rivalSkipedCounter = -1;
			m_carRivals = new List<CarMaster3_ctrl>(0);
			for (int i = 0;  i < m_rivalsCount; i++){
				rivalInfo = CurrSession_persist.GPRivalGetUserInfo(i);

				rivalSkipedCounter++;
				if(rivalSkipedCounter == playerStartPosition){
					rivalSkipedCounter++;
				}
				m_carRivals.Add(Instantiate(m_prefabFunctionalCar, m_startPositions.GetPos(rivalSkipedCounter), 
					m_startPositions.GetRot(rivalSkipedCounter), m_carsParent));
				
				//---------Rivals--------
				ICarGameOrders rivalCarCtrl = m_carRivals[i].GetComponent<ICarGameOrders>();

                m_characterManager.GetCharacter(CurrSession_persist.GPRivalGetCarInfo(i).characterTag, out charac);
                if (charac == null)
                {
                    charac = m_characterManager.defaultCharacter;
                }

				// The player is Racer1, so rival i is named Racer(i+2), for example Racer2_Rival
				// for the first rival.
				rivalCarCtrl.InitCar("Racer" + (i+2) + "_Rival", rivalInfo, charac.gameplaySkinPrefab, m_carGameStats, m_raceStatus);
				rivalCarCtrl.SetAutoPilot(true);
				m_carRivals[i].name = m_carRivals[i].vehicleName + " (Clone)";
				//blaze:
				m_carRivals[i].carPos.roadPath = m_roadPath;
				//-----------------------

				// HUD: 
				BuildCarHud(m_carRivals[i], rivalInfo.userProfile.userName, isPlayer:false);
			}
		}



		/// <summary>
		/// Points the static billboard camera, shared by every billboard canvas, at the race
		/// camera. Each call sets the same value.
		/// </summary>
		private void BuildCarHud(CarMaster3_ctrl car, string userName, bool isPlayer)
		{
            UICanvasBillboard_view.targetCamera = m_cameraMaster.mainCameraRace;
		}



		private void BuildCarPowers()
		{
			ICarGameOrders carPlayerCtrl;

			//Player powers:
				//infos:
			List<PowerUpInfoGameplay_smodel> playerPowerUps = new List<PowerUpInfoGameplay_smodel>();
			PowerUpInfo_smodel powerUpInfo;
			// Wraps each of the session's player power-ups with the power-up manager before
			// handing the list to the player's power controllers.
			for(int i=0; i < CurrSession_persist.GPPlayerPowerUpsCount(); i++)
			{
				powerUpInfo = CurrSession_persist.GPPlayerGetPowerUp(i);
				playerPowerUps.Add( new PowerUpInfoGameplay_smodel(powerUpInfo, m_powerupManager) );
			}
				//init:
			carPlayerCtrl = m_carPlayer.GetComponent<ICarGameOrders>();
			carPlayerCtrl.InitPowerCtrls(m_raceStatus, playerPowerUps, true, m_hudMaster.hudEnergyBar, m_parentHUD.GetComponentInChildren<UIPowersPanel_view>());

			// Rivals powers:
                // Infos:
                List<PowerUpInfoGameplay_smodel> rivalPowerUps = new List<PowerUpInfoGameplay_smodel>();
                // Selects which behaviour group of the difficulty distribution the current rival
                // uses. For example, with groups {oppCount 2, A} and {oppCount 1, B}, rivals 0 and
                // 1 get A and rival 2 gets B. The clamp holds the index on the last group once the
                // counts run out.
                int categoryOpponentIx = 0;
                int rivalCounter = 0;
                for (int i = 0; i < m_carRivals.Count; i++){
                    // The same list instance is cleared and refilled for each rival.
                    rivalPowerUps.Clear();

                    //Power ups infos:
                    for (int j = 0; j < CurrSession_persist.GPRivalPowerUpsCount(i); j++){
                        powerUpInfo = CurrSession_persist.GPRivalGetPowerUp(i, j);
                        rivalPowerUps.Add(new PowerUpInfoGameplay_smodel(powerUpInfo, m_powerupManager));
                    }

                    // Init:
                    carPlayerCtrl = m_carRivals[i].GetComponent<ICarGameOrders>();
                    carPlayerCtrl.InitPowerCtrls(m_raceStatus, rivalPowerUps, false);

                    //IA - Behaviour and Powers:
                    //- get behaviour infos
                    int rivalCategory = CurrSession_persist.GPPlayerGetUserInfo().userStatus.categoryCode;
                    List<DifficultyGroup_smodel> oppsBehaviourDistribution = m_categorySetup.categoriesDifficulties[rivalCategory].oppsBehavDistribution;
                    int rivalBehvIndex = oppsBehaviourDistribution[categoryOpponentIx].oppBehaviourIx;
                    RacerBehaviour_smodel behaviour = m_categorySetup.opponentsRacerBehaviour[rivalBehvIndex];

                    //- Update categoryOpponentIx for the next rival
                    rivalCounter++;
                    if(rivalCounter >= oppsBehaviourDistribution[categoryOpponentIx].oppCount){
                        categoryOpponentIx++;
                        categoryOpponentIx = Mathf.Clamp(categoryOpponentIx, 0, (oppsBehaviourDistribution.Count - 1));
                        rivalCounter = 0;
                    }

                    //- get power Info
                    int carPowerNr = Mathf.Min((rivalCategory/9) * m_categorySetup.opponentsRacerBehaviour[0].powerIABehaviour.rivalsPowerUpsSetup.Length, behaviour.powerIABehaviour.rivalsPowerUpsSetup.Length - 1); // * 0,1,2,3 - 4 steps of up motivation
                    PowerUpsAI_scrObj.RivalSetup rivalPowerUpSetup = behaviour.powerIABehaviour.rivalsPowerUpsSetup[carPowerNr];

					CarPowerAIBasic_ctrl carPowerAICtrl = m_carRivals[i].GetComponentInChildren<CarPowerAIBasic_ctrl>();

                    // Uses the start and finish triggers that OnTrackBuilt stored, which is why
                    // powers are built after the track callback.
                    carPowerAICtrl.InitReferences(m_triggerStart, m_triggerFinish);

                    // Update curves from data
                    carPowerAICtrl.SetProbabilityCurves(rivalPowerUpSetup.positionVsProbability, rivalPowerUpSetup.raceAmountVsProbability,
                        rivalPowerUpSetup.contextVsProbability);

                    // The loop is bounded by the AI controller's powerFeatures, so rivalSetup must
                    // have at least that many entries.
                    for(int setupPowerIx = 0; setupPowerIx < carPowerAICtrl.powerFeatures.Length; setupPowerIx++){
                        carPowerAICtrl.SetPowerAIFeatures(rivalPowerUpSetup.rivalSetup[setupPowerIx].powerUpType, 
															rivalPowerUpSetup.rivalSetup[setupPowerIx].minRevPeriod,
															rivalPowerUpSetup.rivalSetup[setupPowerIx].maxRevPeriod, 
															rivalPowerUpSetup.rivalSetup[setupPowerIx].smartness);
                    }
                }
		}



		private void BuildBurnout()
		{
            // The burnout controller gets its HUD views from the HUD parent. Its accelerator input
            // is taken from the burnout view, so Init runs only after all three references are
            // set.
            m_raceBurnout.burnoutHUD = m_parentHUD.GetComponentInChildren<UIBurnout_view>();
            m_raceBurnout.counterHUD = m_parentHUD.GetComponentInChildren<UIStartCounter_view>();
			m_raceBurnout.m_accelInput = m_raceBurnout.burnoutHUD.accelInput;
			m_raceBurnout.Init();
		}





	// Main workflow:
		public override void BuildLevel()
		{
			m_isBuilding = true;
			DDebug.Log("LevelBuilder: Build has started",colorBuildDebug);

			// Persistence is written before the build starts and read back at the end of
			// BuildGameplay.
			if(m_persistBuilder != null)
				m_persistBuilder.WritePersistence();

			BuildTrack();
		}



		// The track. when finishs runs some build events
		private void BuildTrack()
		{
            //1. Send the build command for read track data, and build track meshs etc.
			m_trackMaster.InitTrack();
			// The handler is subscribed before LoadGraphicsScenes starts, so it is already
			// registered when loading begins.
			m_trackMaster.onTrackGraphicsLoaded += OnTrackBuilt;

            // Update the status from the track graphics
			m_trackMaster.LoadGraphicsScenes();
		}



		private void OnTrackBuilt()
		{
			// Unsubscribing keeps any later graphics-loaded event from building the gameplay a
			// second time.
			m_trackMaster.onTrackGraphicsLoaded -= OnTrackBuilt;
			m_isTrackBuildDone = true;

			// status from the track graphics
			TrackObjLineStart_ctrl  startLine = m_trackMaster.GetRaceLineStart() as TrackObjLineStart_ctrl;
			TrackObjLineFinish_ctrl finishLine = m_trackMaster.GetRaceLineFinish() as TrackObjLineFinish_ctrl;

			m_triggerStart = startLine.posOverPath;
			m_startPositions = startLine.raceStartingPositions;

			m_triggerFinish = finishLine.posOverPath;
			m_triggerStopSys = finishLine.stopSystem;
		
		//2. now build the players components itens
			BuildGameplay();
		}



		private void BuildGameplay()
		{
			// Cars placing now:
			BuildRacers();
			BuildCarPowers();
			BuildBurnout();
			// The HUD master is initialised only after the racers, powers and burnout views are
			// wired.
			m_hudMaster.InitHudMaster();
			
			// Controllers init:
			m_levelMaster.InitLevelMaster(
				m_hudMaster,
				m_powersDetectorView,
				m_triggerStart.GetComponent<TriggerRace_ctrl>(),
				m_triggerFinish.GetComponent<TriggerRace_ctrl>(),
				m_triggerStopSys,
				m_carPlayer,
				m_carRivals);

			// The cameras need the player car, which exists only after BuildRacers.
			m_cameraMaster.InitCameras(m_raceStatus, m_carPlayer);

			//The persistance is done before the register, so i just read it.
			if(m_persistBuilder != null)
				m_persistBuilder.RestorePersistence();

			isGameplayBuildDone = true;
			// Both flags are set before the completion event, so listeners see the builder as
			// finished.
			OnLevelBuilded();
		}



		private void OnLevelBuilded()
		{
			m_isBuilding = false;
			m_isBuildComplete = true;
			DDebug.Log("LevelBuilder: Build is complete!!",colorBuildDebug);
			if(onBuildComplete != null)
            {
				onBuildComplete();
			}
		}



		/// <summary>
		/// Only logs and raises onBuildFails with "Was Cancelled". The build flags and the
		/// track-load subscription are left unchanged.
		/// </summary>
		public override void CancelBuild()
		{
			DDebug.Log("LevelBuilder: Build was cancelled", colorBuildDebug);
			if(onBuildFails != null)
				onBuildFails("Was Cancelled");
		}
}
