/*
 * Builds a staged tutorial race in Unity once the track graphics scenes have loaded. It seeds
 * session persistence, initializes the HUD and the burnout start, then builds stage 0. The
 * tutorial master gets RebuildLevel as its onRebuildLevel callback, so it can rebuild any stage
 * later. Each rebuild activates one RaceFeatures_model part, inits the track, respawns the player
 * and rival cars on that part's start grid, sets power ammunition and rival AI by stage index, and
 * hands the results to the tutorial master and the cameras. Order matters: EnableStage sets
 * m_rivalsAmount, which BuildRacers and BuildCarPowers read, and BuildCarPowers works on the cars
 * BuildRacers has just spawned.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialBuilder_ctrl : LevelBuilder_ctrl
{
  //Track Related
  [SerializeField][ReadOnly] bool m_buildComplete;

  [Header ("BuildParameters")]
  [SerializeField] RSP.CarGameStats_smodel m_carGameStats;
  [SerializeField] TrackDesignComplete_scrObj m_trackDesign;

  [Header("Tutorial Ctrl")]
  [SerializeField] LevelMasterTutorial_ctrl m_tutorialMaster;
  [SerializeField] TrackMaster_ctrl m_trackMaster;
  [SerializeField] Dfx_SlowMotion m_slowMotion;
  [SerializeField] RaceStatus_model m_raceStatus;
  [SerializeField] RaceBurnout_ctrl m_raceBurnout;
  [SerializeField] CarInputHu_ctrl m_inputHumanCtrl;
  [SerializeField] CameraMaster_ctrl m_cameraMaster;
  [SerializeField] GameObject m_tutorialPartsParent;
  /// <summary>
  /// Filled by OnValidate from the children of m_tutorialPartsParent in hierarchy order; the stage
  /// number passed to RebuildLevel indexes this array directly.
  /// </summary>
  [SerializeField] RaceFeatures_model[] m_raceFeatures;

  [Header ("Road")]
  [SerializeField] BWRoadPath3.RoadPath_model m_roadPath;

  [Header ("Cars")]
  [SerializeField] Transform m_carsParent;
  [SerializeField] CharacterManager_scrObj m_charactersSetup;
  [SerializeField] CarMaster3_ctrl m_prefabFunctionalCar;

  [Header  ("Powerups")]
  [SerializeField] PowerupManager_scrObj m_powerupManager;
  [SerializeField] PowerUpsAI_scrObj m_powerUpsIASetupNull;
  [SerializeField] PowerUpsAI_scrObj m_powerUpsIASetupOffensive;
  [SerializeField] PowerUpsAI_scrObj m_powerUpsIASetupRace;

  [Header("HUD")]
  [SerializeField] Transform m_parentHUD;
  [SerializeField] UITutorialMaster_view m_hudTutorial;
  [SerializeField] UIPowersDetector_view m_prefabUIPowersDetector;
  [SerializeField][ReadOnly] UIPowersDetector_view m_powersDetectorView;


  [Header("Local Data")]
  [SerializeField] RSP.CarInfo_smodel m_currCarInfoSelected;
  /// <summary>
  /// Copied into CurrSession_persist.opponents by WritePersistence before any racer is built.
  /// </summary>
  [SerializeField] List<Api4.ChallengeOpponent_pRes> m_opponents;
  /// <summary>
  /// Entries whose availableUses BuildCarPowers overwrites on every rebuild; the stage switch
  /// treats index 0 as oil, 1 as speed and 3 as missile, following the ammunition list there.
  /// </summary>
  [SerializeField] List<RSP.PowerUpInfo_smodel> m_playerPowersInfo;

  [Header ("Instatiated and/or ReadOnly")]
  [SerializeField][ReadOnly] int m_rivalsAmount;
  [SerializeField][ReadOnly] CarMaster3_ctrl m_carPlayer;
  [SerializeField][ReadOnly] List<CarMaster3_ctrl> m_carRivals;

  //Ammunitions
  //single races
  [SerializeField] int m_singlePowersAvailable = 3;
  /// <summary>
  /// Uses given to every power in stage 5.
  /// </summary>
  [SerializeField] int m_racePowersAvailable = 10;

  //DASH
  [SerializeField] float m_energyRechargePeriod = 0.5f;

  #region PROPERTIES
  public override bool isBuildComplete
  {
    get{return m_buildComplete;}
  }
  #endregion

  public int rivalsAmount
  {
    get { return m_rivalsAmount; }
  }

  /// <summary>
  /// Runs in the editor when inspector values change. It warns if the race camera lacks the
  /// MainCamera tag, re-collects the race parts and renames them Part_1, Part_2 and so on, so each
  /// name is its stage index plus one.
  /// </summary>
  void OnValidate()
  {
    if (!m_cameraMaster.mainCameraRace.CompareTag("MainCamera"))
    {
      Debug.Log ("<color=orange>This might not be the main camera</color>");
    }

    if (m_tutorialPartsParent != null)
    {
      m_raceFeatures = m_tutorialPartsParent.GetComponentsInChildren<RaceFeatures_model>();
      for (int ii = 0; ii < m_raceFeatures.Length; ii++)
      {
        m_raceFeatures[ii].name = "Part_" + (ii + 1);
      }
    }
  }

  /// <summary>
  /// Only starts the graphics load; the build continues in OnGraphicScenesLoaded, and
  /// onBuildComplete is raised from BuildGameplay.
  /// </summary>
  public override void BuildLevel()
  {
    BuildGraphicScenes();
  }

  /// <summary>
  /// levelStage must be a valid index into m_raceFeatures. Steps run in order so that the tutorial
  /// master receives the newly spawned cars and detector view, and the part count as its last
  /// argument.
  /// </summary>
  public void RebuildLevel(int levelStage)
  {
    EnableStage (levelStage);
      BuildTrack(levelStage);
      BuildRacers(levelStage);
      BuildCarPowers(levelStage);
      m_tutorialMaster.InitLevelMaster(
        m_hudTutorial,
        m_powersDetectorView,
        m_raceFeatures[levelStage].startTrigger.GetComponent<TriggerRace_ctrl>(),
        m_raceFeatures[levelStage].finishTrigger.GetComponent<TriggerRace_ctrl>(),
        m_raceFeatures[levelStage].triggerStopSys,
        m_carPlayer, m_carRivals,
        m_raceFeatures.Length);

    // Cameras are re-initialized on every rebuild because BuildRacers has replaced the player car
    // instance.
    m_cameraMaster.InitCameras (m_raceStatus, m_carPlayer);

    m_buildComplete = true;
    }

  public override void CancelBuild()
  {
  }

  /// <summary>
  /// Subscribes before calling LoadGraphicsScenes, so a load that finishes at once still reaches
  /// the handler.
  /// </summary>
  void BuildGraphicScenes()
  {
    //De momento, si no hay escenas que cargar, puedes eliminar esto
    m_trackMaster.onTrackGraphicsLoaded += OnGraphicScenesLoaded;
    m_trackMaster.LoadGraphicsScenes();
  }

  void OnGraphicScenesLoaded()
  {
    // Unsubscribes first, so any later graphics load does not run BuildGameplay a second time.
    m_trackMaster.onTrackGraphicsLoaded -= OnGraphicScenesLoaded;
    BuildGameplay();
  }

  void BuildGameplay()
  {
    // Assigned before the first RebuildLevel, so the tutorial master can trigger later stages.
    m_tutorialMaster.onRebuildLevel = RebuildLevel;

    //-----------------
    // Escribe en persistencia
    WritePersistence();

    // init hud master
    Gameplay_persist.currLevelHUD.InitHudMaster();

    //instatiate all the rest
    BuildBurnout();
    // Runs after WritePersistence and the HUD and burnout setup; BuildRacers and BuildCarPowers
    // read user and rival data from CurrSession_persist.
    RebuildLevel(0);

    //-----------------

    //FIN
    if (onBuildComplete != null)
    {
      // Raised once, after stage 0 has been fully built.
      onBuildComplete();
    }
  }

  /// <summary>
  /// Makes sure session data exists and stores the inspector opponents list, so the racer and power
  /// builders can query CurrSession_persist.
  /// </summary>
  void WritePersistence()
  {
    //User data one one character, for testing purposes
    if (CurrSession_persist.gameData == null)
    {
      // Only when the session has no game data, it parses the bundled login JSON and takes both
      // its general parameters and its user data from it.
      Api4.APIModelUserData_Res jsonObject = JsonUtility.FromJson<Api4.APIModelUserData_Res> (HE_BurnedDataBaseJson.jsonLogin2);
      CurrSession_persist.gameData = jsonObject.generalParameters;
      CurrSession_persist.userData = jsonObject.userData;
    }

    //---------------------------------------------
    //Challenge setup in persistence
    CurrSession_persist.opponents = m_opponents;
    //---------------------------------------------
  }

  /// <summary>
  /// Exactly one part is active after this loop, the one at levelStage; every other part is
  /// deactivated.
  /// </summary>
  void EnableStage(int levelStage)
  {
    //Total enable
    for (int ii = 0; ii < m_raceFeatures.Length; ii++)
    {
        if (ii == levelStage)
        {
            m_raceFeatures[ii].gameObject.SetActive(true);
        }
        else
        {
            m_raceFeatures[ii].gameObject.SetActive(false);
        }
    }

    m_raceFeatures[levelStage].startPositions.InitStartingPositions();
    // The player takes one start slot. For example, 4 child start points give 3 rivals.
    m_rivalsAmount = m_raceFeatures[levelStage].startPositions.transform.childCount - 1;
  }

  void BuildTrack(int levelStage)
  {
    // Passes levelStage + 1, so stage 0 initializes the track with the value 1.
    m_trackMaster.InitTrack (m_trackDesign, (levelStage + 1), 0, true);
  }

  void BuildRacers(int levelStage)
  {
    // Removes the car from the previous stage. Unity's Destroy is deferred to the end of the
    // frame, so the old and new cars briefly coexist.
    if (m_carPlayer != null)
    {
      Destroy (m_carPlayer.gameObject);
    }

    ICarGameOrders initCarGameOrdersCtrl;
    RSP.Character_smodel selectedCharacter;

    int playerPos = 0;
    // Picks the player's grid slot. With 5 rivals (6 slots), First gives 0, Middle gives 5 / 2 = 2
    // and Last gives 5, the final slot. Any other value leaves 0.
    switch (m_raceFeatures[levelStage].gridPosition)
    {
      case GridPosition.First:
        playerPos = 0;
        break;
      case GridPosition.Middle:
        playerPos = m_rivalsAmount / 2;
        break;
      case GridPosition.Last:
        playerPos = m_rivalsAmount;
        break;
    }

    //Player
    m_carPlayer =
      Instantiate(
        m_prefabFunctionalCar,
        m_raceFeatures[levelStage].startPositions.GetPos(playerPos),
        m_raceFeatures[levelStage].startPositions.GetRot(playerPos),
        m_carsParent);

    initCarGameOrdersCtrl = m_carPlayer.GetComponent<ICarGameOrders>();

    // A tag that does not resolve to a character falls back to defaultCharacter.
    m_charactersSetup.GetCharacter (m_currCarInfoSelected.characterTag, out selectedCharacter);
    if (selectedCharacter == null)
    {
      selectedCharacter = m_charactersSetup.defaultCharacter;
    }
    RSP.UserInfo_smodel userInfo = CurrSession_persist.GPPlayerGetUserInfo();
    // Only the player gets the human input update delegate; rivals pass null and switch to
    // autopilot instead.
    initCarGameOrdersCtrl.InitCar (
      "Racer1_Player",
      userInfo,
      selectedCharacter.gameplaySkinPrefab,
      m_carGameStats,
      m_raceStatus,
      m_inputHumanCtrl.HuInputUpdate);

    m_carPlayer.name = m_carPlayer.vehicleName + " (Clone)";
    m_carPlayer.carPos.roadPath = m_roadPath;
    // Links the player's item bag to the coins view found under the HUD parent.
    m_carPlayer.GetComponentInChildren<ItemsBag_model>().coinsHUD = m_parentHUD.GetComponentInChildren<UICoinsInGame_view>();
    CarPowersDetector_ctrl detectorCtrl = m_carPlayer.GetComponentInChildren<CarPowersDetector_ctrl>();
    // The returned detector view is kept and passed to the tutorial master in RebuildLevel.
    m_powersDetectorView = detectorCtrl.InitDetector (m_carPlayer, m_prefabUIPowersDetector);

    // The slide input UI is wired only when the input object has a CarInputHuSlide_ctrl component.
    if (m_inputHumanCtrl.GetComponent<CarInputHuSlide_ctrl>() != null)
    {
      m_inputHumanCtrl.GetComponent<CarInputHuSlide_ctrl>().SetUIElement(m_hudTutorial.hudCarInputSlideView);
    }

    // BuildCarHud sets the shared static billboard camera to the race camera.
    BuildCarHud (m_carPlayer, userInfo.userProfile.userName);

    // Destroys the previous stage's rivals before the list is replaced with an empty one.
    for (int ii = 0; ii < m_carRivals.Count; ii++)
    {
      Destroy (m_carRivals[ii].gameObject);
    }

    m_carRivals = new List<CarMaster3_ctrl>(0);
    RSP.UserInfo_smodel userRival;
    int driverPos = 0;
    // driverPos walks the start slots and skips the player's slot. For playerPos 2 with 3 rivals:
    // ii 0 takes slot 0, ii 1 takes slot 1, ii 2 finds driverPos 2, bumps it and takes slot 3.
    for (int ii = 0; ii < m_rivalsAmount; ii++)
    {
      if (driverPos == playerPos) driverPos++;

      m_carRivals.Add(
        Instantiate(
          m_prefabFunctionalCar,
          m_raceFeatures[levelStage].startPositions.GetPos(driverPos),
          m_raceFeatures[levelStage].startPositions.GetRot(driverPos),
          m_carsParent));

      initCarGameOrdersCtrl = m_carRivals[ii].GetComponent<ICarGameOrders>();

      // Rival ii reads its car and user info from the session by the same index and is named
      // Racer(ii+2)_Rival, because Racer1 is the player.
      m_charactersSetup.GetCharacter(CurrSession_persist.GPRivalGetCarInfo(ii).characterTag, out selectedCharacter);
      if (selectedCharacter == null)
      {
        selectedCharacter = m_charactersSetup.defaultCharacter;
      }
      userRival = CurrSession_persist.GPRivalGetUserInfo(ii);
      initCarGameOrdersCtrl.InitCar(
        "Racer" + (ii+2) + "_Rival",
        userRival,
        selectedCharacter.gameplaySkinPrefab,
        m_carGameStats,
        m_raceStatus,
        null);

      initCarGameOrdersCtrl.SetAutoPilot(true);
      m_carRivals[ii].name = m_carRivals[ii].vehicleName + " (Clone)";
      m_carRivals[ii].carPos.roadPath = m_roadPath;

      BuildCarHud(m_carRivals[ii], userRival.userProfile.userName);
      driverPos++;
    }
  }

  void BuildCarHud(CarMaster3_ctrl car, string userName)
  {
    UICanvasBillboard_view.targetCamera = m_cameraMaster.mainCameraRace;
  }

    void BuildCarPowers(int levelStage)
    {
        // Destroys every active PowerBhvMove_ctrl object still in the scene, such as those left
        // from the previous stage, before powers are reset.
        PowerBhvMove_ctrl[] powerBhvMoves = FindObjectsOfType<PowerBhvMove_ctrl>();
        for (int ii = 0; ii < powerBhvMoves.Length; ii++)
        {
            Destroy(powerBhvMoves[ii].gameObject);
        }

        ICarGameOrders initCarGameOrdersCtrl;

        //--------------------------------------------------------
        //Ammunition ---------------------------------------------
        //0-oil
        //1-speed
        //2-shield
        //3-missile
        //4-mine

        switch (levelStage)
        {
            // Stage 2 gives m_singlePowersAvailable uses to index 0 only and zero to all others;
            // stages 3 and 4 do the same for indices 1 and 3.
            case 2: //Oil obstacle: single power
                for (int ii = 0; ii < m_playerPowersInfo.Count; ii++)
                {
                    m_playerPowersInfo[ii].userPowerUpInfo.availableUses = (ii == 0) ? m_singlePowersAvailable : 0;
                }
                break;
            case 3: //Speed: single power
                for (int ii = 0; ii < m_playerPowersInfo.Count; ii++)
                {
                    m_playerPowersInfo[ii].userPowerUpInfo.availableUses = (ii == 1) ? m_singlePowersAvailable : 0;
                }
                break;
            case 4: //Missile: single power
                for (int ii = 0; ii < m_playerPowersInfo.Count; ii++)
                {
                    m_playerPowersInfo[ii].userPowerUpInfo.availableUses = (ii == 3) ? m_singlePowersAvailable : 0;
                }
                break;
            // Stage 5 sets every power to m_racePowersAvailable uses.
            case 5: //Race
                for (int ii = 0; ii < m_playerPowersInfo.Count; ii++)
                {
                    m_playerPowersInfo[ii].userPowerUpInfo.availableUses = m_racePowersAvailable;
                }
                break;
            // Stages 0 and 1, and any stage above 5, leave the player with zero uses of every
            // power.
            default:
                for (int ii = 0; ii < m_playerPowersInfo.Count; ii++)
                {
                    m_playerPowersInfo[ii].userPowerUpInfo.availableUses = 0;
                }
                break;
        }
        //--------------------------------------------------------

        //LOCAL DATA VARIABLES CONFIG
        List<RSP.PowerUpInfoGameplay_smodel> powersListGameplay = new List<RSP.PowerUpInfoGameplay_smodel>();
        for (int ii = 0; ii < m_playerPowersInfo.Count; ii++)
        {
            // Fills each entry's gamePowerUpInfo from the session by its code before wrapping it,
            // so the gameplay model is built from complete data.
            CurrSession_persist.GetGamePowerUpInfo(m_playerPowersInfo[ii].userPowerUpInfo.code, out m_playerPowersInfo[ii].gamePowerUpInfo);
            powersListGameplay.Add(new RSP.PowerUpInfoGameplay_smodel(m_playerPowersInfo[ii], m_powerupManager));
        }

        //Player -> controlled variables
        initCarGameOrdersCtrl = m_carPlayer.GetComponent<ICarGameOrders>();
        // The player's powers are set up with the HUD energy bar and the powers panel; rivals get
        // null for both.
        initCarGameOrdersCtrl.InitPowerCtrls(
          m_raceStatus,
          powersListGameplay,
          true,
          Gameplay_persist.currLevelHUD.hudEnergyBar,
          m_parentHUD.GetComponentInChildren<UIPowersPanel_view>());

        // The recharge override applies only to the tutorial stages below 5, for the player and
        // for each rival.
        if (levelStage < 5)
        {
            CarPowerLauncher_ctrl launcherCtrl = m_carPlayer.GetComponentInChildren<CarPowerLauncher_ctrl>();
            //DASH: Puedo poder los tiempos desde el editor
            launcherCtrl.rechargePeriod = m_energyRechargePeriod;
        }
        //Rivals -> random variables
        List<RSP.PowerUpInfoGameplay_smodel> powersListGameRivals = new List<RSP.PowerUpInfoGameplay_smodel>();
        for (int ii = 0; ii < m_carRivals.Count; ii++)
        {
            // One list is reused for all rivals; it is cleared and refilled from the session for
            // each rival.
            powersListGameRivals.Clear();
            for (int ij = 0; ij < CurrSession_persist.GPRivalPowerUpsCount(ii); ij++)
            {
                RSP.PowerUpInfo_smodel power = CurrSession_persist.GPRivalGetPowerUp(ii, ij);
                powersListGameRivals.Add(new RSP.PowerUpInfoGameplay_smodel(power, m_powerupManager));
            }
            initCarGameOrdersCtrl = m_carRivals[ii].GetComponent<ICarGameOrders>();
            initCarGameOrdersCtrl.InitPowerCtrls(
              m_raceStatus,
              powersListGameRivals,
              false,
              null,
              null);

            if (levelStage < 5)
            {
                CarPowerLauncher_ctrl launcherCtrl = m_carRivals[ii].GetComponentInChildren<CarPowerLauncher_ctrl>();
                launcherCtrl.rechargePeriod = m_energyRechargePeriod;
            }

            CarPowerAIBasic_ctrl aiCtrl = m_carRivals[ii].GetComponentInChildren<CarPowerAIBasic_ctrl>();
            // The AI gets the start and finish triggers of the active part.
            aiCtrl.InitReferences(m_raceFeatures[levelStage].startTrigger, m_raceFeatures[levelStage].finishTrigger);

            // Stages 0, 1, 2 and 4 use the Null AI setup, stage 3 the Offensive setup and stage 5
            // the Race setup; any other stage sets no curves. rivalsPowerUpsSetup is indexed by
            // rival and rivalSetup by power feature, so each setup asset needs entries for every
            // rival and every powerFeatures slot.
            switch (levelStage)
            {
                case 0: //No obstacles yet, no powers yet
                    aiCtrl.SetProbabilityCurves(
                      m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].positionVsProbability,
                      m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].raceAmountVsProbability,
                      m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].contextVsProbability);

                    for (int ij = 0; ij < aiCtrl.powerFeatures.Length; ij++)
                    {
                        aiCtrl.SetPowerAIFeatures(
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].powerUpType,
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].minRevPeriod,
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].maxRevPeriod,
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].smartness);
                    }
                    break;
                case 1: //With obstacles, but no powers yet
                    aiCtrl.SetProbabilityCurves(
                      m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].positionVsProbability,
                      m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].raceAmountVsProbability,
                      m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].contextVsProbability);

                    for (int ij = 0; ij < aiCtrl.powerFeatures.Length; ij++)
                    {
                        aiCtrl.SetPowerAIFeatures(
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].powerUpType,
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].minRevPeriod,
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].maxRevPeriod,
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].smartness);
                    }
                    break;
                case 2: //Oil obstacle: single power
                    aiCtrl.SetProbabilityCurves(
                      m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].positionVsProbability,
                      m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].raceAmountVsProbability,
                      m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].contextVsProbability);

                    for (int ij = 0; ij < aiCtrl.powerFeatures.Length; ij++)
                    {
                        aiCtrl.SetPowerAIFeatures(
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].powerUpType,
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].minRevPeriod,
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].maxRevPeriod,
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].smartness);
                    }
                    break;
                case 3: //Speed: single power
                    aiCtrl.SetProbabilityCurves(
                      m_powerUpsIASetupOffensive.rivalsPowerUpsSetup[ii].positionVsProbability,
                      m_powerUpsIASetupOffensive.rivalsPowerUpsSetup[ii].raceAmountVsProbability,
                      m_powerUpsIASetupOffensive.rivalsPowerUpsSetup[ii].contextVsProbability);

                    for (int ij = 0; ij < aiCtrl.powerFeatures.Length; ij++)
                    {
                        aiCtrl.SetPowerAIFeatures(
                            m_powerUpsIASetupOffensive.rivalsPowerUpsSetup[ii].rivalSetup[ij].powerUpType,
                            m_powerUpsIASetupOffensive.rivalsPowerUpsSetup[ii].rivalSetup[ij].minRevPeriod,
                            m_powerUpsIASetupOffensive.rivalsPowerUpsSetup[ii].rivalSetup[ij].maxRevPeriod,
                            m_powerUpsIASetupOffensive.rivalsPowerUpsSetup[ii].rivalSetup[ij].smartness);
                    }
                    break;
                case 4: //Missile: single power
                    aiCtrl.SetProbabilityCurves(
                      m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].positionVsProbability,
                      m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].raceAmountVsProbability,
                      m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].contextVsProbability);

                    for (int ij = 0; ij < aiCtrl.powerFeatures.Length; ij++)
                    {
                        aiCtrl.SetPowerAIFeatures(
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].powerUpType,
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].minRevPeriod,
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].maxRevPeriod,
                          m_powerUpsIASetupNull.rivalsPowerUpsSetup[ii].rivalSetup[ij].smartness);
                    }
                    break;
                case 5: //Race
                    aiCtrl.SetProbabilityCurves(
                      m_powerUpsIASetupRace.rivalsPowerUpsSetup[ii].positionVsProbability,
                      m_powerUpsIASetupRace.rivalsPowerUpsSetup[ii].raceAmountVsProbability,
                      m_powerUpsIASetupRace.rivalsPowerUpsSetup[ii].contextVsProbability);

                    for (int ij = 0; ij < aiCtrl.powerFeatures.Length; ij++)
                    {
                        aiCtrl.SetPowerAIFeatures(
                          m_powerUpsIASetupRace.rivalsPowerUpsSetup[ii].rivalSetup[ij].powerUpType,
                          m_powerUpsIASetupRace.rivalsPowerUpsSetup[ii].rivalSetup[ij].minRevPeriod,
                          m_powerUpsIASetupRace.rivalsPowerUpsSetup[ii].rivalSetup[ij].maxRevPeriod,
                          m_powerUpsIASetupRace.rivalsPowerUpsSetup[ii].rivalSetup[ij].smartness);
                    }
                    break;
            }
        }
    }

  /// <summary>
  /// Wires the burnout controller to the burnout and start counter views under the HUD parent and
  /// takes its accel input from the burnout view. Init runs only after these references are set.
  /// Called once, before stage 0 is built.
  /// </summary>
  void BuildBurnout()
  {
    m_raceBurnout.burnoutHUD = m_parentHUD.GetComponentInChildren<UIBurnout_view>();
    m_raceBurnout.counterHUD = m_parentHUD.GetComponentInChildren<UIStartCounter_view>();
    m_raceBurnout.m_accelInput = m_raceBurnout.burnoutHUD.accelInput;

    m_raceBurnout.Init();
  }
}
