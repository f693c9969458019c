/*
 * Runs the lifecycle of a race level. Awake finds the results maker and the race status and
 * registers this object as the current level master. A coroutine polls each frame until the race
 * parts are assigned, then Init wires the trigger, burnout and prologue events and fires the
 * initialisation callbacks. StartLevel either plays the camera prologue or skips it. The end of
 * the prologue starts the burnout, and the end of the burnout starts the race. Finish-line hits
 * record the winner, and the player's finish leads to RaceFinish, which saves the results and
 * later calls FinishLevel. OnDestroy clears the shared static state and events.
 */
using UnityEngine;
using System;
using System.Collections;
using LorbeNix;
using BWGameUtilities;

public class LevelMasterRace_ctrl : LevelMaster_ctrl {

		public RaceStatusDuel_model raceStatus;
		public TriggerRace_ctrl triggerStart;
		public TriggerRace_ctrl triggerFinish;
		public TriggerStopSystem_ctrl triggerStopSystem;
		public RaceBurnout_ctrl burnoutCtrl;
        public UISteeringButtons_view hudCarInput;

	//Players
		public CarMaster3_ctrl player;
		public CarMaster3_ctrl[] rivals;
		public bool weHaveAWinner;
		public CarMaster3_ctrl winnerRacer;

	//Extra stuff.
		public CameraMaster_ctrl cameraMaster;
        public AudioSource musicGameplay;

		// Components:
        [SerializeField]
        [ReadOnly]
		private ResultsMaker_ctrl m_resultMaker;
		public Audio_smodel finishAudioWin;
		public Audio_smodel finishAudioLose;
		// Control flow:
        [SerializeField]
        [ReadOnly]
        private bool m_isAllInitialized;
        [SerializeField]
        [ReadOnly]
        private bool m_isPaused;
        public Action onStartRace;
        public Action onFinishRace;

	// Tools:
		public float m_finishDelay = 2f;
		public LayerMask carsLayers = -1;
        [SerializeField]
        private bool m_jumpPrologue;

//-------------------------------

        public override bool IsAllInitialized
        {
            get { return m_isAllInitialized; }
        }

        public override bool IsPaused
        {
            get { return m_isPaused; }
        }




	private void Awake()
	{
		m_resultMaker = GetComponent<ResultsMaker_ctrl>();
        if(!raceStatus)
        {
            raceStatus = GetComponent<RaceStatusDuel_model>();
        }

		// Registers here only if no master is set yet. WaitForInitialization later assigns it
		// unconditionally.
		if (Gameplay_persist.currlevelMaster == null){
			Gameplay_persist.currlevelMaster = this;
		}		
	}



	private void Start()
	{
		StartCoroutine("WaitForInitialization");
	}



	private IEnumerator WaitForInitialization()
	{
		// Polls once per frame until the race's parts (set in the scene or by a builder) are in place.
		while (!m_isAllInitialized){
			DDebug.Log("Waiting...");
			yield return null;
			// The check runs after the yield, so at least one frame passes even when everything is
			// already assigned. triggerStopSystem, hudCarInput and musicGameplay are not part of
			// this check.
			m_isAllInitialized = raceStatus != null && triggerStart != null && triggerFinish != null && burnoutCtrl != null;
		}
		
		Gameplay_persist.isLevelLoadedAndReady = true;
		Gameplay_persist.currlevelMaster = this;	

		// Init subscribes to the triggers and the burnout, so it may run only after the loop has
		// confirmed they are set.
		Init();

		if (onInitilizationDone != null){
			onInitilizationDone();
		}
		if (LevelMaster_ctrl.onInitilizationDoneGlobal != null){
			onInitilizationDoneGlobal();
		}
	}



	public void Init()
	{
		triggerStart.onRacerEnter  += OnRacerCrossesStartLine;
		triggerFinish.onRacerEnter += OnRacerCrossesFinishLine;
		triggerFinish.onTriggerEnter += OnTriggerFinish;
		triggerStart.onTriggerEnter += OnTriggerStart;

        burnoutCtrl.onFinishBurnout.AddListener((float burnoutResult) => { OnFinishBurnout(burnoutResult); });
		// A static event, which is cleared with all the others in OnDestroy.
		Gameplay_events.onFinishPrologue += OnFinishPrologue;

	}



	private void Update()
	{
	}



	public void Debug_InstaWin()
	{
		weHaveAWinner = true;
		winnerRacer = player;
		RaceFinish();
	}



	public void Debug_InstaLose()
	{
		weHaveAWinner = true;
		// Requires at least one rival.
		winnerRacer = rivals[0];
		RaceFinish();
	}



	private void OnTriggerFinish(Collider racer)
	{
		// Acts only on colliders whose layer is in carsLayers and that have a car controller on
		// themselves or a parent.
		if(DMask.CheckMask(racer.gameObject.layer ,carsLayers.value))
		{
			CarMaster3_ctrl _racer = racer.GetComponentInParent<CarMaster3_ctrl>();
			if(_racer != null)
			{
				// The first car through the finish is kept as the winner. Later cars are only
				// registered.
				if(!weHaveAWinner){
					weHaveAWinner = true;
					winnerRacer = _racer;
				}
				raceStatus.RegisterFinish(_racer.carPos);
				if (Gameplay_events.onRacerCrossesFinishLine != null) Gameplay_events.onRacerCrossesFinishLine(_racer);


			// Calls FLOW:
				triggerStopSystem.EnableSingleStopTrigger(true, _racer, raceStatus.GetPositionInTheRaceOf(_racer.carPos));

				if(_racer.CompareTag("RivalHuman"))
				{
				}
				
				if(_racer.CompareTag("Player"))
				{
					DDebug.Log("PlayerFinish");
					// Unity's string-based Invoke calls RaceFinish after 0.1 s, so the method must
					// keep this exact name.
					Invoke("RaceFinish", 0.1f);
				}
			}
		}
	}



	private void OnTriggerStart(Collider racer)
	{
    // Debugs:
		if (racer.CompareTag("Player"))
		{
			DDebug.Log("PlayerStart");
		}
	}



	private void OnRacerCrossesStartLine(PositionOverPath_model carPostion)
	{		
	}



	private void OnRacerCrossesFinishLine(PositionOverPath_model carPostion)
	{
	}



	private void OnFinishBurnout(float burnoutResult)
	{
		if(!musicGameplay.isPlaying){
			musicGameplay.Play();
		}
		Gameplay_persist.currLevelHUD.ShowPowersPanel();
		if (onStartRace != null){
			onStartRace();
		}
		if (Gameplay_events.onStartRace != null) Gameplay_events.onStartRace();
        hudCarInput.ShowUI();
	}



	private void OnFinishPrologue()
	{
		cameraMaster.EnableRaceCamera(true);
		burnoutCtrl.StartBurnout();
		if (onStartLevel != null){
			onStartLevel();
		}
        Gameplay_persist.currLevelHUD.foregroundPanel.EnableTap(false);
	}



	private void RaceFinish()
	{
		m_resultMaker.CreateAndSaveResults( (saved) => {
			// Runs when the maker reports saving, after it has set lastRaceResult. FinishLevel
			// follows after m_finishDelay, 2 s by default.
			Invoke("FinishLevel", m_finishDelay);

			if (Gameplay_persist.lastRaceResult.isWinner){
                BWGameUtilities.PlaySound.PlayOneShot(finishAudioWin.GetAudio());
			}
			else{
				BWGameUtilities.PlaySound.PlayOneShot(finishAudioLose.GetAudio());
			}
		});



		// These steps run right away. With a maker that saves later, such as the time-trial one
		// after 0.3 s, they run before the callback.
		if(musicGameplay.isPlaying){
			musicGameplay.Stop();
		}
		GetRacersStatusAtTheEnd();
		if (onFinishRace != null){
			onFinishRace();
		}
	}



	private void GetRacersStatusAtTheEnd()
	{
		if(!raceStatus){
			return;
		}

		Gameplay_persist.lastRacersOrderAtEnd = new System.Collections.Generic.List<RSP.UserGameplayInfo_smodel>(0);
		// Racer indices are 1-based.
		for(int i=1; i<=raceStatus.enrolledRacersCount; i++){
			if(raceStatus.GetRacerStatus(i) == null) continue;

			IPlayerStatus playerStatus = raceStatus.GetRacerStatus(i).racerPositionOverPath.GetComponent<IPlayerStatus>();
			if(playerStatus != null){
				Gameplay_persist.lastRacersOrderAtEnd.Add(playerStatus.userGameInfo);
			}
			else{
				DDebug.Log("LevelMaster: The racer " + raceStatus.GetRacerStatus(i).racerTransform.name + " not have IPlayerStatus");
			}
		}
	}



	private void OnDestroy()
	{
		DDebug.Log("RaceUnloaded");
		Gameplay_persist.isLevelLoadedAndReady = false;
		Gameplay_persist.currlevelMaster = null;

		// Gameplay_events holds static listeners that outlive the scene, so they are cleared here.
		Gameplay_events.ClearAllEvents(); //there are listerners of these events cached, this cause warnings in the console, so when the scene is destroyed, these events need to be erased 
	}



	public override void StartLevel()
	{
		if(!musicGameplay.isPlaying){
			musicGameplay.Play();
		}
		// With m_jumpPrologue set, the prologue is skipped and the burnout starts at once.
		if (!m_jumpPrologue){
			cameraMaster.EnableRaceCamera(false);
			cameraMaster.StartTrackPrologue();
			if (cameraMaster.allowJumpCamPrologue){
				// Tapping is enabled during a skippable prologue, and OnFinishPrologue disables it
				// again.
				Gameplay_persist.currLevelHUD.foregroundPanel.EnableTap(true);
			}
		}
		else{
			OnFinishPrologue();
		}
	}



	public override void FinishLevel()
	{	
		if (onFinishLevel != null){
			onFinishLevel();
		}
		DDebug.Log("LevelFinish - Saved:");
	}



	public override void PauseLevel(bool pauseState)
	{
		m_isPaused = pauseState;
		if (onPauseLevel != null){
			onPauseLevel.Invoke(pauseState);
		}
	}
}
