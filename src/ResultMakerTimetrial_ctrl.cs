/*
 * Computes and stores a time-trial race result. CreateAndSaveResults adds the caller's callback,
 * decides whether the player won, and after 0.3 s SaveResult writes the position, time and coins
 * to Gameplay_persist.lastRaceResult and reports true.
 */
using UnityEngine;
using System;
using LorbeNix;
using BWGameUtilities;

public class ResultMakerTimetrial_ctrl : ResultsMaker_ctrl {

	//public variables:
        public Chronometer_ctrl playerChrono;
		public ItemsBag_model carCoinsBag;
		public LevelMasterRace_ctrl levelMaster;
		public RaceStatus_model raceStatus;

	//private variables:
        [ReadOnly]
        [SerializeField]
        private bool m_playerWins = false;
		public Action<bool> onResultsSaved;

	// Workflow:
		public override void CreateAndSaveResults(Action<bool> onResultsSaved)
		{
			// Callbacks accumulate with +=, so each earlier caller is invoked again on every save.
			this.onResultsSaved += onResultsSaved;
			CalculateResultsByTime();
			Invoke("SaveResult", 0.3f);
		}



		private void CalculateResultsByTime()
		{
			if(levelMaster.weHaveAWinner)
			{
				int playerPosition = raceStatus.GetPositionInTheRaceOf(levelMaster.player.carPos);
				// The player wins only if some racer has finished and the player's position is
				// 0..4. For example, position 3 wins and position 5 loses.
				m_playerWins = (playerPosition >= 0 && playerPosition <= 4);
			}else{
				m_playerWins = false;
			}
			Debug.Log("playerWins =" + m_playerWins +"- winner=" + levelMaster.winnerRacer);
		}



		private void SaveResult()
		{
			Gameplay_persist.lastRaceResult = new Api4.ChallengeRaceResult_smodel();
			Gameplay_persist.lastRaceResult.isWinner = m_playerWins;
			Gameplay_persist.lastRaceResult.position = raceStatus.GetPositionInTheRaceOf(levelMaster.player.carPos);
			// Without a chronometer the time is 0, and without a coins bag the coin count is 0.
			Gameplay_persist.lastRaceResult.trackRecord = playerChrono != null ? playerChrono.currentTime : 0f;
			Gameplay_persist.lastRaceResult.collectedCoins = carCoinsBag != null ? carCoinsBag.itemsCount : 0;
			if (onResultsSaved != null) onResultsSaved(true);
		}
}
