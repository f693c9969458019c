using System;
using BWRoadPath3;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rest of the car's jobs on the engine stand-in: the pedal, lane and follower physics
    /// variants, and the duel AI.
    /// </summary>
    public class CarJobsTests : EngineTest
    {
        /// <summary>
        /// A pedal physics car of type <typeparamref name="T"/> on CarTests' car body, its front
        /// wheels steering, driven with drive on.
        /// </summary>
        internal static T PedalCar<T>(Vector3 position) where T : CarMove_ctrl
        {
            T move = (T)CarTests.WheeledCar(typeof(T), position);
            // The prefab's drift curve: no drift from steering.
            SetField(move, "m_driftBySteer", AnimationCurve.Linear(0f, 0f, 1f, 0f));
            GameObject go = move.gameObject;
            // No drive while it settles: with drive on and no speed asked, the controller turns
            // the car in place a degree a step.
            go.SetActive(true);
            move.SetDriveEnable(false);
            EngineHost.Step(30);
            move.SetDriveEnable(true);
            return move;
        }

        static void PedalDrivesForwardAndTurns<T>() where T : CarMove_ctrl
        {
            CarTests.Road();
            T move = PedalCar<T>(new Vector3(0f, 0.6f, 0f));
            Transform car = move.transform;
            float steer = 0f;
            move.onInputUpdate = () => { move.accelAmount = 1f; move.steerAmount = steer; };

            EngineHost.Wait(3f);
            Assert.True(move.speedKmh > 30f, typeof(T).Name + " speed " + move.speedKmh);
            Assert.True(car.position.z > 20f, typeof(T).Name + " z " + car.position.z);
            Assert.InRange(car.position.x, -1f, 1f);
            Assert.True(Vector3.Angle(Vector3.forward, Vector3.ProjectOnPlane(car.forward, Vector3.up)) < 5f, typeof(T).Name + " heading " + car.forward);

            // Full steer right for 0.25 s turns the heading right (yaw up); straight again, full left
            // turns it left.
            float yaw0 = car.eulerAngles.y;
            steer = 1f;
            EngineHost.Wait(0.25f);
            float right = Mathf.DeltaAngle(yaw0, car.eulerAngles.y);
            Assert.True(right > 5f, typeof(T).Name + " yaw after steering right " + right);
            steer = 0f;
            EngineHost.Wait(0.5f);
            yaw0 = car.eulerAngles.y;
            steer = -1f;
            EngineHost.Wait(0.25f);
            float left = Mathf.DeltaAngle(yaw0, car.eulerAngles.y);
            Assert.True(left < -5f, typeof(T).Name + " yaw after steering left " + left);
            Assert.True(Vector3.Angle(Vector3.up, car.up) < 10f, typeof(T).Name + " tilt " + Vector3.Angle(Vector3.up, car.up));
        }

        [Fact]
        public void EachPedalPhysicsDrivesForwardOnAFlatRoad()
        {
            PedalDrivesForwardAndTurns<CarMoveCartoon_ctrl>();
            EngineHost.Reset();
            PedalDrivesForwardAndTurns<CarMoveCartoon2_ctrl>();
            EngineHost.Reset();
            PedalDrivesForwardAndTurns<CarMoveCartoon3_ctrl>();
        }

        /// <summary>
        /// The lane and follower physics, driven by the game's lane tester: full speed along the
        /// middle lane, one lane right on the right arrow.
        /// </summary>
        [Fact]
        public void EachLaneAndFollowerPhysicsDrivesItsLaneAndChangesLaneOnTheTestersKey()
        {
            foreach (Type type in new[] { typeof(CarMoveCartoon4Lanes_ctrl), typeof(CarMoveCartoon5Lanes_ctrl), typeof(CarMoveCartoon6Follower_ctrl) })
            {
                RoadPath_model road = CarTests.Road();
                Component move = CarTests.WheeledCar(type, new Vector3(0f, 0.6f, 0f));
                PositionOverPath_model pos = move.gameObject.AddComponent<PositionOverPath_model>();
                SetField(pos, "m_roadPath", road);
                TestCarAIRacerLanes_ctrl tester = move.gameObject.AddComponent<TestCarAIRacerLanes_ctrl>();
                SetField(tester, "m_carMoveCtrl", (MonoBehaviour)move);
                SetField(tester, "m_posOverPath", pos);
                SetField(tester, "m_currLaneIx", 1);
                move.gameObject.SetActive(true);
                Transform car = move.transform;

                EngineHost.Wait(3f);
                Assert.True(((ICarPhysics)move).speedKmh > 80f, type.Name + " speed " + ((ICarPhysics)move).speedKmh);
                Assert.InRange(car.position.x, -0.2f, 0.2f);

                EngineHost.PressKey(KeyCode.RightArrow);
                EngineHost.Step();
                EngineHost.ReleaseKey(KeyCode.RightArrow);
                EngineHost.Wait(2f);
                Assert.InRange(car.position.x, CarTests.LaneX(2) - 0.3f, CarTests.LaneX(2) + 0.3f);
                Assert.True(Vector3.Angle(Vector3.forward, car.forward) < 5f, type.Name + " heading " + car.forward);
                EngineHost.Reset();
            }
        }

        [Fact]
        public void DuelAIFollowsTheRoadAndOvertakesTheCarInFront()
        {
            RoadPath_model road = CarTests.Road();
            // A slow lane car in the middle of the road, 20 m ahead.
            CarTests.LaneCar slow = CarTests.BuildCar(road, new Vector3(0f, 0.6f, 20f), 20f);
            slow.assist.currLaneIx = 1;

            CarMoveCartoon_ctrl move = PedalCar<CarMoveCartoon_ctrl>(new Vector3(0f, 0.6f, 0f));
            GameObject go = move.gameObject;
            go.SetActive(false);
            PositionOverPath_model pos = go.AddComponent<PositionOverPath_model>();
            SetField(pos, "m_roadPath", road);
            CarAIRacerDuel1_ctrl ai = go.AddComponent<CarAIRacerDuel1_ctrl>();
            ai.remoteTrigger = new GameObject("ChronoTrigger").AddComponent<RemoteTrigger_Ctrl>();
            SetField(ai, "m_turboRadar", new GameObject("TurboRadar").AddComponent<RemoteTrigger_Ctrl>());
            SetField(ai, "m_carDetectableLayers", (LayerMask)(~0));
            SetField(ai, "m_rayOffset", new Vector3(0f, 0.9f, 2f));
            SetField(ai, "m_detectionDistance", 8f);
            SetField(ai, "m_standarSpeedKmh", 60f);
            SetField(ai, "m_minForwardSpeedKmh", 40f);
            // A guide point 10 m ahead: the 3 m default steers a car that turns at full steer
            // 250 degrees a second into a slalom.
            SetField(ai, "m_guidePointDistance", 10f);
            go.SetActive(true);
            move.SetDriveEnable(true);
            slow.driver.StartMarch(0f, 0f, 0f);

            float maxSide = 0f;
            for (int i = 0; i < 60; i++)
            {
                EngineHost.Wait(0.25f);
                Vector3 p = go.transform.position;
                Assert.InRange(p.x, -4.5f, 4.5f);
                maxSide = Mathf.Max(maxSide, Mathf.Abs(p.x));
            }

            Assert.True(go.transform.position.z > slow.go.transform.position.z + 10f,
                "AI z " + go.transform.position.z + ", slow car z " + slow.go.transform.position.z);
            Assert.True(maxSide > 2f, "widest step aside " + maxSide);
            Assert.InRange(move.speedKmh, 45f, 65f);
        }
    }
}
