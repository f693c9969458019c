/*
 * Runs the end-of-race summary. ShowSummary finds the player in the final racer order, records
 * coins and position in Gameplay_persist.lastRaceResult, and reports the race to the server with a
 * gameplay or a tutorial request depending on the current screen. When the server answers,
 * CreateRankingRace adds the ranking rows one at a time, rescheduling itself every 0.35 seconds
 * through a shared coroutine field and the playerNumber cursor. After the last row it prepares the
 * reward panel (won envelope, coins, points) or the tutorial summary. Leaving copies those rewards
 * into UI_persist and raises Gameplay_persist.onGoToHome. Each failed request shows an alert whose
 * retry repeats that request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class SummaryRace_ctrl : MonoBehaviour 
{
	/// <summary>
	/// Final entry for the local player, taken from m_racersOrder.
	/// </summary>
	[ReadOnly]
	[SerializeField] private RSP.UserGameplayInfo_smodel m_playerGameInfo = null;

	[ReadOnly]
	[SerializeField] private List<RSP.UserGameplayInfo_smodel> m_racersOrder = new List<RSP.UserGameplayInfo_smodel>();
	
	[Header("Parameters")]
	int playerNumber = 0; 
	public bool winOrLose;
	/// <summary>
	/// Coins the player picked up, shown in the reward panel and handed on when leaving.
	/// </summary>
	int coinsCollected;
	int coinsCollectedDup;
	
	[Header("Controllers")]
	public RivalSearch_ctrl rivalSearch_Ctrl = null;
	public Messages_Ctrl messages_Ctrl 		= null;
	public Home_Ctrl homeCtrl 				= null;
	public GarageHome_ctrl garage_Ctrl 		= null;
	[SerializeField] private SceneManager_Ctrl m_sceneManagerCtrl = null;
	
	[Header("Components")]
	[SerializeField] private GameObject m_parentSummary	= null;

	[Header("Canvas")]
	public Camera cam_ui;
	public Canvas canvasHome;
	public GraphicRaycaster raycasterHomeUI;
	
	[Header("UI")]
	public UIEndTutorialSummary_view endTutorialUI 	= null;
	public UIEndRaceStatistics_view endRaceUI 		= null;
	public UIPackRewards_view packRewardUI 		 	= null;
	public GameObject loadingUI;
	public UIButton_view goHomeUI;
	
	[Header("Generals")]
	public AudioManager audioManager				= null;
	public LevelManager_scrObj levelManager 		= null;
	public GameObject characterSelection;
	[SerializeField] private BWGameUtilities.Audio_smodel audioShowPositios = new BWGameUtilities.Audio_smodel();

	/// <summary>
	/// The pending delay between ranking rows, kept so that a new chain can stop the old one.
	/// </summary>
	IEnumerator c_DelayForShowStats = null;

	void Awake()
	{
		// The home button and the tutorial summary's finish callback share the same exit. The
		// button stays hidden until the reward panel is ready.
		goHomeUI.onClick.RemoveListener(ExitOnSummary);
		goHomeUI.onClick.AddListener(ExitOnSummary);
		endTutorialUI.onFinishTutorial = ExitOnSummary;
		goHomeUI.gameObject.SetActive(false);
		
		m_parentSummary.gameObject.SetActive(false);
		
		playerNumber = 0;
	}

	public void ShowSummary()
	{
		DDebug.Log( "Summary: Mostrando summary..." );

		// Slow motion is stopped so that the summary does not run under it.
		Dfx_SlowMotion slowMotionFx =  FindObjectOfType<Dfx_SlowMotion>();
		if (slowMotionFx != null)
		{
			slowMotionFx.Stop();
		}

		m_parentSummary.gameObject.SetActive(true);
		// The loading view stays up until a server answer arrives.
		loadingUI.SetActive(true);
		UpdateRaceStats();
	}

	void UpdateRaceStats()
	{
		DDebug.Log( "Summary: Actualizando estadisticas de carrera..." );

		//Recibiendo el orden de los agentes que han participado en la carrera
		m_racersOrder = Gameplay_persist.lastRacersOrderAtEnd;

		if ( m_racersOrder == null ) {
			DDebug.Log( "Summary: Racers Orders is NULL..." );
		}

		//Buscar index del usuario en la lista de los competidores
		int playerOnListPosition = m_racersOrder.FindIndex(f => f.userInfo.playerId == CurrSession_persist.userData.user.playerId);
		
		//Guardando informacion de juego del usuario en lista de participantes
		m_playerGameInfo = m_racersOrder[playerOnListPosition];

		DDebug.Log( "Summary: Guardando Informacion de usuario" );

		if (m_playerGameInfo == null)
		{
			DDebug.Log("Summary: the user " + CurrSession_persist.userData.profile.userName + " id:" + CurrSession_persist.userData.user.playerId + " was no found in the race");
		}

		//Guardar la cantidad de monedas para la animacion
		coinsCollected = m_playerGameInfo.coinsCollected;

		DDebug.Log( "Summary: Guardando monedas recolectadas" );

		//Informacion de los sobres premio obtenidos en la carrera

		Api4.ChallengeOpponent_pRes challenge = new Api4.ChallengeOpponent_pRes();

		if ( CurrSession_persist.opponents == null ) 

		{
			DDebug.Log( "Summary: No existen oponentes" );

		}

		DDebug.Log( "Summary: Verificando cantidad de sobres" );

		//Si slots de sobres estan llenos no puede ganar mas
		int emptySlots = 0;
		// Counts the empty race envelope slots, meaning those with code 0. When none are left, the
		// reward panel is told the slots are full.
		for (int i = 0; i < CurrSession_persist.userData.userEnvelopes.raceEnvelopes.Count; i++) 
		{
			if(CurrSession_persist.userData.userEnvelopes.raceEnvelopes[i].envelope.code == 0)
			{
				emptySlots++;
			}
		}

		DDebug.Log( "Summary: En caso de que no tenga slots disponibles" );

		//Verificando cantidad de sobres
		if(emptySlots == 0)
		{
			packRewardUI.envelopSlotFull = true;
			Debug.Log("Summary - Envelope Slot are full: ");
		}
		else
		{
			packRewardUI.envelopSlotFull = false;
			Debug.Log("Summary - Envelope slots are not full: ");
		}

		// Builds a fresh result in which position is the player's index in the final order plus
		// one, e.g. index 0 gives position 1. AfterRace_Req sends this object and the ranking step
		// reads it.
		Gameplay_persist.lastRaceResult = new Api4.ChallengeRaceResult_smodel();
		Gameplay_persist.lastRaceResult.collectedCoins = coinsCollected;
		Gameplay_persist.lastRaceResult.position = playerOnListPosition + 1;
		
		DDebug.Log( "Summary: Posicion Jugador " + m_playerGameInfo.racePosition );
		DDebug.Log( "Summary: Monedas Jugador " + m_playerGameInfo.coinsCollected );
		
		DDebug.Log( "Summary: Monedas Jugador " + Gameplay_persist.lastRaceResult.collectedCoins );
		
		//Conectar con API de Gameplay o Tutorial.
		if(UI_persist.GetCurrentScreen() == RSP.ScreenName.Gameplay)
		{
			// Gameplay reports the result, driving performance, used power-ups and selected car;
			// OnUpdateUserCategoryInfo handles the answer.
			DDebug.Log( "Summary: API End Gameplay" );
			
			//Consumir FIN de carrera
			APIDataBase_Ctrl.AfterRace_Req
			(
				Gameplay_persist.lastRaceResult,
				Gameplay_persist.lastDrivePerformance,
				CurrSession_persist.GetUserPowerUpInfoUsed(), 
				CurrSession_persist.currCarInfoSelected.userCarInfo,
				OnUpdateUserCategoryInfo
			);
		}
		else if(UI_persist.GetCurrentScreen() == RSP.ScreenName.Tutorial)
		{
			// The tutorial sends only the coin count. Any other screen sends no request at all.
			DDebug.Log( "Summary: API End Tutorial" );
			RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.PAGE_TUTORIAL);
			APIGetEnvelopeTutorial();
		}
	}
	
	/// <summary>
	/// Handles the server answer for a gameplay race. The position sound plays on both outcomes.
	/// Success starts the row-by-row ranking; failure offers a retry that reruns UpdateRaceStats
	/// from the start, rebuilding lastRaceResult before sending it again.
	/// </summary>
	public void OnUpdateUserCategoryInfo(bool status, string message)
	{
		DDebug.Log("SummaryRace_API: " + message + " - " + status.ToString());

		if(audioShowPositios.IsAvalible()) BWGameUtilities.PlaySound.PlayOneShot(audioShowPositios.GetAudio());
		
		if(status)
		{
			Debug.Log("Summary - OldPoints: " + UI_persist.userOldPoints.categoryScore);
			Debug.Log("Summary - CurrPoints: " + CurrSession_persist.userData.status.categoryScore);

			Debug.Log(CurrSession_persist.userData.status.categoryCode);

			loadingUI.SetActive(false);

		 	endRaceUI.Init();
			
			//Logica para asignar los datos de los jugadores en el ranking
			CreateRankingRace();

			RSPGameAnalytics_EventNames.RegisterPostGameplayEvents();
		}
		else
		{
			DDebug.Log("SummaryRace_API: " + message + " - " + status.ToString());

			if (UI_persist.onAlertMessage != null) 
			{
				UI_persist.onAlertMessage("Failed to connect to server. Verify your connection.", UpdateRaceStats);
			}
		}
	}
	
	//Read Api tutorial -> The same profile
	void APIGetEnvelopeTutorial()
	{
		// Reads the coins from lastRaceResult, so UpdateRaceStats must have built it first. The
		// retry path calls this again with the same value.
		int collectedCoins = Gameplay_persist.lastRaceResult.collectedCoins;
		APIDataBase_Ctrl.TutorialAfterRace_Req(collectedCoins, OnGetEndTutorialInfo);
	}
	
	//Evento on response Tutorial Profile
	public void OnGetEndTutorialInfo(bool status, string message)
	{
		if(audioShowPositios.IsAvalible()) BWGameUtilities.PlaySound.PlayOneShot(audioShowPositios.GetAudio());

		if(status)
		{
			DDebug.Log("Summary SuccessServer: " + message);
			DDebug.Log("Summary SuccessServer: Tutorial terminado");
			
			DDebug.Log("Summary SuccessServer: " + message);

			loadingUI.SetActive(false);

			// When the tutorial was skipped, the ranking is not shown and the summary exits
			// straight away.
			if(Gameplay_persist.tutorialSkipped == false)
			{
				endRaceUI.Init();
				
				//Logica para asignar los datos de los jugadores en el ranking
				CreateRankingRace();
			}
			else
			{
				ExitOnSummary();
			}
		}
		else
		{
			DDebug.Log("FailedServer: " + message);
			if (UI_persist.onAlertMessage != null) 
			{
				UI_persist.onAlertMessage("Failed to connect to server. Verify your connection.", APIGetEnvelopeTutorial);
			}
		}
	}
	
	/// <summary>
	/// Credits the collected coins through the video coins request; its answer is handled the same
	/// way as the tutorial answer.
	/// </summary>
	void APIAddCoinsTutorial()
	{
		DDebug.Log("Summary: Ass coins Tutorial API");
		
		int currAmountCoinsChoosen = Gameplay_persist.lastRaceResult.collectedCoins;
		APIDataBase_Ctrl.GetApiVideoCoinsGameplay_Req(currAmountCoinsChoosen, OnAddCoinsFromTutorial);
	}
	
	public void OnAddCoinsFromTutorial(bool status, string message)
	{
		if(status)
		{
			DDebug.Log("Summary SuccessServer: " + message);
			
			loadingUI.SetActive(false);

			if(Gameplay_persist.tutorialSkipped == false)
			{
				endRaceUI.Init();
				
				//Logica para asignar los datos de los jugadores en el ranking
				CreateRankingRace();
			}
			else
			{
				ExitOnSummary();
			}
		}
		else
		{
			DDebug.Log("FailedServer: " + message);

			if (UI_persist.onAlertMessage != null) 
			{
				UI_persist.onAlertMessage("Failed to connect to server. Verify your connection.", APIAddCoinsTutorial);
			}
		}
	}
	
	
	void CreateRankingRace()
	{
		// Adds one ranking row per call and schedules the next call through WaitForRealSeconds
		// with 0.35. With six racers the rows appear at 0, 0.35 and so on up to 1.75 seconds, and
		// the seventh call reaches the else branch.
		if(playerNumber < Gameplay_persist.lastRacersOrderAtEnd.Count)
		{
			RSP.UserGameplayInfo_smodel racerInfo = Gameplay_persist.lastRacersOrderAtEnd[playerNumber];
			// Row points come from the category's pointsPerPosition at the row index, or are 0
			// when there is no old category info.
			endRaceUI.CreatePlayerStatistics(playerNumber + 1, racerInfo.userInfo.userProfile.userName, UI_persist.oldInfoCategory != null ? UI_persist.oldInfoCategory.pointsPerPosition[playerNumber] : 0);
			
			playerNumber++;
			
			//Esperar antes de ingresar al siguiente player
			if (c_DelayForShowStats != null) StopCoroutine(c_DelayForShowStats);
			c_DelayForShowStats = BWGameUtilities.CoroutineUtilities.WaitForRealSeconds(0.35f, CreateRankingRace);
			StartCoroutine(c_DelayForShowStats);
		}
		else
		{
			// Both cursors return to 0 so that a later summary starts from the first row.
			playerNumber = 0;
			endRaceUI.indexPosition = 0;

			if(UI_persist.GetCurrentScreen() == RSP.ScreenName.Gameplay)
			{
				/*
				 * Abrir el sobre obtenido en la UI
				 * */
				
				int openID;

				// The won envelope decides the reward panel. A lookup on its openId gives the tag
				// used as envelopeIndex. No envelope, or code 0, means nothing was won, with
				// envelopeIndex set to 1. If the lookup fails, the panel keeps its previous
				// envelope values.
				Api4.UserEnvelop_smodel envelopeOpenWon = CurrSession_persist.userEnvelopeWon;

				if(envelopeOpenWon != null)
				{
					openID = envelopeOpenWon.openId;
					DDebug.Log("SummaryRace: EnvelopeOpenID " + openID);
				}
				else
				{
					openID = 0;
					DDebug.Log("SummaryRace: EnvelopeOpenID is NULL" + openID);
				}

				if (envelopeOpenWon != null && envelopeOpenWon.code != 0)
				{
					DDebug.Log("SummaryRace: Code!=0 " + envelopeOpenWon.code);

					RSP.EnvelopInfo_smodel envelopInfo = new RSP.EnvelopInfo_smodel();
					if( CurrSession_persist.GetEnvelopInfo(openID, out envelopInfo) )
					{
						RSP.EnvelopeTag envTag = (RSP.EnvelopeTag)envelopInfo.gameEnvelopeInfo.code;
						packRewardUI.envelopeIndex = (int)envTag;
						packRewardUI.isEnvelopeWon = true;
					}
				} 
				else 
				{
					DDebug.Log("SummaryRace: Code=0 " + (envelopeOpenWon != null ? envelopeOpenWon.code : 0));
					
					packRewardUI.isEnvelopeWon = false;
					packRewardUI.envelopeIndex = 1;
				}
				
				// Reads the last race envelope slot, so at least one slot must exist.
				Debug.Log("SummaryRace Index New Envelop: " + CurrSession_persist.userData.userEnvelopes.raceEnvelopes[CurrSession_persist.userData.userEnvelopes.raceEnvelopes.Count-1].envelope.code);
				Debug.Log("SummaryRace Envelop Array: " + CurrSession_persist.userData.userEnvelopes.raceEnvelopes.Count);

				packRewardUI.coinsCollected = coinsCollected;
				
				//Poner puntaje del jugador
				if( Gameplay_persist.lastRaceResult.position > 0 && Gameplay_persist.lastRaceResult.position < 7 )
				{
					if(UI_persist.oldInfoCategory != null)
					{
						Debug.Log("SummaryRace: " + UI_persist.oldInfoCategory.pointsPerPosition[Gameplay_persist.lastRaceResult.position-1]);
						
						UI_persist.lastPointsWon = UI_persist.oldInfoCategory.pointsPerPosition[Gameplay_persist.lastRaceResult.position-1];
						packRewardUI.pointsEarned = UI_persist.oldInfoCategory.pointsPerPosition[Gameplay_persist.lastRaceResult.position-1];
					}
					else
					{
						UI_persist.oldInfoCategory = new RSP.CategoryInfoBar_smodel();
					}
				}

				packRewardUI.isGarage = false;
				packRewardUI.Init(false);

				// Leaving becomes possible only after the reward panel is set up.
				goHomeUI.gameObject.SetActive(true);
				
			}
			else if(UI_persist.GetCurrentScreen() == RSP.ScreenName.Tutorial)
			{
				// The tutorial summary leads out through onFinishTutorial, which Awake set to
				// ExitOnSummary.
				endTutorialUI.InitSummary();
			}
		}
	}
	
	/// <summary>
	/// Waits the given delay, then turns the UI camera, the home canvas and its raycaster back on.
	/// </summary>
	IEnumerator CameraOn(float delay)
	{
		yield return new WaitForSeconds(delay);
		cam_ui.gameObject.SetActive(true);
		canvasHome.enabled = true;
		raycasterHomeUI.enabled = true;
	}
	
	public void ExitOnSummary()
	{
		StartCoroutine( WaitForGoToHome() );
	}
	
	IEnumerator WaitForGoToHome()
	{
		
		// Cancels any pending Invoke calls on this component before leaving.
		CancelInvoke();
		
		// Even a zero wait moves the rest of the coroutine to a later frame.
		yield return new WaitForSeconds(0f);
		
		DDebug.Log("SummaryCtrl: Cargando Home....");
		
		if (UI_persist.GetCurrentScreen() == RSP.ScreenName.Gameplay)
		{
			// For a gameplay race the rewards are copied into UI_persist and flagged as pending,
			// with coins not yet updated.
			UI_persist.rewardsEndRace.coinsCollected = coinsCollected;
			UI_persist.rewardsEndRace.pointsEarned = packRewardUI.pointsEarned;
			UI_persist.rewardsEndRace.envelopeIndex = packRewardUI.envelopeIndex;
			UI_persist.rewardsEndRace.envelopSlotFull = packRewardUI.envelopSlotFull;
			UI_persist.rewardsEndRace.isEnvelopeWon = packRewardUI.isEnvelopeWon;

			UI_persist.coinsUpdated = false;
			UI_persist.rewardPending = true;
		}

		// The scene change happens only if something has subscribed to onGoToHome.
		if ( Gameplay_persist.onGoToHome != null ) Gameplay_persist.onGoToHome();
	}

}
