using System.Reflection;
using BWGameUtilities;
using BWRoadPath3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The testers' keys (and the effects tester's buttons) through the game's classes: a key
    /// pressed on the stand-in's input starts the power move, the car effect or the VFX it names.
    /// </summary>
    public class TesterKeysTests : EngineTest
    {
        #region VFX (as the effect prefabs hold them)
        /// <summary>
        /// A VFX of type T on an inactive object (woken by the caller): its effect object, the
        /// particles below it, an audio source prefab and empty sounds, as the prefab has them.
        /// </summary>
        static T Vfx<T>(Transform parent, string name, string effectField, string particlesField) where T : MonoBehaviour
        {
            // Created inactive so its fields are set before the VFX component wakes; the caller
            // activates it.
            GameObject go = new GameObject(name);
            go.SetActive(false);
            if (parent != null)
                go.transform.SetParent(parent, false);
            // Shown looks up the child by the name Effect, so this name has to stay as it is.
            GameObject effect = new GameObject("Effect");
            effect.transform.SetParent(go.transform, false);
            T vfx = go.AddComponent<T>();
            SetField(vfx, effectField, effect);
            // Every effect built here lasts 5 s unless a test sets its own.
            SetField(vfx, "m_effectDuration", 5f);
            // A null field name skips the particles, as the shield fragment builder does.
            if (particlesField != null)
            {
                GameObject particles = new GameObject("Particles");
                particles.transform.SetParent(effect.transform, false);
                SetField(vfx, particlesField, particles.AddComponent<ParticleSystem>());
            }
            // Walks every instance field, public or private, so each VFX type gets its audio data
            // without the builder naming those fields.
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Only Audio_smodel fields that are still null are filled, so any value already
                // set stays.
                if (f.FieldType == typeof(Audio_smodel) && f.GetValue(vfx) == null)
                    f.SetValue(vfx, new Audio_smodel());
                // The audio source prefab is matched by type and by name together, so a field with
                // that name but another type is left for the caller to fill.
                if (f.FieldType == typeof(AudioSource) && f.Name == "prefabAudioSourceVFX")
                    f.SetValue(vfx, new GameObject("AudioPrefab").AddComponent<AudioSource>());
            }
            return vfx;
        }

        /// <summary>
        /// Each builder passes the field names its own VFX type uses for the effect object and the
        /// particles; the names differ between types and must match the class exactly.
        /// </summary>
        static VFX_Idle Idle(Transform parent = null, string name = "Idle") { return Vfx<VFX_Idle>(parent, name, "parentIdleVFX", "m_parentParticles"); }
        static VFX_Launch Launch(Transform parent = null, string name = "Launch") { return Vfx<VFX_Launch>(parent, name, "m_parentLauchVFX", "m_parentParticles"); }
        static VFX_Hit Hit(Transform parent = null, string name = "Hit") { return Vfx<VFX_Hit>(parent, name, "parentHitVFX", "parentParticles"); }
        static VFX_Destroy Destroy(Transform parent = null, string name = "Destroy") { return Vfx<VFX_Destroy>(parent, name, "parentDestroyVFX", "parentParticles"); }
        static VFX_Projectile Projectile(Transform parent = null, string name = "Projectile") { return Vfx<VFX_Projectile>(parent, name, "parentVFX", "m_parentParticles"); }
        static VFX_Charge Charge(Transform parent = null, string name = "Charge") { return Vfx<VFX_Charge>(parent, name, "m_parentLauchVFX", "m_parentParticles"); }
        static VFX_MalitoLaunch Malito(Transform parent = null) { return Vfx<VFX_MalitoLaunch>(parent, "Malito", "parentIdleVFX", "m_parentParticles"); }

        /// <summary>
        /// A fragment gets no particles; its angle goes into m_angleOffset, and an Orbit child
        /// carries a rotation component aimed at the fragment.
        /// </summary>
        static VFX_SuperShieldFragment Fragment(Transform parent, float angle)
        {
            VFX_SuperShieldFragment fragment = Vfx<VFX_SuperShieldFragment>(parent, "Fragment" + angle, "parentHitVFX", null);
            SetField(fragment, "m_angleOffset", angle);
            GameObject orbit = new GameObject("Orbit");
            orbit.transform.SetParent(fragment.transform, false);
            VFX_RotationObject rotation = orbit.AddComponent<VFX_RotationObject>();
            rotation.target = fragment.transform;
            // The fragment's field named prefabAudioSourceVFX holds the orbit's rotation
            // component, and the super shield test reads it back to check the angle.
            SetField(fragment, "prefabAudioSourceVFX", rotation);
            return fragment;
        }

        /// <summary>
        /// An effect prefab as the tester instantiates it: active, so each copy wakes.
        /// </summary>
        static GameObject Prefab(MonoBehaviour vfx)
        {
            // Activated so that every copy made from it wakes at once.
            vfx.gameObject.SetActive(true);
            return vfx.gameObject;
        }

        /// <summary>
        /// Shown: the effect object the VFX turns on and off.
        /// </summary>
        static bool Shown(MonoBehaviour vfx)
        {
            // Throws a null reference if the object has no Effect child; every object built by Vfx
            // has one.
            return vfx.transform.Find("Effect").gameObject.activeSelf;
        }

        /// <summary>
        /// The key goes down in the next frame; released in the one after.
        /// </summary>
        static void Key(KeyCode key)
        {
            EngineHost.PressKey(key);
            EngineHost.Step();
            EngineHost.ReleaseKey(key);
            EngineHost.Step();
        }
        #endregion

        [Fact]
        public void PowerMoveTesterStartsAndStopsTheRoadFollowerWithTPressedWhileIIsHeld()
        {
            // The race status object exists before the car is built; the car goes into lane 1 and
            // gets ten frames to settle.
            RoadPath_model road = CarTests.Road();
            new GameObject("RaceStatus").AddComponent<RaceStatus_model>();
            CarTests.LaneCar car = CarTests.BuildCar(road, new Vector3(CarTests.LaneX(1), 0.6f, 0f));
            EngineHost.Step(10);

            // The car is turned off so that the tester and its prefabs are in place before the
            // tester wakes along with the car.
            car.go.SetActive(false);
            PUTTester_ctrl tester = car.go.AddComponent<PUTTester_ctrl>();
            PowerBhvMoveFollower_ctrl followerPrefab = new GameObject("Follower").AddComponent<PowerBhvMoveFollower_ctrl>();
            // The follower gets a height of 0.8 m, a height curve flat at 1, an offset curve
            // rising from 0 to 1 and an adapting distance of 10 m.
            SetField(followerPrefab, "m_height", 0.8f);
            SetField(followerPrefab, "m_distanceVsHeight", AnimationCurve.Linear(0f, 1f, 1f, 1f));
            SetField(followerPrefab, "m_distanceVsOffset", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            SetField(followerPrefab, "m_adaptingDistance", 10f);
            SetField(tester, "prefab1", followerPrefab.gameObject);
            SetField(tester, "prefab2", new GameObject("Zigzag").AddComponent<PowerBhvMoveZigzag_ctrl>().gameObject);
            SetField(tester, "prefab3", new GameObject("StepAside").AddComponent<PowerBhvMoveStepAside_ctrl>().gameObject);
            SetField(tester, "prefab4", new GameObject("Locate").AddComponent<PowerBhvMoveLocate_ctrl>().gameObject);
            SetField(tester, "prefab5", new GameObject("Parabolic").AddComponent<PowerBhvMoveParabolic_ctrl>().gameObject);
            SetField(tester, "prefab6", new GameObject("Threefold").AddComponent<PowerBhvMoveThreefold_ctrl>().gameObject);
            car.go.SetActive(true);
            // On waking, the tester holds a road follower that is a different object from prefab1.
            PowerBhvMoveFollower_ctrl follower = GetField<PowerBhvMoveFollower_ctrl>(tester, "roadFollower");
            Assert.NotSame(GetField<GameObject>(tester, "prefab1"), follower.gameObject);

            // T held first, then I: nothing starts.
            EngineHost.PressKey(KeyCode.T);
            EngineHost.Step();
            EngineHost.PressKey(KeyCode.I);
            EngineHost.Step(2);
            Assert.False(follower.isBhvRunning);
            EngineHost.ReleaseKey(KeyCode.T);
            EngineHost.Step();

            // I held, T goes down: the follower starts at the car and runs along the road.
            EngineHost.PressKey(KeyCode.T);
            EngineHost.Step();
            EngineHost.ReleaseKey(KeyCode.T);
            EngineHost.ReleaseKey(KeyCode.I);
            Assert.True(follower.isBhvRunning);
            float startZ = follower.transform.position.z;
            EngineHost.Wait(1f);
            // More than 20 m along +z in 1 s shows the follower runs forward along the road.
            Assert.True(follower.transform.position.z > startZ + 20f, "follower at z " + follower.transform.position.z + " from " + startZ);

            // F held, T goes down: it stops where it is.
            EngineHost.PressKey(KeyCode.F);
            EngineHost.Step();
            Key(KeyCode.T);
            Assert.False(follower.isBhvRunning);
            float stopZ = follower.transform.position.z;
            EngineHost.Wait(0.5f);
            Assert.Equal(stopZ, follower.transform.position.z);
        }

        [Fact]
        public void EffectsTesterButtonsStartTheTestCarsMovesAndPlayTheirEffectsForTheMovesTime()
        {
            RoadPath_model road = CarTests.Road();
            CarTests.LaneCar other = CarTests.BuildCar(road, new Vector3(CarTests.LaneX(0), 0.6f, 0f));
            CarTests.LaneCar car = CarTests.BuildCar(road, new Vector3(CarTests.LaneX(1), 0.6f, 0f));
            // Only the car marked as the test car should be acted on; the other car in lane 0 must
            // stay untouched.
            SetField(car.special, "m_isTestCar", true);
            // Lane index 1 matches the car's place at LaneX(1).
            car.assist.currLaneIx = 1;
            EngineHost.Step(30);

            // The tester must hook these two buttons when it wakes, because the test only calls
            // onClick afterwards.
            Button ice = new GameObject("btnIce").AddComponent<Button>();
            ice.gameObject.AddComponent<TesterButtons_ctrl>();
            Button shield = new GameObject("btnShield").AddComponent<Button>();
            shield.gameObject.AddComponent<TesterButtons_ctrl>();

            GameObject go = new GameObject("PUEffectsTester");
            go.SetActive(false);
            PUEffectsTester_ctrl tester = go.AddComponent<PUEffectsTester_ctrl>();
            Transform parentIce = new GameObject("VfxIce").transform;
            Transform parentShield = new GameObject("VfxShield").transform;
            // Each prefab is built with no parent and then activated; the tester's copies are
            // checked under the parent transforms set below.
            SetField(tester, "prefab_idleIce", Prefab(Idle()));
            SetField(tester, "prefab_hitIce", Prefab(Hit()));
            SetField(tester, "prefab_destroyIce", Prefab(Destroy()));
            SetField(tester, "prefab_idleShield", Prefab(Idle()));
            SetField(tester, "prefab_launchShield", Prefab(Launch()));
            SetField(tester, "prefab_destroyShield", Prefab(Destroy()));
            SetField(tester, "prefab_launchTurbo", Prefab(Launch()));
            SetField(tester, "prefab_projectileTurbo", Prefab(Projectile()));
            SetField(tester, "prefab_hitMisile", Prefab(Hit()));
            SetField(tester, "vfx_parentIce", parentIce);
            SetField(tester, "vfx_parentShield", parentShield);
            SetField(tester, "vfx_parentTurbo", new GameObject("VfxTurbo").transform);
            SetField(tester, "vfx_parentMisile", new GameObject("VfxMisile").transform);
            go.SetActive(true);
            // One frame lets the tester find the test car and create its VFX copies.
            EngineHost.Step();
            Assert.Same(car.special, GetField<CarSpecialMoveToon_ctrl>(tester, "carSpecialMoves"));
            VFX_Idle idleIce = GetField<VFX_Idle>(tester, "vfx_idleIce");
            VFX_Hit hitIce = GetField<VFX_Hit>(tester, "vfx_hitIce");
            VFX_Destroy destroyIce = GetField<VFX_Destroy>(tester, "vfx_destroyIce");
            VFX_Idle idleShield = GetField<VFX_Idle>(tester, "vfx_idleShield");
            VFX_Destroy destroyShield = GetField<VFX_Destroy>(tester, "vfx_destroyShield");
            // The ice idle copy sits under the ice parent, and every ice effect starts hidden.
            Assert.Same(parentIce, idleIce.transform.parent);
            Assert.False(Shown(idleIce) || Shown(hitIce) || Shown(destroyIce));

            // Ice: the test car (not the other) is held in the ice cube; its idle and hit play.
            ice.onClick.Invoke();
            EngineHost.Step();
            Assert.True(car.special.isUnderSpecialMove);
            Assert.False(other.special.isUnderSpecialMove);
            Assert.True(Shown(idleIce) && Shown(hitIce));
            Assert.False(Shown(destroyIce));

            // After the cube's 8 s: the car is free, idle and hit stop and the destroy plays.
            EngineHost.Wait(8.1f);
            Assert.False(car.special.isUnderSpecialMove);
            Assert.False(Shown(idleIce) || Shown(hitIce));
            Assert.True(Shown(destroyIce));

            // Shield: on for its 10 s with its idle, then off with the destroy.
            shield.onClick.Invoke();
            EngineHost.Step();
            Assert.True(Shown(idleShield));
            EngineHost.Wait(10.1f);
            Assert.False(Shown(idleShield));
            Assert.True(Shown(destroyShield));
        }

        [Fact]
        public void VfxKeysPlayAndStopTheirEffectsAndTheSecondHarnessRunsOneKeyPerGroup()
        {
            // Controller_VFX: every field filled, as its test scene has them.
            GameObject first = new GameObject("Controller_VFX");
            // Kept inactive until every field is set; each effect field gets a built VFX under
            // this object.
            first.SetActive(false);
            Controller_VFX vfx = first.AddComponent<Controller_VFX>();
            Transform t = first.transform;
            vfx.vfx_Projectilefreeze = Projectile(t); vfx.vfx_launchFreeze = Launch(t); vfx.vfx_DestroyIceFreeze = Destroy(t); vfx.vfx_HitIceFreeze = Hit(t);
            vfx.vfx_TurboProjectile = Projectile(t); vfx.vfx_TurboLaunch = Launch(t);
            vfx.vfx_MisilHit = Hit(t); vfx.vfx_MisilLaunch = Launch(t);
            vfx.vfx_ShieldIdle = Idle(t); vfx.vfx_ShieldDestroy = Destroy(t); vfx.vfx_ShieldLaunch = Launch(t); vfx.vfx_ShieldRepel = Hit(t);
            vfx.vfx_WaveCharge = Charge(t); vfx.vfx_WaveLaunch = Launch(t); vfx.vfx_WaveHit = Hit(t);
            vfx.vfx_tornadoProjectile = Projectile(t); vfx.vfx_twisterIdle = Idle(t);
            vfx.vfx_rocketProjectile = Projectile(t); vfx.vfx_rocketLaunch = Launch(t); vfx.vfx_rocketHit = Hit(t);
            vfx.vfx_launchShaman = Launch(t);
            vfx.vfx_projectileCoconuts = Projectile(t); vfx.vfx_hitCoconuts = Hit(t);
            vfx.vfx_projectileBubble = Projectile(t); vfx.vfx_destroyBubble = Destroy(t);
            // The children are activated while the parent is still off, so each VFX wakes together
            // with the harness when it turns on.
            foreach (Transform child in t)
                child.gameObject.SetActive(true);
            first.SetActive(true);
            // One frame to start up before any key is pressed.
            EngineHost.Step();

            // Shield: A plays the idle and the launch; S stops the idle and plays the destroy.
            Key(KeyCode.A);
            Assert.True(Shown(vfx.vfx_ShieldIdle) && Shown(vfx.vfx_ShieldLaunch));
            Key(KeyCode.S);
            Assert.False(Shown(vfx.vfx_ShieldIdle));
            Assert.True(Shown(vfx.vfx_ShieldDestroy));

            // Rocket: H launches it in flight; J ends the flight with the hit.
            Key(KeyCode.H);
            Assert.True(Shown(vfx.vfx_rocketLaunch) && Shown(vfx.vfx_rocketProjectile));
            Key(KeyCode.J);
            Assert.False(Shown(vfx.vfx_rocketProjectile));
            Assert.True(Shown(vfx.vfx_rocketHit));

            // Wave: O charges; P stops the charge and launches.
            Key(KeyCode.O);
            Assert.True(Shown(vfx.vfx_WaveCharge));
            Key(KeyCode.P);
            Assert.False(Shown(vfx.vfx_WaveCharge));
            Assert.True(Shown(vfx.vfx_WaveLaunch));
            // The first harness is turned off so its keys, A among them, act only on the second
            // harness from here on.
            first.SetActive(false);

            // ControllerTest_VFX_2, the same job for more powers.
            GameObject second = new GameObject("ControllerTest_VFX_2");
            second.SetActive(false);
            ControllerTest_VFX_2 vfx2 = second.AddComponent<ControllerTest_VFX_2>();
            t = second.transform;
            vfx2.vfx_launchFlash = Launch(t); vfx2.vfx_launchAppearFlash = Launch(t);
            vfx2.vfx_projectileFire = Projectile(t); vfx2.vfx_hitFire = Hit(t);
            vfx2.vfx_projectileOil = Projectile(t); vfx2.vfx_hitOil = Hit(t);
            vfx2.vfx_launchSS = Launch(t); vfx2.vfx_hitSS = Hit(t);
            // Fragments at 0°, 120° and 240°, each built with its own orbit.
            vfx2.vfx_superShieldFragment_0 = Fragment(t, 0f); vfx2.vfx_superShieldFragment_120 = Fragment(t, 120f); vfx2.vfx_superShieldFragment_240 = Fragment(t, 240f);
            vfx2.vfx_idleSS = Idle(t); vfx2.vfx_destroySS = Destroy(t);
            vfx2.vfx_hitStorm = Hit(t); vfx2.vfx_idleStorm = Idle(t);
            vfx2.vfx_eggLaunch = Launch(t);
            vfx2.vfx_malitoLaunch = Malito(t);
            foreach (Transform child in t)
                child.gameObject.SetActive(true);
            second.SetActive(true);
            EngineHost.Step();

            // Super shield: A plays the launch, the idle and the three fragments at their angles;
            // D plays the destroy, stops the launch and the idle and leaves the fragments on.
            Key(KeyCode.A);
            Assert.True(Shown(vfx2.vfx_launchSS) && Shown(vfx2.vfx_idleSS));
            Assert.True(Shown(vfx2.vfx_superShieldFragment_0) && Shown(vfx2.vfx_superShieldFragment_120) && Shown(vfx2.vfx_superShieldFragment_240));
            VFX_RotationObject orbit = GetField<VFX_RotationObject>(vfx2.vfx_superShieldFragment_120, "prefabAudioSourceVFX");
            Assert.True(orbit.gameObject.activeSelf);
            // The orbit carries the fragment's 120° offset and is active, so playing the super
            // shield passes each angle on.
            Assert.Equal(120f, orbit.angleOffset);
            Key(KeyCode.D);
            Assert.True(Shown(vfx2.vfx_destroySS));
            Assert.False(Shown(vfx2.vfx_launchSS) || Shown(vfx2.vfx_idleSS));
            Assert.True(Shown(vfx2.vfx_superShieldFragment_0));

            // Keys of different groups in one frame: the fire ball and the oil both start.
            EngineHost.PressKey(KeyCode.I);
            EngineHost.PressKey(KeyCode.Q);
            EngineHost.Step();
            Assert.True(Shown(vfx2.vfx_projectileFire) && Shown(vfx2.vfx_projectileOil));
            // Both keys are released and a frame runs, so neither is still down when the storm
            // keys are pressed.
            EngineHost.ReleaseKey(KeyCode.I);
            EngineHost.ReleaseKey(KeyCode.Q);
            EngineHost.Step();

            // Storm: Z idles, C stops it.
            Key(KeyCode.Z);
            Assert.True(Shown(vfx2.vfx_idleStorm));
            Key(KeyCode.C);
            Assert.False(Shown(vfx2.vfx_idleStorm));
        }
    }
}
