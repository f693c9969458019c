/// <summary>
/// Tutorial 6, the free envelope is ready to open.
/// </summary>
public class UITutorialPart6_view : UITutorialPart_view
{
    protected override void RecordStepSeen(int step, RSP.AppData_smodel appData)
    {
        appData.isTutorial6Complete = true;
    }
}
