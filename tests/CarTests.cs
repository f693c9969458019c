using System;
using System.Collections.Generic;
using System.Reflection;
using BWRoadPath3;
using LorbeNix;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The lane-race car on the engine stand-in: a follower physics car (CarMoveCartoon8Follower_ctrl)
    /// with its place over the road, the lane assist and the lane driver, put together as the car
    /// prefab has them, on a straight road over a box ground.
    /// </summary>
    public class CarTests : EngineTest
    {
        /// <summary>
        /// The car's root as the race finds it (CarMaster3RacerLanes_ctrl waits for the power classes).
        /// </summary>
        class TestCarMaster : CarMaster3_ctrl
        {
            public PositionOverPath_model pos;
            string m_name = "TestCar";
            public override PositionOverPath_model carPos { get { return pos; } }
            public override System.Type vehicleType { get { return GetType(); } }
            public override string vehicleName { get { return m_name; } set { m_name = value; } }
        }

        internal class LaneCar
        {
            public GameObject go;
            public Rigidbody body;
            public CarMoveCartoon8Follower_ctrl move;
            public PositionOverPath_model pos;
            public CarMoveAssistLanes_ctrl assist;
            public CarDriverLanes_ctrl driver;
            public CarSpecialMoveToon_ctrl special;
            public CarMaster3_ctrl master;
        }

        /// <summary>The race's road (9 m wide: three 3 m lanes) over its box ground.</summary>
        internal static RoadPath_model Road(float length = 400f)
        {
            return Player.RaceScenes.Road(length, new List<GameObject>());
        }

        /// <summary>
        /// A car's body (inactive, so its controllers can be set up before they wake): a 1000 kg
        /// rigid body with a box, a centre of mass and four wheel colliders (the first two in
        /// front), each with a graphic below it.
        /// </summary>
        internal static GameObject CarBody(Vector3 position, out Transform com, out WheelCollider[] wheelColliders)
        {
            GameObject go = new GameObject("Car");
            go.SetActive(false);
            go.transform.position = position;
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.mass = 1000f;
            BoxCollider bodyBox = go.AddComponent<BoxCollider>();
            bodyBox.center = new Vector3(0f, 0.9f, 0f);
            bodyBox.size = new Vector3(1.6f, 0.6f, 3.4f);

            com = new GameObject("CenterOfMass").transform;
            com.SetParent(go.transform, false);
            com.localPosition = new Vector3(0f, 0.3f, 0f);

            wheelColliders = new WheelCollider[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject w = new GameObject("Wheel" + i);
                w.transform.SetParent(go.transform, false);
                w.transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.5f, i < 2 ? 1.2f : -1.2f);
                WheelCollider wc = w.AddComponent<WheelCollider>();
                wc.radius = 0.35f;
                wc.suspensionDistance = 0.2f;
                // Springs that carry the car under the controllers' 1.5 g (no hard stop below).
                wc.suspensionSpring = new JointSpring { spring = 70000f, damper = 4500f, targetPosition = 0.5f };
                GameObject graphic = new GameObject("WheelGraphic" + i);
                graphic.transform.SetParent(w.transform, false);
                wheelColliders[i] = wc;
            }
            return go;
        }

        /// <summary>A physics car of that type on the car body (inactive), its front wheels steering.</summary>
        internal static Component WheeledCar(Type type, Vector3 position)
        {
            Transform com;
            WheelCollider[] colliders;
            GameObject go = CarBody(position, out com, out colliders);
            Component move = go.AddComponent(type);
            SetField(move, "centerOfMass", com);

            // Each variant has its own nested wheel class with the same serialized fields.
            FieldInfo wheelsField = null;
            for (Type t = type; wheelsField == null && t != null; t = t.BaseType)
                wheelsField = t.GetField("wheels", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            Type wheelType = wheelsField.FieldType.GetElementType();
            Array wheels = Array.CreateInstance(wheelType, 4);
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
        /// The lane car; with <paramref name="gameMaster"/> its root is the game's
        /// CarMaster3RacerLanes_ctrl (with its builder), left for the caller to init with InitCar.
        /// </summary>
        internal static LaneCar BuildCar(RoadPath_model road, Vector3 position, float standardSpeedKmh = 54f, bool gameMaster = false)
        {
            LaneCar car = new LaneCar();
            car.move = (CarMoveCartoon8Follower_ctrl)WheeledCar(typeof(CarMoveCartoon8Follower_ctrl), position);
            car.go = car.move.gameObject;
            car.body = car.go.GetComponent<Rigidbody>();

            car.pos = car.go.AddComponent<PositionOverPath_model>();
            SetField(car.pos, "m_roadPath", road);

            car.assist = car.go.AddComponent<CarMoveAssistLanes_ctrl>();
            SetField(car.assist, "m_carMoveCtrl", (CarMove3_ctrl)car.move);
            SetField(car.assist, "m_posOverPath", car.pos);

            car.driver = car.go.AddComponent<CarDriverLanes_ctrl>();
            SetField(car.driver, "m_moveAssist", car.assist);

            car.special = car.go.AddComponent<CarSpecialMoveToon_ctrl>();
            if (gameMaster)
            {
                CarMaster3RacerLanes_ctrl master = car.go.AddComponent<CarMaster3RacerLanes_ctrl>();
                SetField(master, "m_posOverPath", car.pos);
                SetField(master, "m_carMoveCtrl", (CarMove3_ctrl)car.move);
                SetField(master, "m_carSpecialMoveCtrl", car.special);
                SetField(master, "m_moveAssistCtrl", car.assist);
                SetField(master, "m_driverCtrl", car.driver);
                SetField(master, "m_carBuilder", car.go.AddComponent<CarBuilderRacer>());
                car.master = master;
                car.go.SetActive(true);
                return car;
            }
            TestCarMaster testMaster = car.go.AddComponent<TestCarMaster>();
            testMaster.pos = car.pos;
            car.master = testMaster;

            car.go.SetActive(true);
            car.driver.InitDriver(standardSpeedKmh);
            car.special.InitCarSpecialMove(car.move, car.move, standardSpeedKmh);
            return car;
        }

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

            Assert.InRange(car.move.speedKmh, 45f, 63f);
            Assert.InRange(car.go.transform.position.x, LaneX(1) - 0.5f, LaneX(1) + 0.5f);
            Assert.True(car.pos.fromStartMeters > 60f, "metres from start " + car.pos.fromStartMeters);
        }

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
            car.driver.SetHumanInputUpdate(tap.HuInputUpdate);

            EngineHost.PressKey(KeyCode.RightArrow);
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

            HashSet<int> lanes = new HashSet<int>();
            for (int i = 0; i < 40; i++)
            {
                EngineHost.Wait(0.25f);
                lanes.Add(car.assist.currLaneIx);
                Assert.InRange(car.go.transform.position.x, -4.5f, 4.5f);
            }
            Assert.True(lanes.Count >= 2, "lanes taken: " + lanes.Count);
            Assert.InRange(car.move.speedKmh, 40f, 65f);
        }

        [Fact]
        public void StunSpinsTheCarAlongTheRoadThenGivesItBackToPhysics()
        {
            LaneCar car = MarchingCar(1);
            float zBefore = car.go.transform.position.z;

            car.special.StartStun(RSP.StunType.Spinning, 1f, 2f, 0.5f, 0f, false);
            EngineHost.Wait(0.4f);
            Assert.True(car.special.isUnderSpecialMove);
            Assert.True(car.body.isKinematic);
            Assert.False(car.move.enabled);
            Assert.True(Quaternion.Angle(Quaternion.identity, car.go.transform.rotation) > 20f);

            EngineHost.Wait(1f);
            Assert.False(car.special.isUnderSpecialMove);
            Assert.False(car.body.isKinematic);
            Assert.True(car.move.enabled);
            Assert.True(Quaternion.Angle(Quaternion.identity, car.go.transform.rotation) < 10f);
            Assert.True(car.go.transform.position.z > zBefore + 5f);

            // The driver takes the car back to speed.
            EngineHost.Wait(3f);
            Assert.InRange(car.move.speedKmh, 40f, 65f);
        }

        [Fact]
        public void KinematicJumpFliesHighAndFastAndLands()
        {
            LaneCar car = MarchingCar(1);
            float zBefore = car.go.transform.position.z;

            car.special.StartKinematicSpeed(2f, 2f, 4f);
            EngineHost.Wait(1f);
            Assert.True(car.go.transform.position.y > 3f, "height " + car.go.transform.position.y);
            EngineHost.Wait(1.1f);

            Assert.False(car.special.isUnderSpecialMove);
            Assert.True(car.go.transform.position.y < 1.5f);
            // Twice the standard 15 m/s for 2 s.
            Assert.InRange(car.go.transform.position.z - zBefore, 55f, 70f);
        }

        [Fact]
        public void IceCubeSlidesTheCarSidewaysAndMelts()
        {
            LaneCar car = MarchingCar(1);
            GameObject ice = new GameObject("Ice");
            SetField(car.special, "m_iceCubeObj", ice);
            float xBefore = car.go.transform.position.x;

            car.special.StartIceCube(1f, Vector3.right);
            EngineHost.Wait(0.5f);
            Assert.True(ice.activeSelf);
            EngineHost.Wait(0.6f);

            Assert.False(ice.activeSelf);
            Assert.False(car.special.isUnderSpecialMove);
            Assert.True(car.go.transform.position.x > xBefore + 1.5f);
        }

        [Fact]
        public void ShieldLastsItsTime()
        {
            LaneCar car = MarchingCar(1);
            GameObject shield = new GameObject("Shield");
            SetField(car.special, "m_shieldObj", shield);
            car.special.StartShield(1f);
            EngineHost.Wait(0.9f);
            Assert.True(shield.activeSelf);
            EngineHost.Wait(0.2f);
            Assert.False(shield.activeSelf);
        }

        [Fact]
        public void FallenCarIsPutBackOnTheRoad()
        {
            RoadPath_model road = Road();
            GameObject detectorGo = new GameObject("Respawn");
            detectorGo.transform.position = new Vector3(0f, -30f, 100f);
            BoxCollider volume = detectorGo.AddComponent<BoxCollider>();
            volume.isTrigger = true;
            volume.size = new Vector3(300f, 20f, 600f);
            RespawnDetector_ctrl detector = detectorGo.AddComponent<RespawnDetector_ctrl>();
            SetField(detector, "m_detectableElements", (LayerMask)(~0));

            LaneCar car = BuildCar(road, new Vector3(40f, -25f, 50f));
            EngineHost.Step(10);

            Vector3 p = car.go.transform.position;
            Assert.InRange(p.x, -0.5f, 0.5f);
            Assert.InRange(p.z, 45f, 55f);
            Assert.True(p.y > 0f, "height " + p.y);
            Assert.False(car.body.isKinematic);
            Assert.True(car.move.enabled);
        }
    }
}
