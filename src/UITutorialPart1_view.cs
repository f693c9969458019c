/// <summary>
/// Tutorial 1, changing a power-up in the garage: step 0 invites the change, step 1 shows the list,
/// step 2 confirms it (the tutorial is then complete).
/// </summary>
public class UITutorialPart1_view : UITutorialPart_view
{
    protected override void RecordStepSeen(int step, RSP.AppData_smodel appData)
    {
        if (step == 0)
        {
            appData.isChangePowerup = true;
        }
        else if (step == 2)
        {
            appData.isAcceptChangePowerup = true;
            appData.isTutorial1Complete = true;
        }
    }
}
