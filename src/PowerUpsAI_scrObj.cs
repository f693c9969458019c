/*
 * Holds one setup per rival for how AI opponents use power-ups. Each setup has several power-up
 * types with minimum and maximum periods and a smartness value, plus curves keyed on position,
 * race amount and context.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewPowerUpsAI", menuName = "GameSetup/PowerUpsAI", order = 14)]
public class PowerUpsAI_scrObj : ScriptableObject
{
    public RivalSetup[] rivalsPowerUpsSetup;

    [System.Serializable]
    public class RivalSetup
    {
        public PowersSetup[] rivalSetup;
        public AnimationCurve positionVsProbability;
        public AnimationCurve raceAmountVsProbability;
        public AnimationCurve contextVsProbability;

        [System.Serializable]
        public class PowersSetup
        {
            public RSP.PowerUpType powerUpType;

            public float minRevPeriod;
            public float maxRevPeriod;
            /// <summary>
            /// The inspector shows smartness as a slider from 0 to 1.
            /// </summary>
            [Range(0.0f, 1.0f)] public float smartness;
        }
    }
}
