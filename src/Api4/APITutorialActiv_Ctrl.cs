/*
 * Tutorial race shapes: coins collected go up, and the updated status and statistics come back.
 */
namespace Api4 {
    //Api Request
    [System.Serializable]
    public class APITutorialRaceResult_req
    {
        public int collectedCoins;
    }
    [System.Serializable]
    public class APITutorialRaceResult_res
    {
        //api
        public bool ApiRespond;
        public int serverCurrentTime;
        public UserStatus_smodel status;
        public UserStatistics_smodel statistics;
    }
}
