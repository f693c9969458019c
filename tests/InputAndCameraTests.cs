/*
 * Feeds pinch zoom, arrow-key movement and screen-following components fake touches, key presses
 * and frames through EngineHost, then checks the camera, transform and image position they leave.
 * Each test builds its own objects.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs driven by the player's input and the camera's screen maths: pinch zoom, keyboard
    /// movement, an image following a 3D object on screen.
    /// </summary>
    public class InputAndCameraTests : EngineTest
    {
        static Camera PinchCamera(bool orthographic)
        {
            GameObject go = new GameObject("Camera");
            Camera cam = go.AddComponent<Camera>();
            cam.orthographic = orthographic;
            go.AddComponent<PinchZoom_ctrl>();
            return cam;
        }

        /// <summary>
        /// Places two touches at x 100 and 300, each pushed outward by eachFinger, so their gap
        /// grows by twice eachFinger: Spread(5) takes it from 200 to 210 pixels.
        /// </summary>
        static void Spread(float eachFinger)
        {
            EngineHost.SetTouches(
                new Touch { fingerId = 0, position = new Vector2(100 - eachFinger, 500), deltaPosition = new Vector2(-eachFinger, 0), phase = TouchPhase.Moved },
                new Touch { fingerId = 1, position = new Vector2(300 + eachFinger, 500), deltaPosition = new Vector2(eachFinger, 0), phase = TouchPhase.Moved });
        }

        [Fact]
        public void SpreadingTwoFingersZoomsTheCameraInOnce()
        {
            Camera cam = PinchCamera(false);
            EngineHost.Step();

            Spread(5);
            EngineHost.Step(3);

            // The fingers moved 10 pixels apart: half a degree per pixel off the 60° view; the
            // frames after, the fingers rest and the view stays.
            Assert.Equal(55f, cam.fieldOfView, 3);
            Assert.True(Input.multiTouchEnabled);
        }

        [Fact]
        public void PinchOnAnOrthographicCameraKeepsItsSizeAboveZero()
        {
            Camera cam = PinchCamera(true);
            cam.fieldOfView = 60;
            EngineHost.Step();

            // Spread(50) widens the gap by 100 pixels; the test expects the orthographic size to
            // stop at 0.1 rather than reach zero or below, and the field of view, unused here, to
            // stay 60.
            Spread(50);
            EngineHost.Step();

            Assert.Equal(0.1f, cam.orthographicSize, 4);
            Assert.Equal(60f, cam.fieldOfView);
        }

        [Fact]
        public void ArrowKeyMovesTheAssignedObjectAtItsSpeed()
        {
            GameObject target = new GameObject("Target");
            Test_Movement move = new GameObject("Mover").AddComponent<Test_Movement>();
            // Points the mover's transform field at another object, so the last assertion shows it
            // moves its target and not itself.
            SetField(move, "transform", target.transform);
            move.speed = 3;

            EngineHost.PressKey(KeyCode.RightArrow);
            EngineHost.Wait(1f);
            EngineHost.ReleaseKey(KeyCode.RightArrow);
            EngineHost.Step(10);

            Assert.Equal(3f, target.transform.position.x, 2);
            Assert.Equal(0f, target.transform.position.z, 4);
            Assert.Equal(Vector3.zero, move.gameObject.transform.position);
        }

        [Fact]
        public void ImageFollowsTheObjectOnScreen()
        {
            Camera cam = new GameObject("Camera").AddComponent<Camera>();
            GameObject ball = new GameObject("Ball");
            ball.transform.position = new Vector3(0, 0, 10);
            RectTransform image = new GameObject("Image").AddComponent<RectTransform>();
            TestCamera follow = new GameObject("Follow").AddComponent<TestCamera>();
            follow.cam = cam;
            follow.obj3D = ball;
            follow.imageRef = image;

            EngineHost.Step();
            Assert.Equal(new Vector2(960, 540), image.anchoredPosition);

            // 2 m right and 1 m up at 10 m, with a 60° view on a 1920×1080 screen.
            ball.transform.position = new Vector3(2, 1, 10);
            EngineHost.Step();
            // At 10 m a 60° vertical view reaches tan 30° × 10 ≈ 5.77 m above centre, so 1 m up is
            // 540 / 5.77 ≈ 93.5 px past 540; the half-width is 5.77 × 16/9 ≈ 10.26 m, so 2 m right
            // is 960 × 2 / 10.26 ≈ 187.1 px past 960.
            Assert.Equal(1147.1f, image.anchoredPosition.x, 0);
            Assert.Equal(633.5f, image.anchoredPosition.y, 0);
        }
    }
}
