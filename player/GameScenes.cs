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
            Assets.Clear();
            // The home the sign-in leads to is the home UI scene's.
            SceneFill.empty.UnionWith(new[] { "Login_Ctrl.home_Ctrl", "Login_Ctrl.tutorial_Ctrl", "Register_Ctrl.home_Ctrl" });
            // The prefabs the scenes instantiate, by what their callers read on them.
            SceneFill.prefabs["GarageHome_ctrl.cardCarPrefab"] = typeof(UICardFaceCar_view);
            SceneFill.prefabs["GarageHome_ctrl.categoryInfoPrefab"] = typeof(UICategoryInfo_view);
            SceneFill.prefabs["EnvelopesHome_ctrl.envelopUIPrefab"] = typeof(UIEnvelopes_view);
            SceneFill.prefabs["UIPowerupsListSelect_view.cardPowerupPrefab"] = typeof(UICardPowerup_view);
            SceneFill.prefabs["PowerUpHome_ctrl.cardPowerupPrefab"] = typeof(UICardPowerup_view);
            SceneFill.prefabs["PowerUpHome_ctrl1.cardPowerupPrefab"] = typeof(UICardPowerup_view);
            SceneFill.prefabs["PowerUpHome_ctrl1.cardSlotSelectable"] = typeof(SelectableSlot_ctrl);
            SceneFill.prefabs["UIGameplayMaster_ctrl.prefabSummary"] = typeof(SummaryRace_ctrl);
            // The home's views as many as the scene holds: a card per power-up, the race envelope
            // slots, the store's promotions, the equipped power-up slots.
            SceneFill.counts["PowerUpHome_ctrl.powerupCardsUI"] = System.Enum.GetValues(typeof(RSP.PowerUpTag)).Length;
            SceneFill.counts["EnvelopesHome_ctrl.m_envelopesUI"] = 4;
            SceneFill.counts["StoreHome_ctrl.uiEnvelopeProms"] = 3;
            SceneFill.counts["PowerupGarageSelecteds_ctrl.m_slotButtons"] = 4;
            SceneFill.parts.Add(typeof(UITweenScale_view));
            EngineHost.RegisterScene(Launcher, 0, () => BuildLauncher(serverUrl));
            HomeJobs2Fill();
            EngineHost.RegisterScene(UIHome, 1, () => { GameObject[] home = BuildHome(); HomeJobs2Build(home[0]); WireHome(home); HomeJobs2Wire(); PowerUps1(home[0]); });
            RaceScenes.Register();
        }

        #region LAUNCHER
        /// <summary>
        /// What the game keeps across loads (API, scene manager, focus, alerts, analytics, audio)
        /// and the sign-in screens.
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

            SceneFill.Fill(new[] { api, sceneManager.gameObject, focus.gameObject, login, messages, nameInput.gameObject,
                                   GameObject.Find("MessagesPopups"), GameObject.Find("Analytics"), GameObject.Find("Audio") });

            InputField nameField = new GameObject("NameField", typeof(RectTransform)).AddComponent<InputField>();
            nameField.transform.SetParent(nameInput.transform, false);
            nameField.textComponent = Get<Text>(nameInput, "m_inputText");

            // The splash animation's closing event starts the sign-in.
            new GameObject("Splash").AddComponent<SceneAnimationEvent>().Wire(1f, loginCtrl.StartPlayServices);
        }
        #endregion

        #region HOME
        static GameObject[] BuildHome()
        {
            GameObject home = new GameObject("Home");
            home.AddComponent<Home_Ctrl>();
            // The store popup, and the billing manager that looks it up with the store and home.
            new GameObject("PopupStore", typeof(RectTransform)).AddComponent<UIPopupStore_view>().transform.SetParent(home.transform, false);
            GameObject inApps = new GameObject("InApps");
            inApps.AddComponent<InApps_Manager>();
            // The envelope's flip card and the top menu's free envelope.
            home.AddComponent<ShowFlipCardAnim_Ctrl>();
            new GameObject("TopMenu", typeof(RectTransform)).AddComponent<TopMenu_Ctrl>().transform.SetParent(home.transform, false);
            return new[] { home, inApps };
        }

        /// <summary>The home's buttons calling their views, as the scene's listeners do.</summary>
        static void WireHome(GameObject[] roots)
        {
            SceneFill.Fill(roots);
            UIFirstEnvelopeTutorial_view firstEnvelope = roots[0].GetComponentInChildren<UIFirstEnvelopeTutorial_view>(true);
            On(Get<UIButton_view>(firstEnvelope, "m_btnOpenFirstEnvelope"), firstEnvelope.BtnInvokeOnOpenFirstEnvelope);
            ShowFlipCardAnim_Ctrl flip = roots[0].GetComponent<ShowFlipCardAnim_Ctrl>();
            Get<GameObject>(flip, "m_parentFlipCard").AddComponent<SceneAnimationEvent>().Wire(0.5f, flip.HideFlipCard, true);
            UIFreeEnvelope_view freeEnvelope = roots[0].GetComponentInChildren<UIFreeEnvelope_view>(true);
            On(Get<UIButton_view>(freeEnvelope, "m_btnFreeEnvlope"), freeEnvelope.BtnInvokeOnOpenFreeEnvelope);
            UIOpenEnvelopeFullSlots_view fullSlots = roots[0].GetComponentInChildren<UIOpenEnvelopeFullSlots_view>(true);
            On(Button(Get<UITweenScale_view>(fullSlots, "m_parentOpenEnvelopeVideo").gameObject, "btnVideo"), fullSlots.BtnInvokeOnShowVideoFullSlots);
            On(Button(Get<UITweenScale_view>(fullSlots, "m_parentBuyCoins").gameObject, "btnBuyCoins"), fullSlots.BtnInvokeOnBuyEnvelopeCoins);
            On(Button(fullSlots.gameObject, "btnClose"), fullSlots.BtnInvokeOnClosePopup);
            fullSlots.gameObject.SetActive(false);
            // The popups start hidden; their buttons call them.
            UIPopupUnlockEnvelope_view unlock = roots[0].GetComponentInChildren<UIPopupUnlockEnvelope_view>(true);
            On(Get<UIButton_view>(unlock, "m_btnAccept"), unlock.BtnInvokeOnAcceptAccel);
            On(Get<UIButton_view>(unlock, "m_btnReject"), unlock.BtnInvokeOnRejectAccel);
            unlock.gameObject.SetActive(false);
            roots[0].GetComponentInChildren<UIPopupNoEnoughtCoins_view>(true).gameObject.SetActive(false);
            roots[0].GetComponentInChildren<EnvelopContent_ctrl>(true).gameObject.SetActive(false);
            roots[0].GetComponentInChildren<UIPopupStore_view>(true).transform.GetChild(0).gameObject.SetActive(false);
            roots[0].GetComponentInChildren<UIEnvelopOpened_view>(true).gameObject.SetActive(false);
            UICategoryCardOpened_view categoryCard = roots[0].GetComponentInChildren<UICategoryCardOpened_view>(true);
            Get<GameObject>(categoryCard, "m_parentCategory").AddComponent<RectTransform>().gameObject.AddComponent<UITweenScale_view>();
            Get<UICategoryStatus_view>(categoryCard, "categoryUI").minimalPointsCategory.AddRange(new int[Assets.Get<CategoryManager_scrObj>().categories.Count]);
            UIPopupNoEnoughtCoins_view noCoins = roots[0].GetComponentInChildren<UIPopupNoEnoughtCoins_view>(true);
            UIPopupRanking_view ranking = roots[0].GetComponentInChildren<UIPopupRanking_view>(true);
            Localise(roots[0], "BTN_PLAY", Get<UIButton_view>(roots[0].GetComponent<Home_Ctrl>(), "m_btnGo"),
                     "BTN_OPEN", Get<UIButton_view>(firstEnvelope, "m_btnOpenFirstEnvelope"),
                     "BTN_UNLOCK", Get<UIButton_view>(unlock, "m_btnAccept"), "BTN_CANCEL", Get<UIButton_view>(unlock, "m_btnReject"),
                     "BTN_ACCEPT", Get<UIButton_view>(noCoins, "m_btnAcceptBuyCoins"), "BTN_CANCEL", Get<UIButton_view>(noCoins, "m_btnRejectBuyCoins"),
                     "TXT_RANKING_COINS", Get<UIButton_view>(ranking, "m_btnRankCoins"), "TXT_RANKING_WINS", Get<UIButton_view>(ranking, "m_btnRankWons"));
        }

        /// <summary>The scene's texts written in code (LocalizationText's keys), each a button's label,
        /// which the scene's BWLocalizationByCode sets at its start.</summary>
        static void Localise(GameObject holder, params object[] keysAndButtons)
        {
            System.Type entryType = typeof(BWLocalizationByCode).GetNestedType("LocalizationText_smodel", System.Reflection.BindingFlags.NonPublic);
            System.Collections.IList entries = (System.Collections.IList)System.Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(entryType));
            for (int i = 0; i < keysAndButtons.Length; i += 2)
            {
                Text label = new GameObject("txtLabel", typeof(RectTransform)).AddComponent<Text>();
                label.transform.SetParent(((Component)keysAndButtons[i + 1]).transform, false);
                object entry = System.Activator.CreateInstance(entryType, true);
                Set(entry, "text", label);
                Set(entry, "key", keysAndButtons[i]);
                entries.Add(entry);
            }
            Set(holder.AddComponent<BWLocalizationByCode>(), "m_textLocalization", entries);
        }
        #endregion

        #region HOME JOBS II
        /// <summary>What the home's jobs II read from the scene before the fill: prefabs and view counts.</summary>
        static void HomeJobs2Fill()
        {
            SceneFill.counts["PowerupGarageSelecteds_ctrl.m_slotIcons"] = 4;
            SceneFill.prefabs["RankingHome_ctrl.m_playerRankPrefab"] = typeof(UIPlayerRank_view);
            SceneFill.counts["UITutorialPart_view.m_stepPanels"] = 3;
        }

        /// <summary>The home's objects that no field of the home leads to: the ranking, the tutorial hints,
        /// the cars' swipe row and LeanTouch, the menu icons.</summary>
        static void HomeJobs2Build(GameObject home)
        {
            new GameObject("Ranking").AddComponent<RankingHome_ctrl>().transform.SetParent(home.transform, false);
            new GameObject("Tutorial").AddComponent<Tutorial_Ctrl>().transform.SetParent(home.transform, false);
            SelectionManager swipes = new GameObject("CarsSelection").AddComponent<SelectionManager>();
            swipes.transform.SetParent(home.transform, false);
            swipes.checkSwipes = true;
            swipes.currentPos = 0;
            swipes.speed = 4000f;
            swipes.arrayLength = Assets.CharacterCount;
            swipes.menusParent = new GameObject("CarsRow", typeof(RectTransform));
            swipes.menusParent.transform.SetParent(swipes.transform, false);
            // LeanTouch hands a finger's swipe to the row.
            Lean.LeanTouch touch = new GameObject("LeanTouch").AddComponent<Lean.LeanTouch>();
            touch.transform.SetParent(home.transform, false);
            touch.OnFingerSwipe.AddListener(swipes.OnFingerSwipe);
            // The menu's icons (envelopes, garage, power-ups), each with its new-item badge; a tap selects it.
            Menu_Icons_Ctrl menu = new GameObject("MenuIcons").AddComponent<Menu_Icons_Ctrl>();
            menu.transform.SetParent(home.transform, false);
            menu.icons = new System.Collections.Generic.List<GameObject>();
            foreach (RSP.NotificationUI tag in new[] { RSP.NotificationUI.Envelope, RSP.NotificationUI.Garage, RSP.NotificationUI.Powerups })
            {
                GameObject icon = new GameObject("icon" + tag, typeof(RectTransform));
                icon.transform.SetParent(menu.transform, false);
                Set(icon.AddComponent<Menu_Icon_Info>(), "m_notificationTag", tag);
                int index = menu.icons.Count;
                menu.icons.Add(icon);
                GameObject button = new GameObject("btnIcon", typeof(RectTransform));
                button.transform.SetParent(icon.transform, false);
                button.AddComponent<UIButton_view>().onClick.AddListener(() => menu.SetSelectedIcon(index));
            }
        }

        /// <summary>The home's jobs II as the scene file wires them after the fill: the listeners of
        /// its buttons, and the popups and panels it holds hidden until opened.</summary>
        static void HomeJobs2Wire()
        {
            // Power-up upgrade: the details' upgrade and close buttons, the upgrade view's close.
            PowerUpHome_ctrl powerups = Object.FindObjectOfType<PowerUpHome_ctrl>();
            UIPowerupCardDetails_view details = powerups.powerupDetailsUI;
            Get<UIButton_view>(details, "m_btnUpgrade").gameObject.AddComponent<Image>();
            On(Get<UIButton_view>(details, "m_btnUpgrade"), details.BtnInvokeOnUpgradePowerup);
            On(Button(details.gameObject, "btnClose"), details.BtnInvokeOnClosePowerupDetails);
            On(Button(powerups.upgradePowerupUI.gameObject, "btnClose"), powerups.upgradePowerupUI.BtnInvokeOnCloseUpgradePowerups);
            Hide(details, powerups.upgradePowerupUI, powerups.noCoinsUI);
            // A not-owned power-up's card shows the locked info the prefab holds: level 1.
            Get<UserPowerUps_smodel>(powerups, "m_userPowerupInfoLocked").levelId = 1;
            // The race's power-ups: the list of the others opens from a slot.
            Hide(Get<UITweenScale_view>(Object.FindObjectOfType<UIPowerupsListSelect_view>(), "m_parentPUList"));
            // The ranking popup's boards are the lists its controller fills.
            RankingHome_ctrl ranking = Object.FindObjectOfType<RankingHome_ctrl>();
            UIPopupRanking_view rankingUI = Get<UIPopupRanking_view>(ranking, "m_rankingUI");
            Set(ranking, "m_parentListRankingCoins", Get<Transform>(rankingUI, "m_parentListRankingCoins"));
            Set(ranking, "m_parentListRankingWons", Get<Transform>(rankingUI, "m_parentListRankingWons"));
            Hide(rankingUI);
            // Settings (sliders to the mixer, the publisher's page for its links, credits), the profile card,
            // the categories list, the store popup.
            GarageHome_ctrl garage = Object.FindObjectOfType<GarageHome_ctrl>();
            garage.configUI.urlPrivacity = garage.configUI.urlTyC = garage.configUI.urlHelp = "http://www.gamepublisher.example";
            Get<Slider>(garage.configUI, "m_musicSlide").onValueChanged.AddListener(garage.configUI.SetMusicLevel);
            Get<Slider>(garage.configUI, "m_sfxSlide").onValueChanged.AddListener(garage.configUI.SetSFXLevel);
            garage.parentCategoriesList = Get<RectTransform>(garage.categoriesInfoListUI, "m_parentCategories");
            powerups.noCoinsUI.onAcceptBuyCoins.AddListener(garage.popStoreUI.Init);
            Hide(Get<UICredits_view>(garage.configUI, "m_creditsUI"), garage.configUI, garage.categoriesInfoListUI,
                 Get<GameObject>(garage.userUI, "m_parentCard").transform, garage.popStoreUI.transform.GetChild(0));
            // The race rewards shown at home close on their continue button.
            On(Button(Get<GameObject>(garage.rewardUI, "m_parentPackRewards"), "btnContinue"), garage.HideRewardsFromGarage);
            // The coins claim's buttons are in its panel, which it hides once claimed.
            UIClaimRewardCoins_view claim = Get<UIClaimRewardCoins_view>(garage.rewardUI, "m_claimCoins");
            foreach (string button in new[] { "m_btnClaim", "m_btnDoubleByVideo" })
                Get<UIButton_view>(claim, button).transform.SetParent(Get<GameObject>(claim, "m_parentClaim").transform, false);
            // The in-menu tutorial hints, each shown when its event comes.
            Hide(Object.FindObjectOfType<Tutorial_Ctrl>().GetComponentsInChildren<UITutorialPart_view>());
        }

        static void Hide(params Component[] views)
        {
            foreach (Component view in views) view.gameObject.SetActive(false);
        }
        #endregion

        #region HOME POWER-UPS I
        /// <summary>The older drag-and-swap power-up menu: a panel of the home holding its controller, with
        /// the home's coins bag, store popup and background catchers, and a button calling its Init then
        /// its UpdateViews. Its card prefab has the details and select sub-buttons (their scale tweens).</summary>
        static void PowerUps1(GameObject home)
        {
            GameObject panel = new GameObject("PowerUps1", typeof(RectTransform));
            panel.transform.SetParent(home.transform, false);
            PowerUpHome_ctrl1 menu = panel.AddComponent<PowerUpHome_ctrl1>();
            GarageHome_ctrl garage = Object.FindObjectOfType<GarageHome_ctrl>();
            menu.coinsUI = garage.coinsUI;
            menu.popStoreUI = garage.popStoreUI;
            menu.btnBgPrimary = garage.btnBgPrimary;
            menu.btnBgSecundary = garage.btnBgSecundary;
            Set(menu, "durationMove", 0.3f);
            Set(menu, "offsetPos", 500f);
            Set(menu, "offsetScale", 1.5f);
            SceneFill.Fill(new[] { panel });
            UICardPowerup_view card = menu.cardPowerupPrefab.GetComponent<UICardPowerup_view>();
            card.enableSubBtn = true;
            Get<UIButton_view>(card, "m_btnDetailsPU").gameObject.AddComponent<UITweenScale_view>();
            Get<UIButton_view>(card, "m_btnSelectPU").gameObject.AddComponent<UITweenScale_view>();
            Hide(menu.cardDetailsUI, Get<Text>(menu, "m_textPowerupCurrSelected"));
            Button open = Button(panel, "btnOpen");
            On(open, menu.Init);
            On(open, menu.UpdateViews);
        }
        #endregion

        #region WIRING
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }

        static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic).GetValue(target);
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
