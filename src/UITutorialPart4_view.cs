/// <summary>
/// Tutorial 4, no envelopes: how races win them.
/// </summary>
public class UITutorialPart4_view : UITutorialPart_view
{
    protected override void RecordStepSeen(int step, RSP.AppData_smodel appData)
    {
        appData.isTutorial4Complete = true;
    }
}
