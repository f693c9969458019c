using UnityEngine;

namespace RSP
{
    /// <summary>
    /// The look of one envelope kind, set in the envelopes data asset.
    /// </summary>
    [System.Serializable]
    public class Envelope_smodel
    {
        public EnvelopeTag envelopeTag;
        public Sprite imgEnvelope;
    }
}
