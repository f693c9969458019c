using System.Collections.Generic;
using RSP;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The powers in the lane race as RaceTests builds it: the player's power prefabs
    /// (player/PowerPrefabs.cs) in the cars' launchers, launched from the launch pivot as the
    /// launcher does, against the game's race cars (CarMaster3RacerLanes_ctrl): a projectile at
    /// the racer ahead with the detector's warning and the shield that blocks it, a power left on
    /// the road, an area, a speed power, and the track's respawn.
    /// </summary>
    public class PowerUpTests : SessionTest, System.IDisposable
    {
        public new void Dispose()
        {
            RaceTests.ClearRace();
            base.Dispose();
        }

        readonly List<CarMaster3_ctrl> m_hit = new List<CarMaster3_ctrl>();

        /// <summary>A lane race, started, whose player carries a speed power, a bubble, a shield
        /// and oil and whose rivals carry the freeze, the stun wave and grenades, their AI still;
        /// the hits the powers report are counted.</summary>
        RaceTests.LaneRace Race()
        {
            RaceTests.LaneRace race = RaceTests.BuildLaneRace(rivalPowers: new[] { PowerUpTag.Freeze, PowerUpTag.Wave, PowerUpTag.Grenada });
            Gameplay_events.onStunRacer += (owner, target, power) => m_hit.Add(target);
            RaceTests.StartRace(race);
            return race;
        }

        /// <summary>The car's power of that tag, launched from its launch pivot as its launcher does.</summary>
        static void Launch(CarMaster3RacerLanes_ctrl car, PowerUpTag tag)
        {
            CarPowerLauncher_ctrl launcher = car.GetComponent<CarPowerLauncher_ctrl>();
            Transform pivot = GetField<Transform>(launcher, "m_launchPivot");
            PowerMaster_ctrl power = launcher.powers.Find(p => p.powerTag == tag).powerMaster;
            power.VirtualCreate(pivot.position, pivot.rotation);
            power.Launch();
        }

        static CarMaster3RacerLanes_ctrl Behind(CarMaster3RacerLanes_ctrl player)
        {
            return RaceTests.Cars().Find(c => c.transform.position.z < player.transform.position.z - 4f);
        }

        static bool Has<T>(CarMaster3RacerLanes_ctrl car) where T : PowerBhvCarEffect_ctrl
        {
            return car.GetComponentInChildren<T>() != null;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheRivalBehindFiresItsFreezeTheDetectorShowsItComingAndItFreezesThePlayerUnlessShielded(bool shielded)
        {
            Race();
            CarMaster3RacerLanes_ctrl player = RaceTests.Player();
            CarMaster3RacerLanes_ctrl behind = Behind(player);
            Image center = GetField<Image>(player.GetComponentInChildren<UIPowersDetector_view>(), "m_imgCenter");
            EngineHost.Wait(1f);
            Assert.False(center.gameObject.activeSelf);

            if (shielded)
            {
                Launch(player, PowerUpTag.Shield);
                Assert.True(player.isInvulnerable);
            }
            Launch(behind, PowerUpTag.Freeze);
            Assert.True(EngineHost.WaitUntil(() => center.gameObject.activeSelf, 0.5f), "the detector never showed the ice");
            bool frozen = EngineHost.WaitUntil(() => player.isUnderSpecialMove, 3f);
            Assert.Equal(!shielded, frozen);
            Assert.Equal(!shielded, Has<PowerBhvCarEffectFreeze_ctrl>(player));
            Assert.False(behind.isUnderSpecialMove);
            if (!shielded)
            {
                Assert.Equal(new CarMaster3_ctrl[] { player }, m_hit);
                Assert.True(EngineHost.WaitUntil(() => !player.isUnderSpecialMove, 4f), "the ice never melted");
            }
        }

        [Fact]
        public void TwoPowersComingUpTheRightLaneShowOnTheDetectorsRightAndNotOnItsCenter()
        {
            RaceTests.StartRace(RaceTests.BuildLaneRace(rivalPowers: new[] { PowerUpTag.Bubble, PowerUpTag.Wave, PowerUpTag.Grenada }));
            CarMaster3RacerLanes_ctrl player = RaceTests.Player();
            CarMaster3RacerLanes_ctrl behind = Behind(player);
            CarMaster3RacerLanes_ctrl right = RaceTests.Cars().Find(c => c.transform.position.x > player.transform.position.x + 2f);
            // The rival behind takes the right lane.
            behind.GetComponentInChildren<CarMoveAssistLanes_ctrl>().currLaneIx = 2;
            EngineHost.Wait(1.5f);
            UIPowersDetector_view detector = player.GetComponentInChildren<UIPowersDetector_view>();
            Image rightLane = GetField<Image>(detector, "m_imgRight");
            Image center = GetField<Image>(detector, "m_imgCenter");

            // The right lane's rivals, one just behind the player and one far behind, launch their
            // bubbles, which keep to the lane.
            Launch(right, PowerUpTag.Bubble);
            Launch(behind, PowerUpTag.Bubble);
            // Past the frame of their launch, while both are behind the player.
            EngineHost.Step(2);
            for (int i = 0; i < 5; i++, EngineHost.Step())
            {
                Assert.True(rightLane.gameObject.activeSelf);
                Assert.False(center.gameObject.activeSelf);
            }
        }

        [Fact]
        public void OilLeftOnTheRoadMakesTheRivalBehindSlipButNotItsOwner()
        {
            Race();
            CarMaster3RacerLanes_ctrl player = RaceTests.Player();
            CarMaster3RacerLanes_ctrl behind = Behind(player);
            EngineHost.Wait(1f);
            Launch(player, PowerUpTag.OilSplash);

            Assert.True(EngineHost.WaitUntil(() => Has<PowerBhvCarEffectSlip_ctrl>(behind), 5f), "the rival behind never slipped");
            Assert.Equal(new CarMaster3_ctrl[] { behind }, m_hit);
            Assert.False(Has<PowerBhvCarEffectSlip_ctrl>(player));
        }

        [Fact]
        public void TheRivalAlongsidesGrenadeLiesInThePlayersLaneUntilTouchedThenBlastsTheCarsAroundItAfterItsCharge()
        {
            Race();
            CarMaster3RacerLanes_ctrl player = RaceTests.Player();
            CarMaster3RacerLanes_ctrl behind = Behind(player);
            CarMaster3RacerLanes_ctrl left = RaceTests.Cars().Find(c => c.transform.position.x < player.transform.position.x - 2f);
            EngineHost.Wait(0.5f);
            Launch(left, PowerUpTag.Grenada);

            // Laid in the road's middle 10 m on: the player touches it and is gone when the blast
            // comes a second later; the rival following in its lane is blasted, not the owner.
            Assert.True(EngineHost.WaitUntil(() => m_hit.Count > 0, 4f), "nobody was blasted");
            Assert.Equal(new CarMaster3_ctrl[] { behind }, m_hit);
            Assert.True(behind.isUnderSpecialMove && Has<PowerBhvCarEffectStun_ctrl>(behind));
            Assert.False(player.isUnderSpecialMove);
            Assert.False(left.isUnderSpecialMove);
        }

        [Fact]
        public void TheStunWaveOfTheRivalAlongsideStunsThePlayerInItsRadiusOnly()
        {
            Race();
            CarMaster3RacerLanes_ctrl player = RaceTests.Player();
            CarMaster3RacerLanes_ctrl left = RaceTests.Cars().Find(c => c.transform.position.x < player.transform.position.x - 2f);
            List<CarMaster3RacerLanes_ctrl> others = RaceTests.Cars().FindAll(c => c != player && c != left);
            EngineHost.Wait(0.5f);
            Launch(left, PowerUpTag.Wave);

            // Nothing before the charge is over; then the player, 3 m away, and not the rivals
            // 6 and 8 m away.
            EngineHost.Wait(0.8f);
            Assert.Empty(m_hit);
            EngineHost.Wait(0.4f);
            Assert.Equal(new CarMaster3_ctrl[] { player }, m_hit);
            Assert.True(player.isUnderSpecialMove && Has<PowerBhvCarEffectStun_ctrl>(player));
            Assert.False(left.isUnderSpecialMove);
            Assert.DoesNotContain(others, c => c.isUnderSpecialMove);
        }

        [Fact]
        public void TurboCarriesThePlayerAboveTheRoadAtItsSpeedFactorForItsTimeThenPutsItBack()
        {
            Race();
            CarMaster3RacerLanes_ctrl player = RaceTests.Player();
            PowerSharedStats_smodel stats = player.GetComponent<CarPowerLauncher_ctrl>().powers.Find(p => p.powerTag == PowerUpTag.Turbo).powerMaster.powerStats;
            EngineHost.Wait(1f);
            Launch(player, PowerUpTag.Turbo);

            EngineHost.Wait(0.5f);
            Assert.True(player.isUnderSpecialMove);
            Assert.True(player.transform.position.y > 2f, "height " + player.transform.position.y);
            // The game data's speed factor over the car's 54 km/h (15 m/s).
            float z = player.transform.position.z;
            EngineHost.Wait(0.5f);
            Assert.InRange(player.transform.position.z - z, 0.5f * 15f * stats.effectIntensity * 0.9f, 0.5f * 15f * stats.effectIntensity * 1.1f);
            Assert.True(EngineHost.WaitUntil(() => !player.isUnderSpecialMove, stats.effectInCarDuration), "the turbo never ended");
            EngineHost.Wait(1f);
            Assert.True(player.transform.position.y < 1.5f);
        }

        [Fact]
        public void APlayerFlyingOverTheFinishLineUnderTheTurboFinishes()
        {
            Race();
            CarMaster3RacerLanes_ctrl player = RaceTests.Player();
            float? crossedAt = null;
            Gameplay_events.onRacerCrossesFinishLine += car => { if (car == player) crossedAt = car.transform.position.y; };
            Assert.True(EngineHost.WaitUntil(() => player.transform.position.z > Player.RaceScenes.FinishZ - 10f, 20f));
            Launch(player, PowerUpTag.Turbo);

            Assert.True(EngineHost.WaitUntil(() => crossedAt.HasValue, 5f), "the player flew over the finish line without finishing");
            Assert.True(crossedAt > 3f, "height " + crossedAt);
        }

        [Fact]
        public void ACarThrownOffTheRoadIsPutBackOnIt()
        {
            Race();
            CarMaster3RacerLanes_ctrl player = RaceTests.Player();
            EngineHost.Wait(1f);
            // Thrown past the road's right edge.
            player.transform.position += new Vector3(9f, 1f, 0f);
            // Put back at once over the road's path (the middle lane), far quicker than its lane
            // assist steers.
            EngineHost.Wait(0.1f);
            Assert.InRange(player.transform.position.x, -1.5f, 1.5f);
            Assert.False(player.GetComponent<Rigidbody>().isKinematic);
        }
    }
}
