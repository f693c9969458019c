/*
 * Drives each of the game's test scripts with simulated key presses and frames on EngineHost, then
 * checks the positions, speeds, flags and scene state that result. Each test builds its objects
 * first, often inactive so that private fields can be set through SetField before the component
 * wakes, then moves time forward with Step or Wait and asserts. Shared helpers supply a straight
 * road, a wheeled car and a scale highlight, and Press holds a key for exactly one frame. The
 * highlight tests also check that the ping-pong loop keeps its timing and starts again after the
 * object has been hidden.
 */
using System.Collections.Generic;
using BWRoadPath3;
using LorbeNix;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game's test scripts run by their keys on the engine stand-in (car functions, lane
    /// physics, instantiator, spline follower, level loader), and the highlight loop.
    /// </summary>
    public class TestScriptTests : EngineTest
    {
        /// <summary>
        /// Passes only when the straight-line distance is strictly below the tolerance; the message
        /// prints both vectors so a failed position is easy to read.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual, float tolerance)
        {
            Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + " got " + actual);
        }

        /// <summary>
        /// Key down for one Step, then up for one Step, so a script that reads the key-down edge
        /// sees it in exactly one frame and the key is clear before the next press.
        /// </summary>
        static void Press(KeyCode key)
        {
            EngineHost.PressKey(key);
            EngineHost.Step();
            EngineHost.ReleaseKey(key);
            EngineHost.Step();
        }

        /// <summary>
        /// A straight road along +z from z = -20, 9 m wide, over a flat box ground.
        /// </summary>
        RoadPath_model Road(float length = 400f)
        {
            return CarTests.Road(length);
        }

        /// <summary>
        /// A four-wheeled physics car resting on the ground at the position given.
        /// </summary>
        CarMoveCartoon_ctrl Car(Vector3 position)
        {
            // The helper builds the car around the given controller type; activating it here lets
            // its components run before the test steps time.
            CarMoveCartoon_ctrl move = (CarMoveCartoon_ctrl)CarTests.WheeledCar(typeof(CarMoveCartoon_ctrl), position);
            move.gameObject.SetActive(true);
            return move;
        }

        #region Test_CarFunctions
        [Fact]
        public void CarFunctionKeysSpawnTeleportAndSwitchTheCar()
        {
            Road();
            CarMoveCartoon_ctrl car = Car(new Vector3(0f, 0.6f, 0f));
            Test_CarFunctions tester = new GameObject("Tester").AddComponent<Test_CarFunctions>();
            tester.carMove = car;
            // Thirty frames let the car settle on the ground before any key is tried.
            EngineHost.Step(30);
            Vector3 start = new Vector3(0f, 0.6f, 0f);

            // Home: back to the start, 2 m up and rolled 30°, from rest.
            car.GetComponent<Rigidbody>().position = new Vector3(5f, 0.6f, 30f);
            // Two frames let the moved body take its new place, so Home has to bring it back from
            // (5, 0.6, 30) rather than from the start.
            EngineHost.Step(2);
            Press(KeyCode.Home);
            Near(start + Vector3.up * 2f, car.transform.position, 0.2f);
            // An angle of exactly 30° to identity means the roll is the only rotation left on the
            // car.
            Assert.Equal(30f, Quaternion.Angle(Quaternion.identity, car.transform.rotation), 0);
            Assert.False(car.isKinematicCar);

            // Insert: to the same place keeping the car's motion.
            car.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 10f);
            Press(KeyCode.Insert);
            // With 10 m/s along +z set just before, the car must already be ahead of the start
            // after the two frames of Press and still hold more than half that speed.
            Assert.True(car.transform.position.z > start.z, "teleport keeps moving: " + car.transform.position);
            Assert.True(car.GetComponent<Rigidbody>().velocity.z > 5f);

            Press(KeyCode.PageDown);
            Assert.False(car.isDriveEnable);
            Press(KeyCode.PageUp);
            Assert.True(car.isDriveEnable);

            // K toggles: the first press makes both the controller flag and the Rigidbody
            // kinematic, and the second press clears both.
            Press(KeyCode.K);
            Assert.True(car.isKinematicCar);
            Assert.True(car.GetComponent<Rigidbody>().isKinematic);
            Press(KeyCode.K);
            Assert.False(car.isKinematicCar);
            Assert.False(car.GetComponent<Rigidbody>().isKinematic);
        }
        #endregion

        #region Test_PhysicForLanes
        [Fact]
        public void LanePhysicsDrivesTheBodyToTheChosenLaneAtTheWantedSpeed()
        {
            RoadPath_model road = Road();
            GameObject go = new GameObject("Body");
            // Kept inactive until every private field is set, so the components see the road, the
            // body and the speed when they wake.
            go.SetActive(false);
            go.transform.position = new Vector3(0f, 0f, 0f);
            Rigidbody body = go.AddComponent<Rigidbody>();
            // Gravity is off so that only the lane script moves the body.
            body.useGravity = false;
            PositionOverPath_model pos = go.AddComponent<PositionOverPath_model>();
            SetField(pos, "m_roadPath", road);
            Test_PhysicForLanes lanes = go.AddComponent<Test_PhysicForLanes>();
            SetField(lanes, "m_posOverPath", pos);
            SetField(lanes, "m_rigid", body);
            // 36 km/h is 10 m/s, the speed the body must reach below.
            SetField(lanes, "m_desiredPhycSpeedKmh", 36f);
            go.SetActive(true);

            // Two presses to the right: from the left lane (x = -3) to the right one (x = +3).
            Press(KeyCode.D);
            Press(KeyCode.D);
            Press(KeyCode.D);
            // Full forward input stays held through the whole wait.
            EngineHost.SetAxis("Vertical", 1f);
            EngineHost.Wait(4f);

            // Lanes sit at x = -3, 0 and +3 on the 9 m road, and the body must end exactly on the
            // right-hand one.
            Assert.Equal(3f, go.transform.position.x, 0);
            Assert.Equal(10f, body.velocity.magnitude, 0);
            // Four seconds at up to 10 m/s; asking for more than 30 m leaves room for the time
            // spent speeding up.
            Assert.True(go.transform.position.z > 30f, "z " + go.transform.position.z);

            // Reverse: the guide point goes behind and the body backs up.
            EngineHost.SetAxis("Vertical", -1f);
            EngineHost.Wait(2f);
            // Backing up at nearly the same 10 m/s, since the velocity along z must pass -9.
            Assert.True(body.velocity.z < -9f, "velocity " + body.velocity);
        }
        #endregion

        #region Test_Instantiator
        [Fact]
        public void InstantiatorFillsASquareGridColumnByColumnUpToTheCount()
        {
            GameObject prefab = new GameObject("Cone");
            GameObject grid = new GameObject("Grid");
            grid.SetActive(false);
            grid.transform.position = new Vector3(10f, 0f, 0f);
            Test_Instantiator inst = grid.AddComponent<Test_Instantiator>();
            inst.prefab = prefab;
            // Ten objects 2 m apart: the expected children fit columns of four along z, so child 3
            // is column 0, row 3 at z = 6, and child 9 is column 2, row 1 at x = 10 + 4, z = 2,
            // all offset from the grid's (10, 0, 0).
            inst.instantiateCount = 10;
            inst.objectSpacing = 2f;
            grid.SetActive(true);

            // One frame is enough for every child to exist under the grid.
            EngineHost.Step();

            Assert.Equal(10, grid.transform.childCount);
            Assert.Equal(new Vector3(10f, 0f, 6f), grid.transform.GetChild(3).position);
            Assert.Equal(new Vector3(14f, 0f, 2f), grid.transform.GetChild(9).position);
        }
        #endregion

        #region Test_CreatingSplineBezier
        [Fact]
        public void SplineFollowerRunsToTheEndAndBack()
        {
            DVirtualTransform[] nodes = new DVirtualTransform[3];
            // Nodes at z = 0, 5 and 10 make a straight 10 m spline along +z.
            for (int i = 0; i < 3; i++)
            {
                nodes[i] = new DVirtualTransform(new Vector3(0f, 0f, 5f * i), Quaternion.identity);
            }
            Transform follower = new GameObject("Follower").transform;
            Test_CreatingSplineBezier test = new GameObject("Spline").AddComponent<Test_CreatingSplineBezier>();
            test.spline = new DSpline3D(nodes, 2f / 3f);
            test.follower = follower;
            test.speed = 1f;

            // At 1 m/s the follower needs 10 s to reach the end; after 13 s it has come 3 m back,
            // so animMeters is 7, the follower sits at z = 7, and it faces the same way as the
            // nodes.
            EngineHost.Wait(13f);

            Assert.Equal(10f, test.spline.metersLenght, 1);
            Assert.Equal(7f, test.animMeters, 1);
            Near(new Vector3(0f, 0f, 7f), follower.position, 0.1f);
            Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, follower.rotation), 0);

            // The copy button shares the class and copies the struct.
            test.copyData = true;
            // The class field must come back as the very same instance, while the struct is copied
            // by value and its eyes field is read from the copy; copyData drops to false after one
            // frame, so the button acts only once.
            test.classOrigin = new ClassExamp();
            test.structOrigin = new StructExamp(4f);
            EngineHost.Step();
            Assert.Same(test.classOrigin, test.classCopy);
            Assert.Equal(2, test.structCopy.eyes);
            Assert.False(test.copyData);
        }
        #endregion

        #region Test_CreatingLevelLoader
        [Fact]
        public void LevelLoaderKeysLoadAndUnloadTheTracksScenes()
        {
            // Build indices 3 and 4 each create one named object when loaded, so Find shows
            // whether each scene is in.
            EngineHost.RegisterScene("Track_A", 3, () => new GameObject("Road A"));
            EngineHost.RegisterScene("Track_A_Props", 4, () => new GameObject("Props A"));
            LevelManager_scrObj levels = ScriptableObject.CreateInstance<LevelManager_scrObj>();
            // Track 7 lists both scenes, so the loader has to look the track up by its id to load
            // them together.
            levels.tracks.Add(new RSP.TrackScene_smodel { id = 7, name = "Track A", scenesBuildIndex = new[] { 3, 4 } });
            Test_CreatingLevelLoader loader = new GameObject("Loader").AddComponent<Test_CreatingLevelLoader>();
            loader.levelManager = levels;
            loader.trackID = 7;

            // K starts the load, and five more frames let it finish with progress at 1.
            Press(KeyCode.K);
            EngineHost.Step(5);

            Assert.Equal(1f, loader.progress);
            Assert.True(SceneManager.GetSceneByBuildIndex(3).isLoaded);
            Assert.NotNull(GameObject.Find("Props A"));

            // L unloads the track's scenes, which removes their objects.
            Press(KeyCode.L);
            EngineHost.Step(2);
            Assert.False(SceneManager.GetSceneByBuildIndex(3).isLoaded);
            Assert.Null(GameObject.Find("Props A"));
        }
        #endregion

        #region Highlight_ctrl
        Highlight_ctrl Highlight(GameObject go)
        {
            // Inactive while the fields are set, so the highlight reads them when it wakes.
            go.SetActive(false);
            Highlight_ctrl highlight = go.AddComponent<Highlight_ctrl>();
            SetField(highlight, "type", HighlitingType.Scale);
            SetField(highlight, "fadeCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            SetField(highlight, "m_From", Vector3.one);
            // The scale runs from 1 to 2 over 1 s on a linear curve, so each half second moves it
            // by 0.5.
            SetField(highlight, "m_To", Vector3.one * 2f);
            SetField(highlight, "m_Duration", 1f);
            go.SetActive(true);
            return highlight;
        }

        [Fact]
        public void HighlightPingPongsTheScaleUntilStopped()
        {
            GameObject go = new GameObject("Card");
            Highlight_ctrl highlight = Highlight(go);

            highlight.Highlighting(true);
            // The waits trace the ping-pong: 0.5 s gives 1.5, 1 s gives 2 at the top, 1.5 s gives
            // 1.5 on the way down, and 2.5 s gives 1.5 again, rising in the next 2 s cycle.
            EngineHost.Wait(0.5f);
            Assert.Equal(1.5f, go.transform.localScale.x, 1);
            EngineHost.Wait(0.5f);
            Assert.Equal(2f, go.transform.localScale.x, 1);
            // On the way back.
            EngineHost.Wait(0.5f);
            Assert.Equal(1.5f, go.transform.localScale.x, 1);
            EngineHost.Wait(1f);
            Assert.Equal(1.5f, go.transform.localScale.x, 1);

            highlight.Highlighting(false);
            // Once stopped, the scale must hold still and rest on one end of the range, not
            // part-way between.
            Vector3 stopped = go.transform.localScale;
            EngineHost.Wait(0.5f);
            Assert.Equal(stopped, go.transform.localScale);
            Assert.True(stopped == Vector3.one || stopped == Vector3.one * 2f, "snapped to an end: " + stopped);
        }

        [Fact]
        public void HighlightStartsAgainAfterTheObjectWasHidden()
        {
            GameObject go = new GameObject("Card");
            Highlight_ctrl highlight = Highlight(go);
            highlight.Highlighting(true);
            EngineHost.Wait(0.3f);

            // The loop must run again after the object is hidden and shown: the scale read 0.3 s
            // after the new call has to differ from the scale read before it.
            go.SetActive(false);
            go.SetActive(true);
            highlight.Highlighting(true);
            Vector3 before = go.transform.localScale;
            EngineHost.Wait(0.3f);

            Assert.NotEqual(before, go.transform.localScale);
        }
        #endregion
    }
}
