/// <summary>
/// Tutorial 5, a won envelope: step 0 shows it in its slot, step 1 that it is ready to open, step 2
/// that its unlock time is running; after step 1 or 2 the tutorial is complete.
/// </summary>
public class UITutorialPart5_view : UITutorialPart_view
{
    protected override void RecordStepSeen(int step, RSP.AppData_smodel appData)
    {
        if (step == 0)
        {
            appData.isEnvelopeAvalaible = true;
        }
        else
        {
            appData.isEnvelopeOpened = true;
            appData.isTutorial5Complete = true;
        }
    }
}
