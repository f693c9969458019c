/// <summary>
/// Tutorial 2, upgrading a power-up: step 0 points at a power-up ready to upgrade, step 1 at its
/// card details, step 2 at the upgrade.
/// </summary>
public class UITutorialPart2_view : UITutorialPart_view
{
    protected override void RecordStepSeen(int step, RSP.AppData_smodel appData)
    {
        if (step == 0)
        {
            appData.isExistPowerupToUpgrade = true;
        }
        else if (step == 1)
        {
            appData.isShowPowerupCard = true;
        }
        else if (step == 2)
        {
            appData.isUpgradingPowerup = true;
        }
    }
}
