using UnityEngine;

namespace RSP
{
    /// <summary>
    /// An envelope as the session sees it: the game's definition of its kind and the user's copy,
    /// with the unlock timer read at a given Unix time.
    /// </summary>
    [System.Serializable]
    public class EnvelopInfo_smodel
    {
        /// <summary>
        /// Waiting until the user starts its timer, counting down, or ready to open.
        /// </summary>
        public enum EnvelopeState
        {
            WaitingForUnlock,
            Unlocking,
            ReadyForOpen
        }

        public Api4.GameEnvelop_smodel gameEnvelopeInfo;
        public Api4.UserEnvelop_smodel userEnvelopeInfo;

        #region Race envelopes
        /// <summary>
        /// A start time of 0 means the timer was never started; once started, the envelope is
        /// ready when timeUnlock seconds have passed.
        /// </summary>
        public EnvelopeState GetEnvelopeState(int currUnixTime)
        {
            if (userEnvelopeInfo.startTime <= 0)
            {
                return EnvelopeState.WaitingForUnlock;
            }
            if (currUnixTime >= userEnvelopeInfo.startTime + gameEnvelopeInfo.timeUnlock)
            {
                return EnvelopeState.ReadyForOpen;
            }
            return EnvelopeState.Unlocking;
        }

        /// <summary>
        /// Seconds until the envelope is ready: the whole unlock time while waiting, the rest of
        /// it while unlocking, 0 when ready.
        /// </summary>
        public int GetTimeLeft(int currUnixTime)
        {
            switch (GetEnvelopeState(currUnixTime))
            {
                case EnvelopeState.WaitingForUnlock:
                    return gameEnvelopeInfo.timeUnlock;
                case EnvelopeState.Unlocking:
                    return userEnvelopeInfo.startTime + gameEnvelopeInfo.timeUnlock - currUnixTime;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Coins to open it now: the whole unlock cost while waiting, the share of it for the time
        /// left while unlocking (rounded up), nothing when ready.
        /// </summary>
        public int GetCurrentCost(int currUnixTime)
        {
            switch (GetEnvelopeState(currUnixTime))
            {
                case EnvelopeState.WaitingForUnlock:
                    return gameEnvelopeInfo.costUnlock;
                case EnvelopeState.Unlocking:
                    if (gameEnvelopeInfo.timeUnlock <= 0)
                    {
                        return 0;
                    }
                    return Mathf.CeilToInt(gameEnvelopeInfo.costUnlock * (float)GetTimeLeft(currUnixTime) / gameEnvelopeInfo.timeUnlock);
                default:
                    return 0;
            }
        }
        #endregion

        #region Free envelope
        /// <summary>
        /// The free envelope's timer always runs from its start time: ready once timeUnlockFree
        /// seconds have passed.
        /// </summary>
        public EnvelopeState GetEnvelopeFreeState(int currUnixTime)
        {
            return GetEnvelopeFreeTimeLeft(currUnixTime) > 0 ? EnvelopeState.Unlocking : EnvelopeState.ReadyForOpen;
        }

        public int GetEnvelopeFreeTimeLeft(int currUnixTime)
        {
            return Mathf.Max(0, userEnvelopeInfo.startTime + gameEnvelopeInfo.timeUnlockFree - currUnixTime);
        }
        #endregion
    }
}
