/// <summary>
/// Tutorial 3, a power-up with no uses left: where to get more.
/// </summary>
public class UITutorialPart3_view : UITutorialPart_view
{
    protected override void RecordStepSeen(int step, RSP.AppData_smodel appData)
    {
        appData.isCeroUsesPowerup = true;
        appData.isTutorial3Complete = true;
    }
}
