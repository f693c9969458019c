/*
 * Tests of the static session start from the state SessionTest clears, and most fill it from the
 * built-in login JSON through LoginFromBurnedJson before calling one session method. Assertions
 * check both the derived selection fields, such as currCarInfoSelected and the power-up slots, and
 * the isActive flags in userData that those fields are kept in step with. Clock tests drive time
 * with EngineHost.Wait on top of a server time, and app data tests write files under the
 * persistent data path, which the base class deletes again around each test.
 */
using System.Collections.Generic;
using System.IO;
using Api4;
using RSP;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SessionTests : SessionTest
    {
        #region Funds
        [Fact]
        public void FundsCoverACostUpToTheCoinsHeld()
        {
            LoginFromBurnedJson();
            // Coins are set to exactly 100 so the boundary shows: a cost equal to the coins held
            // passes, one more fails.
            CurrSession_persist.userData.status.totalCoins = 100;

            Assert.True(CurrSession_persist.HaveEnoughFunds(100));
            Assert.False(CurrSession_persist.HaveEnoughFunds(101));
        }
        #endregion

        #region Car selection
        [Fact]
        public void SelectedCarIsReadBackAsTheOnlyActiveOne()
        {
            LoginFromBurnedJson();

            // The login owns two cars; selecting code 2 sets the tag, pairs the user's car with
            // its catalogue entry "Partyman", and leaves only the second car flagged active.
            CurrSession_persist.SelectCar(2);

            Assert.Equal(2, (int)CurrSession_persist.currentCharSelected);
            Assert.Equal(2, CurrSession_persist.currCarInfoSelected.userCarInfo.code);
            Assert.Equal("Partyman", CurrSession_persist.currCarInfoSelected.gameCarInfo.tagName);
            Assert.Equal(new[] { false, true }, CurrSession_persist.userData.userCharacters.ConvertAll(c => c.isActive).ToArray());
        }

        [Fact]
        public void ACarNotOwnedIsNotSelected()
        {
            LoginFromBurnedJson();
            // Makes the login's active car, code 1, the selection before the failed attempt.
            CurrSession_persist.UpdateSelectedCar();

            // Code 7 is not owned, so the selection stays on code 1 and that car's flag stays set.
            CurrSession_persist.SelectCar(7);

            Assert.Equal(1, (int)CurrSession_persist.currentCharSelected);
            Assert.True(CurrSession_persist.userData.userCharacters[0].isActive);
        }

        [Fact]
        public void WithNoActiveCarTheFirstOwnedOneIsSelected()
        {
            LoginFromBurnedJson();
            CurrSession_persist.userData.userCharacters.ForEach(c => c.isActive = false);

            // With no flag set, the first owned car, code 1, is chosen and flagged active.
            CurrSession_persist.UpdateSelectedCar();

            Assert.Equal(1, CurrSession_persist.currCarInfoSelected.userCarInfo.code);
            Assert.True(CurrSession_persist.userData.userCharacters[0].isActive);
        }

        [Fact]
        public void CarInfoOfACarNotOwnedIsFilledButLocked()
        {
            LoginFromBurnedJson();

            CarInfo_smodel info;
            // Returns whether the car is owned; the catalogue half of the info is filled either
            // way, while the user half stays null.
            bool owned = CurrSession_persist.GetCarInfo(5, out info);

            Assert.False(owned);
            Assert.Equal(5, info.gameCarInfo.code);
            Assert.Null(info.userCarInfo);
        }
        #endregion

        #region Power-up selection
        [Fact]
        public void PowerUpsEquippedAtLoginAreReadBackInSlots()
        {
            LoginFromBurnedJson();

            // Builds the slot list and the parallel info list from the power-ups the login marks
            // equipped; the selection tests below call it first so the slots exist.
            CurrSession_persist.UpdateSelectedPowerUps();

            Assert.Equal(new[] { PowerUpTag.Turbo, PowerUpTag.Shield, PowerUpTag.ExplosiveEggs, PowerUpTag.OilSplash }, CurrSession_persist.currPowerupsSelected.ToArray());
            Assert.Equal(4, CurrSession_persist.currPowerUpsInfoSelected.Count);
            Assert.Equal(2, CurrSession_persist.currPowerUpsInfoSelected[1].gamePowerUpInfo.code);
        }

        [Fact]
        public void SelectingAPowerUpInASlotUnequipsTheOneThere()
        {
            LoginFromBurnedJson();
            CurrSession_persist.UpdateSelectedPowerUps();

            // Bubble into slot 1 takes Shield's place: Shield's isActive is cleared and Bubble's
            // set, so userData and the slots agree.
            CurrSession_persist.SelectPowerUp((int)PowerUpTag.Bubble, 1);

            Assert.Equal(new[] { PowerUpTag.Turbo, PowerUpTag.Bubble, PowerUpTag.ExplosiveEggs, PowerUpTag.OilSplash }, CurrSession_persist.currPowerupsSelected.ToArray());
            Assert.Equal((int)PowerUpTag.Bubble, CurrSession_persist.currPowerUpsInfoSelected[1].userPowerUpInfo.code);
            Assert.False(CurrSession_persist.userData.userPowerUps.Find(p => p.code == (int)PowerUpTag.Shield).isActive);
            Assert.True(CurrSession_persist.userData.userPowerUps.Find(p => p.code == (int)PowerUpTag.Bubble).isActive);
        }

        [Fact]
        public void SelectingAnEquippedPowerUpInAnotherSlotSwapsTheTwo()
        {
            LoginFromBurnedJson();
            CurrSession_persist.UpdateSelectedPowerUps();

            // Turbo already sits in slot 0; moving it to slot 2 sends ExplosiveEggs from slot 2
            // into slot 0 instead of unequipping it.
            CurrSession_persist.SelectPowerUp((int)PowerUpTag.Turbo, 2);

            Assert.Equal(new[] { PowerUpTag.ExplosiveEggs, PowerUpTag.Shield, PowerUpTag.Turbo, PowerUpTag.OilSplash }, CurrSession_persist.currPowerupsSelected.ToArray());
            Assert.True(CurrSession_persist.userData.userPowerUps.Find(p => p.code == (int)PowerUpTag.ExplosiveEggs).isActive);
        }

        [Fact]
        public void APowerUpNotOwnedIsNotEquipped()
        {
            LoginFromBurnedJson();
            CurrSession_persist.UpdateSelectedPowerUps();

            // Totem is not owned, so slot 0 keeps Turbo.
            CurrSession_persist.SelectPowerUp((int)PowerUpTag.Totem, 0);

            Assert.Equal(PowerUpTag.Turbo, CurrSession_persist.currPowerupsSelected[0]);
        }

        [Fact]
        public void PowerUpInfoOfOneNotOwnedIsFilledButLocked()
        {
            LoginFromBurnedJson();

            PowerUpInfo_smodel info;
            // Returns false for a locked power-up but still fills the info: the catalogue entry,
            // and a user entry carrying the code with 0 uses.
            bool unlocked = CurrSession_persist.GetPowerUpInfo((int)PowerUpTag.Totem, out info);

            Assert.False(unlocked);
            Assert.Equal("Totem", info.gamePowerUpInfo.tagName);
            Assert.Equal((int)PowerUpTag.Totem, info.userPowerUpInfo.code);
            Assert.Equal(0, info.userPowerUpInfo.availableUses);
        }

        [Fact]
        public void ConsumingUsesLowersTheStockDownToZero()
        {
            LoginFromBurnedJson();

            // Turbo starts with 10 uses in the login data: 10 − 3 = 7, then taking 20 from those 7
            // stops at 0 instead of going negative; Turbo is the first entry of userPowerUps.
            Assert.Equal(7, CurrSession_persist.GPPlayerConsumePowerUp(PowerUpTag.Turbo, 3));
            Assert.Equal(0, CurrSession_persist.GPPlayerConsumePowerUp(PowerUpTag.Turbo, 20));
            Assert.Equal(0, CurrSession_persist.userData.userPowerUps[0].availableUses);
        }
        #endregion

        #region App data
        [Fact]
        public void AppDataSavedIsLoadedBack()
        {
            CurrSession_persist.appData.isTutorial1Complete = true;
            CurrSession_persist.appData.isCurrentSessions = 3;
            // Writes appData to AppData.json; the fresh object assigned next shows the values come
            // back from the file, not from memory.
            CurrSession_persist.SaveAppData();
            CurrSession_persist.appData = new AppData_smodel();

            CurrSession_persist.LoadSavedAppData();

            Assert.True(File.Exists(AppDataFile));
            Assert.True(CurrSession_persist.appData.isTutorial1Complete);
            Assert.Equal(3, CurrSession_persist.appData.isCurrentSessions);

            // Another device has its own.
            System.Environment.SetEnvironmentVariable("DEVICE_ID", GameServerFixture.NewDeviceId());
            CurrSession_persist.appData = new AppData_smodel();
            CurrSession_persist.LoadSavedAppData();
            Assert.False(CurrSession_persist.appData.isTutorial1Complete);
        }

        [Fact]
        public void WithNoSavedFileTheAppDataStays()
        {
            CurrSession_persist.appData.isTutorial6Complete = true;

            // The base class deleted the save folder, so there is no file and the in-memory flag
            // is left as it was rather than reset.
            CurrSession_persist.LoadSavedAppData();

            Assert.True(CurrSession_persist.appData.isTutorial6Complete);
        }
        #endregion

        #region Envelopes and the clock
        [Fact]
        public void TheSessionClockRunsOnFromTheServerTime()
        {
            CurrSession_persist.currServerTime = LoginTime;

            // 2.5 s after the server time the clock reads +2: elapsed time is counted in whole
            // seconds and the fraction dropped.
            EngineHost.Wait(2.5f);

            Assert.Equal(LoginTime + 2, CurrSession_persist.currentUnixTime);
        }

        [Fact]
        public void AnEnvelopeNotStartedWaitsForItsWholeTimeAndCost()
        {
            LoginFromBurnedJson();

            EnvelopInfo_smodel info;
            // Envelope 102 in the login data has not been started, so its full 900 s and full cost
            // of 30 apply.
            Assert.True(CurrSession_persist.GetEnvelopInfo(102, out info));
            int now = CurrSession_persist.currentUnixTime;

            Assert.Equal(EnvelopInfo_smodel.EnvelopeState.WaitingForUnlock, info.GetEnvelopeState(now));
            Assert.Equal(900, info.GetTimeLeft(now));
            Assert.Equal(30, info.GetCurrentCost(now));
        }

        [Fact]
        public void AnUnlockingEnvelopeCostsTheShareOfTimeLeftAndOpensWhenTheTimeIsUp()
        {
            LoginFromBurnedJson();
            EnvelopInfo_smodel info;
            CurrSession_persist.GetEnvelopInfo(103, out info);

            int now = CurrSession_persist.currentUnixTime;
            Assert.Equal(EnvelopInfo_smodel.EnvelopeState.Unlocking, info.GetEnvelopeState(now));
            // 3000 s left at login time puts the end of the unlock at LoginTime + 3000, since the
            // clock runs from the login's server time.
            Assert.Equal(3000, info.GetTimeLeft(now));
            Assert.Equal(50, info.GetCurrentCost(now));

            // Moves the server time to one second before that end, then waits past one more second
            // so the unlock time is reached and nothing is left to pay.
            CurrSession_persist.currServerTime = LoginTime + 2999;
            EngineHost.Wait(1.1f);
            now = CurrSession_persist.currentUnixTime;
            Assert.Equal(EnvelopInfo_smodel.EnvelopeState.ReadyForOpen, info.GetEnvelopeState(now));
            Assert.Equal(0, info.GetCurrentCost(now));
        }

        [Fact]
        public void TheFreeEnvelopeCountsFromItsStartTime()
        {
            LoginFromBurnedJson();

            EnvelopInfo_smodel info;
            Assert.True(CurrSession_persist.GetFreeEnvelopInfo(100, out info));

            // 14000 s left at +400 puts the end at LoginTime + 14400, the moment checked next as
            // ReadyForOpen.
            Assert.Equal(EnvelopInfo_smodel.EnvelopeState.Unlocking, info.GetEnvelopeFreeState(LoginTime + 400));
            Assert.Equal(14000, info.GetEnvelopeFreeTimeLeft(LoginTime + 400));
            Assert.Equal(EnvelopInfo_smodel.EnvelopeState.ReadyForOpen, info.GetEnvelopeFreeState(LoginTime + 14400));
        }

        [Fact]
        public void EnvelopeLookUpsSearchOnlyTheirOwnPlace()
        {
            LoginFromBurnedJson();
            EnvelopInfo_smodel info;

            // 104 is a store envelope and 101 a tutorial one, so the general and free look-ups
            // miss them, and a miss leaves info null.
            Assert.True(CurrSession_persist.GetStoreEnvelopInfo(104, out info));
            Assert.Equal(3, info.gameEnvelopeInfo.code);
            Assert.True(CurrSession_persist.GetTutorialEnvelopInfo(101, out info));
            Assert.False(CurrSession_persist.GetEnvelopInfo(104, out info));
            Assert.Null(info);
            Assert.False(CurrSession_persist.GetFreeEnvelopInfo(101, out info));
        }

        [Fact]
        public void CleaningTheWonEnvelopeLeavesNoContent()
        {
            // Content starts empty after the reset; one power-up entry is added so the clean has
            // something to remove.
            CurrSession_persist.lastEnvelopContentWon.powerUps.Add(new StatsForPowerUp_smodel());
            CurrSession_persist.userEnvelopeWon = new UserEnvelop_smodel();

            CurrSession_persist.CleanWonEnvelop();

            Assert.Equal(0, CurrSession_persist.lastEnvelopContentWon.GetContentCount());
            Assert.Null(CurrSession_persist.userEnvelopeWon);
        }
        #endregion

        #region Race
        [Fact]
        public void RivalsCarryOnlyTheirEquippedPowerUps()
        {
            LoginFromBurnedJson();
            // The rival's car code 3 is resolved through the login's catalogue, which gives
            // "Clay".
            ChallengeOpponent_pRes rival = new ChallengeOpponent_pRes();
            rival.user = new User_smodel { playerId = 42 };
            rival.profile = new UserProfile_smodel { userName = "Rival" };
            rival.charUserSelected = new UserCharacter_smodel { code = 3 };
            rival.userPowerUps = new List<UserPowerUps_smodel>
            {
                new UserPowerUps_smodel { code = 1, isActive = false },
                new UserPowerUps_smodel { code = 9, isActive = true },
            };
            // Rival look-ups index into this list, so rival 0 is this one.
            CurrSession_persist.opponents = new List<ChallengeOpponent_pRes> { rival };

            Assert.Equal(42, CurrSession_persist.GPRivalGetUserInfo(0).playerId);
            Assert.Equal("Clay", CurrSession_persist.GPRivalGetCarInfo(0).gameCarInfo.tagName);
            // Only the isActive power-up counts, so code 9 becomes the rival's power-up 0 and
            // resolves to "MegaRocket" in the catalogue.
            Assert.Equal(1, CurrSession_persist.GPRivalPowerUpsCount(0));
            Assert.Equal("MegaRocket", CurrSession_persist.GPRivalGetPowerUp(0, 0).gamePowerUpInfo.tagName);
        }
        #endregion
    }
}
