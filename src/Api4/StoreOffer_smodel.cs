/*
 * Store offer model holding a featured in-app value and one offer kind.
 */
using System;
namespace Api4
{
    [Serializable]
    public class StoreOffer_smodel
    {
        public int featuredInApp;
        public TypeOffer typeOffer;
        public enum TypeOffer
        {
            Default, SpecialChallenge, Powerup, Envelope, InApp
        }
    }
}
