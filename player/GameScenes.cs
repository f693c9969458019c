using Api4;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The game's scenes as its build lists them, each built as its scene file would: the root
    /// objects with the game's components and the serialized values the jobs read; SceneFill then
    /// fills the references left empty.
    /// </summary>
    public static class GameScenes
    {
        public const string Launcher = "RSP_GameLauncher";
        public const string UIHome = "RSP_UIHome";
        public const string Loading = "RSP_Loading";
        public const string Tutorial = "RSP_Tutorial";
        public const int TrackCount = 3;

        public static string TrackName(int id) { return "RSP_Track" + id; }

        public static int TrackBuildIndex(int id) { return 3 + id; }

        public static void Register(string serverUrl)
        {
            EngineHost.RegisterScene(Launcher, 0, () => BuildLauncher(serverUrl));
            EngineHost.RegisterScene(UIHome, 1, () => SceneFill.Fill(new[] { BuildHome() }));
        }

        #region LAUNCHER
        /// <summary>
        /// What the game keeps across loads (API, scene manager, focus, alerts, billing, analytics,
        /// audio) and the sign-in screens with the home they lead to.
        /// </summary>
        static void BuildLauncher(string serverUrl)
        {
            GameObject api = new GameObject("API");
            APIConnector_v4 connector = api.AddComponent<APIConnector_v4>();
            connector.serverUrl = serverUrl;
            api.AddComponent<APIUser_Ctrl_v4>().api = connector;
            api.AddComponent<APIChallenge_Ctrl_v4>().api = connector;

            SceneManager_Ctrl sceneManager = new GameObject("SceneManager").AddComponent<SceneManager_Ctrl>();
            Set(sceneManager, "m_nameGameLauncher", Launcher);
            Set(sceneManager, "m_nameUIHome", UIHome);
            Set(sceneManager, "m_nameLoadingScene", Loading);
            Set(sceneManager, "m_nameTutorialScene", Tutorial);
            sceneManager.levelManager = Assets.Get<LevelManager_scrObj>();

            AppFocusManager focus = new GameObject("AppFocusManager").AddComponent<AppFocusManager>();
            focus.isActive = true;
            new GameObject("MessagesPopups").AddComponent<MessagesPopups_Ctrl>();
            new GameObject("InApps").AddComponent<InApps_Manager>();
            new GameObject("InitLaunchPersist").AddComponent<InitLaunchPersist>();
            new GameObject("Analytics").AddComponent<AnalyticsManager>();
            new GameObject("Audio").AddComponent<AudioManager>();

            GameObject login = new GameObject("Login");
            Login_Ctrl loginCtrl = login.AddComponent<Login_Ctrl>();
            Register_Ctrl register = login.AddComponent<Register_Ctrl>();
            login.AddComponent<Animator>();
            loginCtrl.animatorRoot = register.animatorRoot = login.GetComponent<Animator>();

            GameObject messages = new GameObject("Messages", typeof(Animator));
            Messages_Ctrl messagesCtrl = messages.AddComponent<Messages_Ctrl>();
            On(Button(messages, "btnAlertOk"), messagesCtrl.HideAlertMessage);

            loginCtrl.anim_TermyCond = new GameObject("TermsAndConditions");
            loginCtrl.anim_TermyCond.SetActive(false);
            On(Button(loginCtrl.anim_TermyCond, "btnAcceptTerms"), loginCtrl.AcceptTermsAndConditions);

            UIInputField_view nameInput = new GameObject("RegisterName").AddComponent<UIInputField_view>();
            nameInput.minCharLimit = 3;
            nameInput.onClickAccept = new UnityEvent();
            nameInput.onClickAccept.AddListener(register.StartPlayServices);
            register.inputFieldUI = nameInput;

            GameObject home = BuildHome();
            SceneFill.Fill(new[] { api, sceneManager.gameObject, focus.gameObject, login, messages, nameInput.gameObject, home,
                                   GameObject.Find("MessagesPopups"), GameObject.Find("InApps"), GameObject.Find("Analytics"), GameObject.Find("Audio") });

            // The splash animation's closing event starts the sign-in.
            new GameObject("Splash").AddComponent<SceneAnimationEvent>().Wire(1f, loginCtrl.StartPlayServices);
        }
        #endregion

        #region HOME
        static GameObject BuildHome()
        {
            GameObject home = new GameObject("Home");
            home.AddComponent<Home_Ctrl>();
            return home;
        }
        #endregion

        #region WIRING
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }

        static Button Button(GameObject parent, string name)
        {
            GameObject button = new GameObject(name, typeof(RectTransform));
            button.transform.SetParent(parent.transform, false);
            return button.AddComponent<Button>();
        }

        /// <summary>A listener as the scene file wires it.</summary>
        static void On(Button button, UnityAction call) { button.onClick.AddListener(call); }
        #endregion
    }
}
