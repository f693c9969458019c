using System;
using BWRoadPath3;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The player's input controllers of a pedal physics car (CarMoveCartoon_ctrl) on the straight
    /// road, driven by touches as a player gives them (the first touch is the mouse in Unity).
    /// </summary>
    public class CarInputTests : EngineTest
    {
        /// <summary>
        /// A pedal car in the middle of the road with its place over the road and the input <typeparamref name="T"/>,
        /// whose serialized fields <paramref name="setup"/> sets as the car prefab would.
        /// </summary>
        static Transform InputCar<T>(Action<T, CarMove_ctrl, PositionOverPath_model> setup) where T : CarInput_ctrl
        {
            RoadPath_model road = CarTests.Road();
            CarMoveCartoon_ctrl move = CarJobsTests.PedalCar<CarMoveCartoon_ctrl>(new Vector3(0f, 0.6f, 0f));
            PositionOverPath_model pos = move.gameObject.AddComponent<PositionOverPath_model>();
            SetField(pos, "m_roadPath", road);
            // The race-position speed of the tap inputs keeps the car at 70 to 90 km/h in a race.
            move.maxForwardSpeedKmh = 80f;
            setup(move.gameObject.AddComponent<T>(), move, pos);

            EngineHost.Wait(3f);
            Assert.True(move.speedKmh > 30f, typeof(T).Name + " speed " + move.speedKmh);
            Assert.True(move.transform.position.z > 20f, typeof(T).Name + " z " + move.transform.position.z);
            Assert.InRange(move.transform.position.x, -0.5f, 0.5f);
            return move.transform;
        }

        /// <summary>A finger at that share of the screen's width, near its bottom.</summary>
        static void Touch(float x, TouchPhase phase)
        {
            EngineHost.SetTouches(new Touch { position = new Vector2(x * Screen.width, 0.1f * Screen.height), phase = phase });
        }

        static void Tap(float x)
        {
            Touch(x, TouchPhase.Began);
            EngineHost.Step();
            Touch(x, TouchPhase.Ended);
            EngineHost.Step();
        }

        /// <summary>The car's heading off the road's direction, degrees, right positive.</summary>
        static float Heading(Transform car)
        {
            return Vector3.SignedAngle(Vector3.forward, Vector3.ProjectOnPlane(car.forward, Vector3.up), Vector3.up);
        }

        [Fact]
        public void TapOnTheRightHalfMovesTheTapLanesCarOneLaneRightAndNoFurtherAtTheEdge()
        {
            Transform car = InputCar<CarInputTapLanes_ctrl>((i, move, pos) =>
            {
                SetField(i, "m_carMove", move);
                SetField(i, "m_carPosition", pos);
                SetField(i, "m_guidePointDistance", 30f);
                SetField(i, "assistAutoCorectByWrongDir", AnimationCurve.Linear(0f, 0f, 180f, 1f));
            });

            Tap(0.8f);
            EngineHost.Wait(4f);
            Assert.InRange(car.position.x, CarTests.LaneX(2) - 0.3f, CarTests.LaneX(2) + 0.3f);
            Assert.InRange(Heading(car), -5f, 5f);

            // The right lane is the last: another tap on the right keeps the car in it.
            Tap(0.8f);
            EngineHost.Wait(1.5f);
            Assert.InRange(car.position.x, CarTests.LaneX(2) - 0.3f, CarTests.LaneX(2) + 0.3f);
        }

        [Fact]
        public void HoldOnTheRightHalfTurnsTheTapAssistCarRightAndTheAssistStraightensItOnRelease()
        {
            Transform car = InputCar<CarInputTapAssist_ctrl>((i, move, pos) =>
            {
                SetField(i, "m_carMove", move);
                SetField(i, "m_carPosition", pos);
                SetField(i, "assistScaleByWrongDir", AnimationCurve.Linear(0f, 1f, 45f, 0f));
                SetField(i, "assistAutoCorectByWrongDir", AnimationCurve.Linear(0f, 0f, 180f, 1f));
            });

            // A touch held a tenth of a second on the right.
            Touch(0.8f, TouchPhase.Began);
            EngineHost.Wait(0.1f);
            Touch(0.8f, TouchPhase.Ended);
            EngineHost.Wait(0.4f);
            Assert.True(Heading(car) > 5f, "heading after the touch " + Heading(car));
            EngineHost.Wait(2.5f);
            Assert.True(car.position.x > 1f, "x " + car.position.x);
            Assert.InRange(Heading(car), -5f, 5f);
        }

        [Fact]
        public void WithItsAssistOffTheTapAssistCarStillTurnsRightOnAHoldOnTheRightHalf()
        {
            Transform car = InputCar<CarInputTapAssist_ctrl>((i, move, pos) =>
            {
                SetField(i, "m_carMove", move);
                SetField(i, "m_carPosition", pos);
                SetField(i, "enableAssist", false);
            });

            Touch(0.8f, TouchPhase.Began);
            EngineHost.Wait(0.1f);
            Touch(0.8f, TouchPhase.Ended);
            EngineHost.Wait(0.4f);
            Assert.True(Heading(car) > 5f, "heading after the touch " + Heading(car));
        }

        [Fact]
        public void DragOfTheSteeringWheelToTheRightTurnsTheCarRight()
        {
            RectTransform wheel = null;
            Transform car = InputCar<CarInputSteeringWheel_ctrl>((i, move, pos) =>
            {
                i.cameraUI = new GameObject("UICamera").AddComponent<Camera>();
                i.positionableHUD = new GameObject("Wheel").AddComponent<RectTransform>();
                i.rotableHUD = wheel = new GameObject("WheelGraphic").AddComponent<RectTransform>();
            });

            // A quarter of the screen to the right is full lock.
            Touch(0.5f, TouchPhase.Began);
            EngineHost.Step();
            Touch(0.75f, TouchPhase.Moved);
            EngineHost.Wait(0.25f);
            Assert.True(Heading(car) > 5f, "heading " + Heading(car));
            Assert.True(Mathf.DeltaAngle(0f, wheel.eulerAngles.z) < -30f, "wheel " + wheel.eulerAngles.z);
        }

        [Fact]
        public void DragOfTheAssistedSteeringWheelTurnsTheCarRightAndTheAssistStopsItTurningFarOffTheRoad()
        {
            RectTransform wheel = null;
            Transform car = InputCar<CarInputSteeringWheelAssist_ctrl>((i, move, pos) =>
            {
                SetField(i, "d_debug", new DDebugField());
                SetField(i, "assistScaleByWrongDir", AnimationCurve.Linear(0f, 1f, 15f, 0f));
                i.cameraUI = new GameObject("UICamera").AddComponent<Camera>();
                i.steeringWheelHUD = new GameObject("SteeringWheel").AddComponent<UISteeringWheel_view>();
                SetField(i.steeringWheelHUD, "m_wheelGraphic", wheel = new GameObject("WheelGraphic").AddComponent<RectTransform>());
            });

            Touch(0.5f, TouchPhase.Began);
            EngineHost.Step();
            Touch(0.6f, TouchPhase.Moved);
            EngineHost.Wait(0.25f);
            Assert.True(Heading(car) > 5f, "heading " + Heading(car));
            Assert.True(Mathf.DeltaAngle(0f, wheel.eulerAngles.z) < -5f, "wheel " + wheel.eulerAngles.z);

            // Still held, the assist scales the steering down to nothing once the car runs 15 degrees
            // off the road: it stops turning.
            EngineHost.Wait(1.75f);
            float heading = Heading(car);
            EngineHost.Wait(1f);
            Assert.InRange(Heading(car) - heading, -2f, 2f);
        }
    }
}
