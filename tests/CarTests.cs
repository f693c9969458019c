/*
 * Shared builders for the car tests, used here and by the input and job tests: Road makes the
 * track, WheeledCar puts a bare physics controller on the car body, and BuildCar instantiates the
 * full lane-race prefab and gathers its parts into a LaneCar. Each fact here builds a car, steps
 * 30 frames so it settles, starts the march, then drives it for a time before checking its speed,
 * lane index or place.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BWRoadPath3;
using LorbeNix;
using RSP;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The lane-race car on the engine stand-in: the player's functional car prefab (a follower
    /// physics car with its place over the road, the lane assist and the lane driver) with the game's
    /// CarMaster3RacerLanes_ctrl, on a straight road over a box ground.
    /// </summary>
    public class CarTests : EngineTest
    {
        /// <summary>
        /// The components of one instantiated prefab, looked up once in BuildCar so the tests reach
        /// them directly.
        /// </summary>
        internal class LaneCar
        {
            public GameObject go;
            public CarMoveCartoon8Follower_ctrl move;
            public PositionOverPath_model pos;
            public CarMoveAssistLanes_ctrl assist;
            public CarDriverLanes_ctrl driver;
            public CarSpecialMoveToon_ctrl special;
        }

        /// <summary>The race's road (9 m wide: three 3 m lanes) over its box ground.</summary>
        internal static RoadPath_model Road(float length = 400f)
        {
            // The list passed in is a new empty one on each call and is not kept afterwards.
            return Player.RaceScenes.Road(length, new List<GameObject>());
        }

        /// <summary>A physics car of that type on the functional car's body (inactive), its front wheels steering.</summary>
        internal static Component WheeledCar(Type type, Vector3 position)
        {
            GameObject go = new GameObject("Car");
            // The object stays inactive while its components are added and filled, so Unity runs
            // their Awake only once the caller activates it, with the serialized fields already
            // set.
            go.SetActive(false);
            go.transform.position = position;
            Transform com;
            WheelCollider[] colliders = Player.RaceScenes.CarBody(go, out com);
            Component move = go.AddComponent(type);
            SetField(move, "centerOfMass", com);

            // Each variant has its own nested wheel class with the same serialized fields.
            FieldInfo wheelsField = null;
            // DeclaredOnly checks each level of the hierarchy on its own, from the given type up
            // to its bases, stopping at the first that declares "wheels"; if none does,
            // wheelsField stays null and the next line throws.
            for (Type t = type; wheelsField == null && t != null; t = t.BaseType)
                wheelsField = t.GetField("wheels", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            // The field is an array, so its element type is the variant's own wheel class, made
            // through Activator since it isn't known at compile time.
            Type wheelType = wheelsField.FieldType.GetElementType();
            Array wheels = Array.CreateInstance(wheelType, 4);
            // At least four colliders are needed: the first two become steering front wheels, the
            // other two fixed rear wheels, each with its collider's first child as its graphic.
            for (int i = 0; i < 4; i++)
            {
                object wheel = Activator.CreateInstance(wheelType);
                SetField(wheel, "m_wCollid", colliders[i]);
                SetField(wheel, "m_graphicTransform", colliders[i].transform.GetChild(0));
                SetField(wheel, "m_isFront", i < 2);
                SetField(wheel, "m_steerMode", i < 2 ? SteeringMode.Steer : SteeringMode.None);
                wheels.SetValue(wheel, i);
            }
            wheelsField.SetValue(move, wheels);
            return move;
        }

        /// <summary>
        /// The player's functional car prefab instantiated at the position and inited with the standard
        /// speed given, on the road, as the level builder puts a racer on the grid.
        /// </summary>
        internal static LaneCar BuildCar(RoadPath_model road, Vector3 position, float standardSpeedKmh = 54f)
        {
            // The template sits under an inactive parent so it never runs itself; the instance,
            // made without a parent, is live at the given position.
            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            CarMaster3RacerLanes_ctrl prefab = Player.RaceScenes.CarPrefab(prefabs.transform);
            CarMaster3RacerLanes_ctrl master = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
            master.InitCar("TestCar", null, null, new CarGameStats_smodel { standardSpeedKmh = standardSpeedKmh }, null);
            // The road is given after InitCar, on the car's own place-over-path component.
            master.carPos.roadPath = road;

            LaneCar car = new LaneCar();
            car.go = master.gameObject;
            car.move = car.go.GetComponent<CarMoveCartoon8Follower_ctrl>();
            car.pos = master.carPos;
            car.assist = car.go.GetComponent<CarMoveAssistLanes_ctrl>();
            car.driver = car.go.GetComponent<CarDriverLanes_ctrl>();
            car.special = car.go.GetComponent<CarSpecialMoveToon_ctrl>();
            return car;
        }

        /// <summary>
        /// Lane 1 is the middle lane and lane 2 the right one, as the tests in these files use
        /// them.
        /// </summary>
        internal static float LaneX(int lane)
        {
            return Player.RaceScenes.LaneX(lane);
        }

        [Fact]
        public void LaneCarDrivesAlongItsLaneAtTheSpeedGiven()
        {
            RoadPath_model road = Road();
            LaneCar car = BuildCar(road, new Vector3(LaneX(1), 0.6f, 0f));
            car.assist.currLaneIx = 1;
            EngineHost.Step(30);
            car.driver.StartMarch(0f, 0f, 0f);

            EngineHost.Wait(6f);

            // A window around the 54 km/h standard speed BuildCar gives by default.
            Assert.InRange(car.move.speedKmh, 45f, 63f);
            Assert.InRange(car.go.transform.position.x, LaneX(1) - 0.5f, LaneX(1) + 0.5f);
            // Sixty metres in six seconds is an average of 36 km/h, so the start from rest is
            // allowed for.
            Assert.True(car.pos.fromStartMeters > 60f, "metres from start " + car.pos.fromStartMeters);
        }

        /// <summary>
        /// The first two steps of the facts above, plus two seconds of driving, so each lane test
        /// starts from a car already moving in its lane.
        /// </summary>
        LaneCar MarchingCar(int lane = 1)
        {
            RoadPath_model road = Road();
            LaneCar car = BuildCar(road, new Vector3(LaneX(lane), 0.6f, 0f));
            car.assist.currLaneIx = lane;
            EngineHost.Step(30);
            car.driver.StartMarch(0f, 0f, 0f);
            EngineHost.Wait(2f);
            return car;
        }

        [Fact]
        public void TapOnTheRightArrowMovesTheCarOneLaneRight()
        {
            LaneCar car = MarchingCar(1);
            CarInputHuTap_ctrl tap = new GameObject("Input").AddComponent<CarInputHuTap_ctrl>();
            // The input lives on its own object; the driver only calls its update method.
            car.driver.SetHumanInputUpdate(tap.HuInputUpdate);

            EngineHost.PressKey(KeyCode.RightArrow);
            // The key is held for two steps before release: one tap.
            EngineHost.Step(2);
            EngineHost.ReleaseKey(KeyCode.RightArrow);
            EngineHost.Wait(3f);

            Assert.Equal(2, car.assist.currLaneIx);
            Assert.InRange(car.go.transform.position.x, LaneX(2) - 0.5f, LaneX(2) + 0.5f);
        }

        [Fact]
        public void SlideToTheRightMovesTheCarOneLaneRight()
        {
            LaneCar car = MarchingCar(1);
            CarInputHuSlide_ctrl slide = new GameObject("Input").AddComponent<CarInputHuSlide_ctrl>();
            car.driver.SetHumanInputUpdate(slide.HuInputUpdate);

            // A finger slid a tenth of the screen's width to the right (a slide counts past 5%).
            EngineHost.SetTouches(new Touch { position = new Vector2(0.5f * Screen.width, 100f), phase = TouchPhase.Began });
            EngineHost.Step();
            EngineHost.SetTouches(new Touch { position = new Vector2(0.6f * Screen.width, 100f), phase = TouchPhase.Moved });
            EngineHost.Step();
            // The finger lifts where it stopped, ending the slide.
            EngineHost.SetTouches(new Touch { position = new Vector2(0.6f * Screen.width, 100f), phase = TouchPhase.Ended });
            EngineHost.Wait(3f);

            Assert.Equal(2, car.assist.currLaneIx);
            Assert.InRange(car.go.transform.position.x, LaneX(2) - 0.5f, LaneX(2) + 0.5f);
        }

        [Fact]
        public void AutopilotChangesLanesAndStaysOnTheRoad()
        {
            LaneCar car = MarchingCar(1);
            car.driver.SetDriverReaction(0.5f, 0f);
            car.driver.SetDriverSkills(0f, 1f);
            car.driver.SetAutoPilot(true);

            // Lane indices seen over 40 samples a quarter second apart, ten seconds in all; two or
            // more means the autopilot changed lane at least once.
            HashSet<int> lanes = new HashSet<int>();
            for (int i = 0; i < 40; i++)
            {
                EngineHost.Wait(0.25f);
                lanes.Add(car.assist.currLaneIx);
                // Half of the road's nine metres width: the car never leaves the asphalt.
                Assert.InRange(car.go.transform.position.x, -4.5f, 4.5f);
            }
            Assert.True(lanes.Count >= 2, "lanes taken: " + lanes.Count);
            Assert.InRange(car.move.speedKmh, 40f, 65f);
        }
    }
}
