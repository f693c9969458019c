// Engine stand-in (not Unity's code): the one entry outside Unity's API. The player and the tests
// register scenes here and step frames on the simulated clock.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Set by Application.Quit.</summary>
        public static bool quitRequested { get; internal set; }

        /// <summary>Physics and other engine parts step here after the FixedUpdate messages.</summary>
        internal static event Action onFixedStep;

        /// <summary>A scene as Unity's build settings list it: its name, its build index and the
        /// code that creates its objects.</summary>
        public static void RegisterScene(string name, int buildIndex, Action build) { Scenes.Register(name, buildIndex, build); }

        /// <summary>Runs frames of 1/60 s: scene loads asked for, fixed steps, Start, Update,
        /// coroutines and invokes, LateUpdate, end of frame, destroys.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Runs frames until that many seconds of real (unscaled) time have passed.</summary>
        public static void Wait(float seconds)
        {
            float until = Time.realtimeSinceStartup + seconds;
            while (Time.realtimeSinceStartup < until - 1e-4f) Frame();
        }

        /// <summary>Runs frames until the condition holds or the seconds run out; tells which.</summary>
        public static bool WaitUntil(Func<bool> condition, float maxSeconds)
        {
            float until = Time.realtimeSinceStartup + maxSeconds;
            while (!condition())
            {
                if (Time.realtimeSinceStartup >= until) return false;
                Frame();
            }
            return true;
        }

        #region INPUT
        /// <summary>Held from the next frame on (GetKeyDown true in that frame); KeyCode.Mouse0.. are the mouse buttons.</summary>
        public static void PressKey(KeyCode key) { Input.Queue(key, true); }

        public static void ReleaseKey(KeyCode key) { Input.Queue(key, false); }

        /// <summary>What GetAxis and GetButton read for that name until set again.</summary>
        public static void SetAxis(string axisName, float value) { Input.SetAxis(axisName, value); }

        /// <summary>The touches of the next frame; in later frames they stand still, ended ones gone.</summary>
        public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }
        #endregion

        /// <summary>The app leaves (false) or comes back to (true) the foreground:
        /// OnApplicationFocus and OnApplicationPause, in Unity's order.</summary>
        public static void SetApplicationFocus(bool focused)
        {
            World.Broadcast(focused ? "OnApplicationPause" : "OnApplicationFocus", false);
            World.Broadcast(focused ? "OnApplicationFocus" : "OnApplicationPause", true);
        }

        /// <summary>Everything gone and the clock at zero, for a new start.</summary>
        public static void Reset()
        {
            World.Clear();
            Scheduler.Clear();
            Scenes.Clear();
            SceneManager.ClearEvents();
            Time.Reset();
            PhysicsWorld.Clear();
            Input.Clear();
            quitRequested = false;
        }

        static void Frame()
        {
            World.ProcessDestroys();
            Scenes.ProcessPending();
            Input.NextFrame();

            Time.frameCount++;
            Time.unscaledDeltaTime = Time.FrameSeconds;
            Time.deltaTime = Time.FrameSeconds * Time.timeScale;
            Time.unscaledTime += Time.FrameSeconds;
            Time.realtimeSinceStartup += Time.FrameSeconds;
            Time.time += Time.deltaTime;

            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.s_inFixedStep = true;
                World.RunStarts();
                World.Broadcast("FixedUpdate");
                onFixedStep?.Invoke();
                Scheduler.AfterFixedUpdate();
                Time.s_inFixedStep = false;
            }

            World.RunStarts();
            World.Broadcast("Update");
            Scheduler.AfterUpdate();
            World.Broadcast("LateUpdate");
            Scheduler.EndOfFrame();
            World.ProcessDestroys();
        }
    }
}
