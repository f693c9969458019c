/*
 * Holds envelope models and finds them by envelope tag, given either as the enum or as its integer
 * code. On a miss, defaultEnvelope is handed back with a false result.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewEnvelopesManager", menuName = "GameSetup/Envelopes Manager", order = 12)]
public class EnvelopesManager_scrObj : ScriptableObject
{
    public RSP.Envelope_smodel               defaultEnvelope;
    public List<RSP.Envelope_smodel>         envelopes;

    //=================================================================

    public bool Exists(int envelopeCode)
    {
        // Codes are compared with the tag's underlying integer value, so a code of 2 matches only
        // an envelope whose tag casts to 2.
        int index = envelopes.FindIndex((RSP.Envelope_smodel f) => { return (int)f.envelopeTag == envelopeCode; });
        return (index >= 0);
    }

    /// <summary>
    /// Returns true with the first match; otherwise it returns false and puts defaultEnvelope in
    /// the out value.
    /// </summary>
    public bool GetEnvelopeProperties(int envelopeCode, out RSP.Envelope_smodel envelope)
    {
        envelope = envelopes.Find((RSP.Envelope_smodel f) => { return (int)f.envelopeTag == envelopeCode; });
        if (envelope != null)
            return true;

        envelope = defaultEnvelope;
        return false;
    }

    public bool GetEnvelopeProperties(RSP.EnvelopeTag envelopeTag, out RSP.Envelope_smodel envelope)
    {
        envelope = envelopes.Find((RSP.Envelope_smodel f) => { return f.envelopeTag == envelopeTag; });
        if (envelope != null)
            return true;

        envelope = defaultEnvelope;
        return false;
    }
    
}
