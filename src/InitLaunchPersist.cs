/*
 * Seeds UI_persist with default category info when this object wakes: points and race counters at
 * zero, ten races, ascent and decline thresholds of 50 and 20, a top of 100 and category 1. It
 * also resets the last points won and marks coins as updated.
 */
using UnityEngine;

public class InitLaunchPersist : MonoBehaviour
{
  	void Awake ()
    {
        UI_persist.oldInfoCategory = new RSP.CategoryInfoBar_smodel();
        UI_persist.oldInfoCategory.points           = 0;
        UI_persist.oldInfoCategory.CurrRace         = 0;
        UI_persist.oldInfoCategory.maximumRaces     = 10;
        UI_persist.oldInfoCategory.pointsForAscent  = 50;
        UI_persist.oldInfoCategory.pointsForDecline = 20;
        UI_persist.oldInfoCategory.topPoints        = 100;
        UI_persist.oldInfoCategory.userCategory     = 1;
        // Six per-position values are appended in the order 10, 8, 6, 4, 2, 1.
        UI_persist.oldInfoCategory.pointsPerPosition.Add(10);
        UI_persist.oldInfoCategory.pointsPerPosition.Add(8);
        UI_persist.oldInfoCategory.pointsPerPosition.Add(6);
        UI_persist.oldInfoCategory.pointsPerPosition.Add(4);
        UI_persist.oldInfoCategory.pointsPerPosition.Add(2);
        UI_persist.oldInfoCategory.pointsPerPosition.Add(1);

        UI_persist.lastPointsWon = 0;

        UI_persist.coinsUpdated = true;
    }

}
