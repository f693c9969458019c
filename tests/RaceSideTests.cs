using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Race-side jobs that run on the engine's physics and drawing parts: the chase camera, the
    /// body-spin test script, the scrolling material.
    /// </summary>
    public class RaceSideTests : EngineTest
    {
        static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
        {
            Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
        }

        /// <summary>A car body gliding at the given velocity and a chase camera placed 6 m behind
        /// and 2 m above it, as the scene places it.</summary>
        static CameraFollowCar ChaseCamera(Vector3 velocity, out Rigidbody car)
        {
            car = new GameObject("Car").AddComponent<Rigidbody>();
            car.useGravity = false;
            car.velocity = velocity;
            GameObject cam = new GameObject("CameraRig");
            cam.SetActive(false);
            cam.transform.SetParent(car.transform, false);
            cam.transform.localPosition = new Vector3(0, 2, -6);
            CameraFollowCar follow = cam.AddComponent<CameraFollowCar>();
            follow.referencePoint = car.transform;
            follow.carRigid = car;
            cam.SetActive(true);
            return follow;
        }

        [Fact]
        public void ChaseCameraFollowsTheMovingCarFartherAsItSpeedsUp()
        {
            CameraFollowCar follow = ChaseCamera(new Vector3(0, 0, 10), out Rigidbody car);

            EngineHost.Wait(2f);

            Vector3 carPos = car.transform.position;
            Assert.True(carPos.z > 19f, "the body did not move: " + carPos);
            // 10 m/s is half of maxAwaySpeed (20): the radius grows from 6 by half of awayRange (1.5).
            Near(new Vector3(0, 2, carPos.z - 6.75f), follow.transform.position, 0.05f);
            Near((carPos - follow.transform.position).normalized, follow.transform.forward);
            Assert.Null(follow.transform.parent);
        }

        [Fact]
        public void ChaseCameraStaysBehindACarThatReverses()
        {
            CameraFollowCar follow = ChaseCamera(new Vector3(0, 0, -10), out Rigidbody car);

            EngineHost.Wait(2f);

            // Driving straight backwards counts as no slide: no orbit around the car.
            Vector3 carPos = car.transform.position;
            Near(new Vector3(0, 2, carPos.z - 6.75f), follow.transform.position, 0.05f);
        }

        [Fact]
        public void SpinTestDrivesTheBodyToTheTargetSpin()
        {
            GameObject go = new GameObject("Body");
            go.SetActive(false);
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            Test_RigidbodyMembers spin = go.AddComponent<Test_RigidbodyMembers>();
            SetField(spin, "applyForce", true);
            SetField(spin, "angularVelocity", new Vector3(0, 3, 0));
            go.SetActive(true);

            EngineHost.Wait(1f);

            // 50 fixed steps at about 3 rad/s (less the default angular drag) turn it by about 172°.
            Near(new Vector3(0, 3, 0), body.angularVelocity);
            Near(Quaternion.Euler(0, 171.7f, 0) * Vector3.forward, go.transform.forward, 0.01f);
            Near(new Vector3(0, 3, 0), GetField<Vector3>(spin, "currAngularVelocity"));
        }

        [Fact]
        public void SpinTestInLocalAxesSpinsAboutTheBodysOwnAxis()
        {
            GameObject go = new GameObject("Body");
            go.SetActive(false);
            go.transform.rotation = Quaternion.Euler(0, 0, 90);
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            Test_RigidbodyMembers spin = go.AddComponent<Test_RigidbodyMembers>();
            SetField(spin, "useLocalAngular", true);
            SetField(spin, "localAngularVelocity", new Vector3(0, 2, 0));
            go.SetActive(true);

            EngineHost.Wait(0.5f);

            // Tilted 90° about z, the body's up is world -x: it spins about that axis and keeps it.
            Near(new Vector3(-2, 0, 0), body.angularVelocity);
            Near(new Vector3(-1, 0, 0), go.transform.up);
            Near(new Vector3(0, 2, 0), GetField<Vector3>(spin, "currLocalAngularVelocity"));
        }

        static Material ScrollingMaterial(bool axisX, bool axisY)
        {
            GameObject go = new GameObject("Road");
            go.SetActive(false);
            VFX_OffsetMatAnim scroll = go.AddComponent<VFX_OffsetMatAnim>();
            Material material = new Material(Shader.Find("Standard"));
            material.mainTextureOffset = new Vector2(7, 7);
            SetField(scroll, "m_materialEffect", material);
            scroll.axisX = axisX;
            scroll.axisY = axisY;
            go.SetActive(true);
            return material;
        }

        [Fact]
        public void MaterialScrollsItsTextureWithTheClock()
        {
            Material material = ScrollingMaterial(false, true);
            Assert.Equal(Vector2.zero, material.mainTextureOffset);

            EngineHost.Wait(1f);

            Assert.Equal(0f, material.mainTextureOffset.x, 3);
            Assert.Equal(2f, material.mainTextureOffset.y, 2);
        }

        [Fact]
        public void MaterialWithBothAxesScrollsOnlyAlongX()
        {
            Material material = ScrollingMaterial(true, true);

            EngineHost.Wait(1f);

            Assert.Equal(2f, material.mainTextureOffset.x, 2);
            Assert.Equal(0f, material.mainTextureOffset.y, 3);
        }
    }
}
