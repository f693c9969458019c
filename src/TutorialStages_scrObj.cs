/*
 * Holds the tutorial's text and images as an editor-made asset and serves them by stage index, UI
 * phase and message number. Each stage has its own Start, Middle and icon arrays, while the End
 * texts are shared. The last stage in the list gets the "final" texts on a win; any stage that is
 * lost gets the retry texts. GetStageChat also stores the length of the current phase's array in
 * currActiveMsgs, so a caller can page through the messages.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewTutorialStages", menuName = "GameSetup/Tutorial Stages", order = 13)]
public class TutorialStages_scrObj : ScriptableObject
{
    [System.Serializable]
    public class SingleStage
    {
        [TextArea]  public string[] titleStartMessage;
        [TextArea]  public string[] startMessage;
        [TextArea]  public string[] middleMessage;
        public Sprite[] iconChallenge;
    }

    /// <summary>
    /// One entry for each tutorial stage, indexed by the same zero-based stage number the tutorial
    /// manager uses.
    /// </summary>
    public List<SingleStage> stageMessages;

    [TextArea]  public string titleCongratsMessage;
    [TextArea]  public string titleRetryMessage;
    [TextArea]  public string titleFinalMessage;
    [TextArea]  public string endCongratsMessage;
    [TextArea]  public string endRetryMessage;
    [TextArea]  public string endFinalMessage;

    public Sprite charIdle, charChallenging, charWinner, charLoser;

    [ReadOnly]
    public int currActiveMsgs;

    /// <summary>
    /// Only the Start and End phases have titles; Middle returns an empty string. An out-of-range
    /// stage or msgNumber throws.
    /// </summary>
    public string GetStageTitle(int stage, RSP.TutorialPhase tutorialPhase, int msgNumber, bool right = true)
    {
        string message = string.Empty;

        switch (tutorialPhase)
        {
            case RSP.TutorialPhase.Start:
                message = stageMessages[stage].titleStartMessage[msgNumber];
            break;

            case RSP.TutorialPhase.End:
                // With 6 stages, stage 5 is the last one, so a win shows the final title instead
                // of the congratulations title.
                if (stage < stageMessages.Count - 1)
                {
                    if (right)
                    {
                        message = titleCongratsMessage;
                    }
                    else
                    {
                        message = titleRetryMessage;
                    }
                }
                else
                {
                    if (right)
                    {
                        message = titleFinalMessage;
                    }
                    else
                    {
                        message = titleRetryMessage;
                    }
                }

            break;
        }

        return message;
    }

    /// <summary>
    /// Returns one chat line and records how many lines the phase has; End always has a single
    /// line.
    /// </summary>
    public string GetStageChat(int stage, RSP.TutorialPhase tutorialPhase, int msgNumber, bool right = true)
    {
        string message = string.Empty;

        switch (tutorialPhase)
        {
            case RSP.TutorialPhase.Start:
                message = stageMessages[stage].startMessage[msgNumber];
                currActiveMsgs = stageMessages[stage].startMessage.Length;
            break;

            case RSP.TutorialPhase.Middle:
                message = stageMessages[stage].middleMessage[msgNumber];
                currActiveMsgs = stageMessages[stage].middleMessage.Length;
            break;

            case RSP.TutorialPhase.End:
                currActiveMsgs = 1;

                if (stage < stageMessages.Count - 1)
                {
                    if (right)
                    {
                        message = endCongratsMessage;
                    }
                    else
                    {
                        message = endRetryMessage;
                    }
                }
                else
                {
                    if (right)
                    {
                        message = endFinalMessage;
                    }
                    else
                    {
                        message = endRetryMessage;
                    }
                }

            break;
        }

        return message;
    }

    /// <summary>
    /// No bounds check is made, so an index past the stage's icon array throws.
    /// </summary>
    public Sprite GetStageImage(int stage, int msgNumber)
    {
        return stageMessages[stage].iconChallenge[msgNumber];
    }
}
