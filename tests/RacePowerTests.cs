using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The powers in the lane race as RaceTests builds it: the player's energy, the energy
    /// pick-ups and the power button through the real launcher (CarPowerLauncher_ctrl), the
    /// rivals' power AI (CarPowerAIBasic_ctrl) by its probability curves, and a curve trigger
    /// (RoadCurveTrigger_model) read by the lane assist.
    /// </summary>
    public class RacePowerTests : SessionTest, System.IDisposable
    {
        public new void Dispose()
        {
            RaceTests.ClearRace();
            base.Dispose();
        }

        static float Energy(CarPowerLauncher_ctrl launcher)
        {
            return GetField<float>(launcher, "m_currEnergy");
        }

        /// <summary>A box trigger across the road at z, its collider returned.</summary>
        static BoxCollider TriggerAcross(string name, float x, float z, Vector3 size)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = new Vector3(x, 1f, z);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            return box;
        }

        [Fact]
        public void ThePlayersEnergyRechargesAPickUpAddsToItAndThePowerButtonLaunchesWhenEnergyAllows()
        {
            RaceTests.LaneRace race = RaceTests.BuildLaneRace();
            CarMaster3RacerLanes_ctrl player = RaceTests.Player();
            CarPowerLauncher_ctrl launcher = player.GetComponent<CarPowerLauncher_ctrl>();
            CarPowerLauncher_ctrl.PowerCartridge_smodel cartridge = launcher.powers[0];
            UIPowerButton_view button = race.powersPanel.powerButtons[0];
            Button press = button.GetComponent<Button>();
            // The game data's cost at the power's level.
            float cost = cartridge.energyCost;
            Assert.Equal(3f, cost);
            int uses = cartridge.leftUses;
            Assert.True(uses > 1, "uses " + uses);

            // No energy is gained before the race starts.
            EngineHost.Wait(1f);
            Assert.Equal(0f, Energy(launcher));

            RaceTests.StartRace(race);
            // The track's energy pick-up in the player's lane, 25 m on; it comes back a second later.
            BoxCollider pickUpBox = GameObject.Find("EnergyItem1_25").GetComponent<BoxCollider>();
            float before = 0f, after = 0f;
            Assert.True(EngineHost.WaitUntil(() =>
            {
                if (pickUpBox.enabled) { before = Energy(launcher); return false; }
                after = Energy(launcher);
                return true;
            }, 5f), "the player never took the pick-up");
            // The pick-up's 1 over one frame's recharge.
            Assert.InRange(after - before, 1f, 1f + Time.deltaTime / launcher.rechargePeriod + 0.01f);
            Assert.InRange(player.transform.position.z, 22f, 28f);
            EngineHost.Wait(1.3f);
            Assert.True(pickUpBox.enabled);

            // Short of the cost the button does not launch; spend down to under the cost first if
            // the pick-up left enough.
            if (Energy(launcher) >= cost)
            {
                EngineHost.Step(1);
                Assert.Equal(UIPowerButton_view.PowerBtnState.Available, button.state);
                press.onClick.Invoke();
                Assert.Equal(1, player.userGameInfo.powersLaunchedCount);
                uses--;
                Assert.Equal(uses, cartridge.leftUses);
                EngineHost.Step(1);
            }
            int launched = player.userGameInfo.powersLaunchedCount;
            float short1 = Energy(launcher);
            Assert.True(short1 < cost, "energy " + short1);
            Assert.Equal(UIPowerButton_view.PowerBtnState.Cooldown, button.state);
            press.onClick.Invoke();
            Assert.Equal(launched, player.userGameInfo.powersLaunchedCount);
            Assert.InRange(Energy(launcher), short1 - 0.001f, short1 + 0.001f);

            // Recharging: 1 a second, the button turns available as the cost is reached.
            float t0 = Time.time;
            Assert.True(EngineHost.WaitUntil(() => button.state == UIPowerButton_view.PowerBtnState.Available, 4f));
            Assert.InRange(Time.time - t0, cost - short1 - 0.1f, cost - short1 + 0.1f);
            float full = Energy(launcher);
            press.onClick.Invoke();
            Assert.Equal(launched + 1, player.userGameInfo.powersLaunchedCount);
            Assert.Equal(uses - 1, cartridge.leftUses);
            Assert.InRange(Energy(launcher), full - cost - 0.01f, full - cost + 0.01f);
            // The energy spent, the button waits again.
            EngineHost.Step(1);
            Assert.Equal(UIPowerButton_view.PowerBtnState.Cooldown, button.state);
            press.onClick.Invoke();
            Assert.Equal(launched + 1, player.userGameInfo.powersLaunchedCount);
        }

        [Theory]
        [InlineData(1f, true)]
        [InlineData(0f, false)]
        public void RivalsLaunchTheirPowersByTheirProbabilityCurves(float probability, bool launches)
        {
            // Every curve at the probability given, full smartness, a revision every 0.5 to 1 s.
            RaceTests.LaneRace race = RaceTests.BuildLaneRace(categorySetup: RaceTests.CategorySetup(probability, 1f, 0.5f, 1f));
            CarMaster3RacerLanes_ctrl player = RaceTests.Player();
            Dictionary<CarMaster3_ctrl, int> launched = new Dictionary<CarMaster3_ctrl, int>();
            Gameplay_events.onLaunchPower += (car, power) =>
            {
                int n;
                launched.TryGetValue(car, out n);
                launched[car] = n + 1;
            };

            RaceTests.StartRace(race);
            EngineHost.Wait(7.5f);

            List<CarMaster3RacerLanes_ctrl> rivals = RaceTests.Cars().FindAll(c => c != player);
            Assert.Equal(3, rivals.Count);
            Assert.False(launched.ContainsKey(player), "the player's car has no power AI");
            foreach (CarMaster3RacerLanes_ctrl rival in rivals)
            {
                int n;
                launched.TryGetValue(rival, out n);
                Assert.Equal(n, rival.userGameInfo.powersLaunchedCount);
                if (launches)
                {
                    Assert.True(n >= 1, rival.vehicleName + " launched " + n);
                }
                else
                    Assert.Equal(0, n);
            }
        }

        [Fact]
        public void DrivingThroughACurveStartWithoutTurningSlowsTheCarForTheCurvesTime()
        {
            BoxCollider curveBox = TriggerAcross("CurveStart", 0f, 40f, new Vector3(12f, 4f, 4f));
            RoadCurveTrigger_model curve = curveBox.gameObject.AddComponent<RoadCurveTrigger_model>();
            curve.triggerType = RoadCurveTrigger_model.CurveTriggerType.CurveStart;
            curveBox.gameObject.SetActive(true);

            RaceTests.LaneRace race = RaceTests.BuildLaneRace();
            CarMaster3RacerLanes_ctrl player = RaceTests.Player();
            CarMoveAssistLanes_ctrl assist = player.GetComponent<CarMoveAssistLanes_ctrl>();
            float enteredAt = -1f, exitedAt = -1f;
            assist.onDriftZoneEnter += angle => enteredAt = player.transform.position.z;
            assist.onDriftZoneExit += () => exitedAt = player.transform.position.z;

            RaceTests.StartRace(race);
            Assert.True(EngineHost.WaitUntil(() => exitedAt > 0f, 6f), "the player never left the curve zone");
            Assert.InRange(enteredAt, 34f, 40f);
            Assert.InRange(exitedAt, 40f, 46f);

            // No lane change in the zone: the bad-curve speed (10 km/h under the wanted) for 2 s.
            EngineHost.Step(2);
            Assert.Equal(assist.wantedSpeedKmh - 10f, GetField<float>(assist, "m_currInputSpeedKmh"), 3);
            EngineHost.Wait(1.5f);
            Assert.Equal(assist.wantedSpeedKmh - 10f, GetField<float>(assist, "m_currInputSpeedKmh"), 3);
            EngineHost.Wait(0.6f);
            Assert.Equal(assist.wantedSpeedKmh, GetField<float>(assist, "m_currInputSpeedKmh"), 3);
        }
    }
}
