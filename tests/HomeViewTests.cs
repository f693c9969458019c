/*
 * Tests single home views and controllers without booting the game. Each test builds its component
 * on new GameObjects, sets the private fields a scene would fill through SetField, and then drives
 * it by calling its methods, by direct taps, or by moving the engine host's frames and time
 * forward. Components that read their fields on activation are created inactive and activated only
 * once wired. The constructor sends every alert message into m_alerts so tests can assert what was
 * shown. Dispose clears that hook, a garage event and the alert controller's static instance
 * before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The home menus' views and controllers, driven through taps on their buttons and their own
    /// methods on the stand-in's frame loop.
    /// </summary>
    public class HomeViewTests : SessionTest, IDisposable
    {
        /// <summary>
        /// Alert messages in the order they were raised. Only tests that leave the constructor's
        /// hook in place fill it.
        /// </summary>
        readonly List<string> m_alerts = new List<string>();

        public HomeViewTests()
        {
            UI_persist.onAlertMessage = (message, onClose) => m_alerts.Add(message);
        }

        /// <summary>
        /// The class lists IDisposable again, so disposal calls this method, which hides the base
        /// one. It ends with base.Dispose so the base cleanup still runs.
        /// </summary>
        public new void Dispose()
        {
            UI_persist.onAlertMessage = null;
            UI_events.onChangePowerupGarage = null;
            // Nulls MessagesPopups_Ctrl's private static m_instance, so no controller built in
            // this test outlives it.
            typeof(MessagesPopups_Ctrl).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            base.Dispose();
        }

        #region Helpers
        /// <summary>A component on a new inactive object, so its fields can be set before Awake, as a scene's would.</summary>
        static T Inactive<T>(string name, Transform parent = null) where T : Component
        {
            GameObject go = new GameObject(name);
            // With worldPositionStays false, the child keeps its local position, rotation and
            // scale under the parent.
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Unlike Inactive, the object is active from the start, so a component's Awake runs during
        /// AddComponent.
        /// </summary>
        static T Ui<T>(string name, Transform parent = null) where T : Component
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        static void Tap(Component control)
        {
            // Calls OnPointerClick directly on every click handler of the control, with a new
            // PointerEventData, skipping raycasts and the input module. A control with no click
            // handler does nothing.
            foreach (IPointerClickHandler handler in control.GetComponents<IPointerClickHandler>())
                handler.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        static UITweenScale_view Tween(string name, Transform parent = null)
        {
            return Ui<UITweenScale_view>(name, parent);
        }

        static PowerupManager_scrObj Powerups(params RSP.PowerUp_smodel[] powerups)
        {
            // A fresh manager that holds only the given power-ups, for views that look power-ups
            // up by id or tag.
            PowerupManager_scrObj manager = ScriptableObject.CreateInstance<PowerupManager_scrObj>();
            manager.powerups = new List<RSP.PowerUp_smodel>(powerups);
            return manager;
        }
        #endregion

        #region Buttons and tweens
        [Fact]
        public void TweenGrowsFromTheStartScaleToTheEndThenCallsBack()
        {
            UITweenScale_view tween = Tween("Popup");
            bool finished = false;

            // Reset(false) sets the start scale, which here is zero.
            tween.Reset(false);
            Assert.Equal(Vector3.zero, tween.transform.localScale);
            tween.PlayForward(() => finished = true);
            // After 0.1 s the tween is partway: not finished and not yet full size. Another 0.3 s,
            // 0.4 s in all, finishes it and runs the callback.
            EngineHost.Wait(0.1f);
            Assert.False(finished);
            Assert.NotEqual(Vector3.one, tween.transform.localScale);
            EngineHost.Wait(0.3f);

            Assert.True(finished);
            Assert.Equal(Vector3.one, tween.transform.localScale);
        }

        [Fact]
        public void BounceSwellsTheObjectAndReturnsItToItsRestScale()
        {
            DTweenBouncingObj_view coin = Ui<DTweenBouncingObj_view>("Coin");

            // Scale rests at 1. Partway through a 0.2 s bounce it goes above 1.2, and by 0.3 s it
            // is back to exactly one.
            coin.PlayBounceOneShot(0.2f);
            EngineHost.Wait(0.1f);
            Assert.True(coin.transform.localScale.x > 1.2f);
            EngineHost.Wait(0.2f);

            Assert.Equal(Vector3.one, coin.transform.localScale);
        }

        [Fact]
        public void PagerSlidesToTheSelectedPageAndHidesTheOthers()
        {
            // Created inactive so m_container and m_panels are set before the pager starts.
            ScrollSnapRect pager = Inactive<ScrollSnapRect>("Pager");
            RectTransform container = Ui<RectTransform>("Container", pager.transform);
            List<GameObject> panels = new List<GameObject> { new GameObject("Garage"), new GameObject("PowerUps"), new GameObject("Envelopes") };
            SetField(pager, "m_container", container);
            SetField(pager, "m_panels", panels);
            pager.gameObject.SetActive(true);

            pager.UpdatePanelSelect(2);
            EngineHost.Wait(0.5f);
            // Hides every panel except the current one.
            pager.HidePanelsHome(pager.CurrentPage);

            // Page 2 on a 1080-wide page lies at x = −2 × 1080 = −2160, compared to 3 decimal
            // places.
            Assert.Equal(-2 * 1080f, container.anchoredPosition.x, 3);
            Assert.False(panels[0].activeSelf);
            Assert.True(panels[2].activeSelf);
        }

        [Fact]
        public void BackgroundTapHandsItselfToTheCardControllerWhileShown()
        {
            UIBgButton_view background = Ui<UIBgButton_view>("Background");
            GameObject tapped = null;
            background.onCardActive = go => tapped = go;

            // While hidden, a tap is ignored and onCardActive is not called. Once shown, a tap
            // hands over the background's own GameObject.
            background.HideBgButton();
            Tap(background);
            Assert.Null(tapped);
            background.ShowBgButton();
            Tap(background);

            Assert.Same(background.gameObject, tapped);
        }
        #endregion

        #region Popups
        MessagesPopups_Ctrl Alerts(out Text message, out UIButton_view button, out GameObject popup)
        {
            // Builds the popup hierarchy the controller needs: message text, OK button, popup
            // parent, canvas and raycaster. The controller is activated only after every field is
            // set.
            MessagesPopups_Ctrl alerts = Inactive<MessagesPopups_Ctrl>("Alerts");
            popup = Ui<RectTransform>("Popup", alerts.transform).gameObject;
            message = Ui<Text>("Message", popup.transform);
            button = Ui<UIButton_view>("Ok", popup.transform);
            SetField(alerts, "txt_message", message);
            SetField(alerts, "m_btnMessage", button);
            SetField(alerts, "m_parentPopupMessage", popup);
            SetField(alerts, "m_canvasMessage", Ui<Canvas>("Canvas", alerts.transform));
            SetField(alerts, "m_raycasterCanvas", Ui<GraphicRaycaster>("Raycaster", alerts.transform));
            alerts.gameObject.SetActive(true);
            return alerts;
        }

        [Fact]
        public void AlertShowsItsMessageAndRunsItsCallbackWhenClosed()
        {
            // Clears the constructor's hook. The call below then relies on the handler the alert
            // controller built by Alerts puts on onAlertMessage.
            UI_persist.onAlertMessage = null;
            Text message; UIButton_view ok; GameObject popup;
            Alerts(out message, out ok, out popup);
            int retries = 0;

            UI_persist.onAlertMessage("Failed to connect to server.", () => retries++);
            Assert.True(popup.activeSelf);
            Assert.Equal("Failed to connect to server.", message.text);
            // OK runs the callback once and hides the popup.
            Tap(ok);

            Assert.Equal(1, retries);
            Assert.False(popup.activeSelf);
        }

        UIInputField_view NameField(out Text input, out UIButton_view accept, out GameObject loading)
        {
            // Wires a name field that accepts 3 to 12 characters, with its input, accept button
            // and a separate loading object that starts hidden.
            UIInputField_view field = Inactive<UIInputField_view>("Name");
            input = Ui<Text>("Input", field.transform);
            accept = Ui<UIButton_view>("Accept", field.transform);
            loading = new GameObject("Loading");
            loading.SetActive(false);
            SetField(field, "m_inputText", input);
            SetField(field, "m_placeHolder", Ui<Text>("PlaceHolder", field.transform));
            SetField(field, "m_title", Ui<Text>("Title", field.transform));
            SetField(field, "m_acceptBtn", accept);
            SetField(field, "m_loading", loading);
            field.minCharLimit = 3;
            field.maxCharLimit = 12;
            // Given a new UnityEvent, because the object does not come from a scene.
            field.onClickAccept = new UnityEngine.Events.UnityEvent();
            field.gameObject.SetActive(true);
            return field;
        }

        [Fact]
        public void NameFieldRefusesAnEmptyName()
        {
            Text input; UIButton_view accept; GameObject loading;
            UIInputField_view field = NameField(out input, out accept, out loading);
            string registered = null;
            field.onStartRegister = name => registered = name;

            // An empty name is refused: onStartRegister is not called and exactly the expected
            // alert is raised.
            input.text = "";
            Tap(accept);

            Assert.Null(registered);
            Assert.Equal(new[] { "You must enter a username to start playing" }, m_alerts);
        }

        [Fact]
        public void NameFieldRefusesATooLongName()
        {
            Text input; UIButton_view accept; GameObject loading;
            UIInputField_view field = NameField(out input, out accept, out loading);
            string registered = null;
            field.onStartRegister = name => registered = name;

            // 13 characters, one over maxCharLimit of 12: nothing is registered, loading stays
            // hidden and one alert is raised.
            input.text = "ThirteenChars";
            Tap(accept);

            Assert.Null(registered);
            Assert.False(loading.activeSelf);
            Assert.Single(m_alerts);
        }

        [Fact]
        public void NameFieldHandsOnAGoodNameWithTheLoadingShown()
        {
            Text input; UIButton_view accept; GameObject loading;
            UIInputField_view field = NameField(out input, out accept, out loading);
            string registered = null;
            field.onStartRegister = name => registered = name;

            // 5 characters, within 3 to 12: the name is handed on, loading shows and no alert is
            // raised.
            input.text = "Lorbe";
            Tap(accept);

            Assert.Equal("Lorbe", registered);
            Assert.True(loading.activeSelf);
            Assert.Empty(m_alerts);
        }

        [Fact]
        public void NoCoinsPopupPopsInAndItsAcceptButtonAsksForCoinsAndHidesIt()
        {
            // The popup's scaling parent is a tween, so Init can pop it in.
            UIPopupNoEnoughtCoins_view popup = Inactive<UIPopupNoEnoughtCoins_view>("NoCoins");
            UITweenScale_view parent = Tween("Parent", popup.transform);
            UIButton_view accept = Ui<UIButton_view>("Accept", parent.transform);
            SetField(popup, "m_parentPopup", parent);
            SetField(popup, "m_btnAcceptBuyCoins", accept);
            SetField(popup, "m_btnRejectBuyCoins", Ui<UIButton_view>("Reject", parent.transform));
            popup.onAcceptBuyCoins = new UnityEngine.Events.UnityEvent();
            popup.onRejectBuyCoins = new UnityEngine.Events.UnityEvent();
            int askedForCoins = 0;
            popup.onAcceptBuyCoins.AddListener(() => askedForCoins++);

            // Init shows the popup. After 0.5 s its tween has reached full scale.
            popup.Init();
            EngineHost.Wait(0.5f);
            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal(Vector3.one, parent.transform.localScale);
            // Accept raises onAcceptBuyCoins once and hides the popup.
            Tap(accept);

            Assert.Equal(1, askedForCoins);
            Assert.False(popup.gameObject.activeSelf);
        }
        #endregion

        #region Envelopes
        UIEnvelopes_view EnvelopeSlot(RSP.EnvelopInfo_smodel envelope, out Text state, out UIButton_view open)
        {
            // Wires an envelope slot with an empty envelope manager and every child the view uses,
            // all set before activation.
            UIEnvelopes_view slot = Inactive<UIEnvelopes_view>("Slot");
            EnvelopesManager_scrObj envelopes = ScriptableObject.CreateInstance<EnvelopesManager_scrObj>();
            envelopes.envelopes = new List<RSP.Envelope_smodel>();
            state = Ui<Text>("State", slot.transform);
            open = Ui<UIButton_view>("Open", slot.transform);
            SetField(slot, "m_envelopesManager", envelopes);
            SetField(slot, "m_btnOpen", open);
            SetField(slot, "m_btnAccelTime", Ui<UIButton_view>("Accel", slot.transform));
            SetField(slot, "m_parentEmptySlot", Ui<RectTransform>("Empty", slot.transform));
            SetField(slot, "m_parentEnvelop", Ui<RectTransform>("Envelope", slot.transform));
            SetField(slot, "m_imgEnvelopeType", Ui<Image>("Picture", slot.transform));
            SetField(slot, "m_imgOpenShine", Ui<Image>("Shine", slot.transform));
            SetField(slot, "m_txtCurrState", state);
            SetField(slot, "m_parentTotalCount", Ui<RectTransform>("Total", slot.transform));
            SetField(slot, "m_txtTotalTime", Ui<Text>("TotalTime", slot.transform));
            SetField(slot, "m_txtAccelTimeCost", Ui<Text>("Cost", slot.transform));
            SetField(slot, "m_parentAccelTime", Ui<RectTransform>("AccelParent", slot.transform));
            // The label expected once the envelope can be opened.
            slot.textOpen = "OPEN";
            slot.envelopeInfo = envelope;
            slot.isEmptySlot = false;
            slot.gameObject.SetActive(true);
            return slot;
        }

        [Fact]
        public void EnvelopeSlotCountsDownFromTheServerTimeUntilItCanBeOpened()
        {
            // A 3600 s unlock that started at LoginTime.
            RSP.EnvelopInfo_smodel envelope = new RSP.EnvelopInfo_smodel
            {
                gameEnvelopeInfo = new Api4.GameEnvelop_smodel { code = 1, timeUnlock = 3600, costUnlock = 60 },
                userEnvelopeInfo = new Api4.UserEnvelop_smodel { code = 1, openId = 7, startTime = LoginTime },
            };
            Text state; UIButton_view open;
            UIEnvelopes_view slot = EnvelopeSlot(envelope, out state, out open);

            slot.Init(LoginTime);
            // 1 s in, 3599 s remain, which shows as "59m 59s" with the open button disabled.
            slot.UpdateView(LoginTime + 1);
            Assert.Equal("59m 59s", state.text);
            Assert.False(open.interactable);
            // 3000 s in, 600 s remain: "10m 00s", seconds padded to two digits.
            slot.UpdateView(LoginTime + 3000);
            Assert.Equal("10m 00s", state.text);
            // At 3600 s nothing remains: the label reads OPEN and the button is enabled.
            slot.UpdateView(LoginTime + 3600);

            Assert.Equal("OPEN", state.text);
            Assert.True(open.interactable);
        }

        [Fact]
        public void OpenedEnvelopeDealsTwoCardsPlusItsContentThenAsksToClose()
        {
            // One content item plus the two fixed cards makes three cards.
            CurrSession_persist.lastEnvelopContentWon = new Api4.EnvelopContent_smodel();
            CurrSession_persist.lastEnvelopContentWon.powerUps.Add(new Api4.StatsForPowerUp_smodel { code = 3, powerUses = 5 });
            UIEnvelopOpened_view opened = Inactive<UIEnvelopOpened_view>("Opened");
            UIButton_view next = Ui<UIButton_view>("Next", opened.transform);
            SetField(opened, "m_btnNextCard", next);
            List<string> dealt = new List<string>();
            // The listener receives the card number and the cards left. A fourth tap after the
            // last card reports 4 and −1.
            opened.onNextCard.AddListener((number, left) => dealt.Add(number + "/" + left));
            opened.gameObject.SetActive(true);

            opened.Init();
            for (int i = 0; i < 4; i++) Tap(next);

            Assert.Equal(new[] { "1/2", "2/1", "3/0", "4/-1" }, dealt);
        }

        [Fact]
        public void OpenedEnvelopeStaysUpWhileLocked()
        {
            UIEnvelopOpened_view opened = Inactive<UIEnvelopOpened_view>("Opened");
            SetField(opened, "m_btnNextCard", Ui<UIButton_view>("Next", opened.transform));
            opened.gameObject.SetActive(true);

            // While lockButton is set, HideEnvelopOpened leaves the view up; once cleared, the
            // same call hides it.
            opened.lockButton = true;
            opened.HideEnvelopOpened();
            Assert.True(opened.gameObject.activeSelf);
            opened.lockButton = false;
            opened.HideEnvelopOpened();

            Assert.False(opened.gameObject.activeSelf);
        }

        [Fact]
        public void PowerupCardShowsTheWonPowerupItsUsesAndTheNewBadge()
        {
            Sprite icon = new Sprite();
            UIPowerupCardOpened_view card = Inactive<UIPowerupCardOpened_view>("Card");
            Image image = Ui<Image>("Icon", card.transform);
            Text name = Ui<Text>("Name", card.transform), uses = Ui<Text>("Uses", card.transform);
            GameObject badge = new GameObject("New");
            // The manager's power-up id 3 matches powerupId below, so the card takes that entry's
            // large icon and visible name.
            SetField(card, "m_powerupManager", Powerups(new RSP.PowerUp_smodel { id = 3, visibleName = "Coconuts", iconLarge = icon }));
            SetField(card, "m_parentCard", Tween("Parent", card.transform));
            SetField(card, "m_imgPowerup", image);
            SetField(card, "m_txtName", name);
            SetField(card, "m_txtUses", uses);
            SetField(card, "m_badgeNew", badge);
            card.powerupId = 3;
            card.powerupUses = 5;
            card.isNew = false;

            // Init activates the card, writes the uses as "x" followed by the count, and hides the
            // badge because isNew is false.
            card.Init();

            Assert.True(card.gameObject.activeSelf);
            Assert.Same(icon, image.sprite);
            Assert.Equal("Coconuts", name.text);
            Assert.Equal("x5", uses.text);
            Assert.False(badge.activeSelf);
        }

        [Fact]
        public void StorePromotionHandsItsEnvelopeToTheStoreOnlyOnceSet()
        {
            UIStoreEnvelopeProm_view promotion = Inactive<UIStoreEnvelopeProm_view>("Promotion");
            UIButton_view buy = Ui<UIButton_view>("Buy", promotion.transform);
            Text price = Ui<Text>("Price", promotion.transform);
            EnvelopesManager_scrObj envelopes = ScriptableObject.CreateInstance<EnvelopesManager_scrObj>();
            envelopes.envelopes = new List<RSP.Envelope_smodel>();
            SetField(promotion, "m_envelopesManager", envelopes);
            SetField(promotion, "m_btnBuy", buy);
            SetField(promotion, "m_imgEnvelope", Ui<Image>("Picture", promotion.transform));
            SetField(promotion, "m_txtName", Ui<Text>("Name", promotion.transform));
            SetField(promotion, "m_txtPrice", price);
            promotion.gameObject.SetActive(true);
            List<RSP.EnvelopInfo_smodel> bought = new List<RSP.EnvelopInfo_smodel>();
            promotion.onBuyEnvelopeProm = bought.Add;

            // This tap comes before envelopeInfo is set, so nothing is handed to the store.
            Tap(buy);
            RSP.EnvelopInfo_smodel envelope = new RSP.EnvelopInfo_smodel
            {
                gameEnvelopeInfo = new Api4.GameEnvelop_smodel { code = 2, name = "Gold", purchaseCost = 250 },
                userEnvelopeInfo = new Api4.UserEnvelop_smodel { openId = 9 },
            };
            promotion.envelopeInfo = envelope;
            Tap(buy);

            // The price text comes from purchaseCost 250, and only the second tap's envelope is
            // handed on.
            Assert.Equal("250", price.text);
            Assert.Equal(new[] { envelope }, bought);
        }
        #endregion

        #region Videos and rewards
        UIClaimRewardCoins_view ClaimCoins(out UIButton_view claim, out UIButton_view doubled, out GameObject parent)
        {
            UIClaimRewardCoins_view view = Inactive<UIClaimRewardCoins_view>("Claim");
            parent = Ui<RectTransform>("Parent", view.transform).gameObject;
            claim = Ui<UIButton_view>("Claim", parent.transform);
            doubled = Ui<UIButton_view>("x2", parent.transform);
            SetField(view, "m_parentClaim", parent);
            SetField(view, "m_txtCoins", Ui<Text>("Coins", parent.transform));
            SetField(view, "m_txtDoubleCoins", Ui<Text>("Double", parent.transform));
            SetField(view, "m_btnClaim", claim);
            SetField(view, "m_btnDoubleByVideo", doubled);
            view.gameObject.SetActive(true);
            // The video controller the double-coins button uses.
            view.chartboost_ctrl = Ui<Chartboost_Ctrl>("Videos");
            // 40 coins on offer: claiming gives 40, the video gives 2 × 40 = 80.
            view.coins = 40;
            return view;
        }

        [Fact]
        public void ClaimingCoinsGivesTheCoinsWon()
        {
            UIButton_view claim, doubled; GameObject parent;
            UIClaimRewardCoins_view view = ClaimCoins(out claim, out doubled, out parent);
            List<int> claimed = new List<int>();
            view.onClaimCoins = claimed.Add;

            view.Init();
            // Claim hands over 40 once and hides the claim panel.
            Tap(claim);

            Assert.Equal(new[] { 40 }, claimed);
            Assert.False(parent.activeSelf);
        }

        [Fact]
        public void WatchingTheVideoDoublesTheCoinsClaimed()
        {
            UIButton_view claim, doubled; GameObject parent;
            UIClaimRewardCoins_view view = ClaimCoins(out claim, out doubled, out parent);
            List<int> claimed = new List<int>();
            view.onClaimCoins = claimed.Add;

            view.Init();
            Assert.True(doubled.interactable);
            // The claim button becomes non-interactable while the video runs. Two engine steps let
            // it finish, and 80 is claimed.
            Tap(doubled);
            Assert.False(claim.interactable);
            EngineHost.Step(2);

            Assert.Equal(new[] { 80 }, claimed);
            Assert.False(parent.activeSelf);
        }
        #endregion

        #region Garage and tutorials
        [Fact]
        public void GarageSlotsShowTheEquippedPowerupsAndHideTheEmptyOnes()
        {
            Sprite coconut = new Sprite();
            PowerupGarageSelecteds_ctrl slots = Inactive<PowerupGarageSelecteds_ctrl>("Slots");
            List<Image> icons = new List<Image> { Ui<Image>("Slot0", slots.transform), Ui<Image>("Slot1", slots.transform) };
            // A single power-up, looked up through the Coconuts tag, with its mini icon.
            SetField(slots, "m_powerupManager", Powerups(new RSP.PowerUp_smodel { id = (int)RSP.PowerUpTag.Coconuts, powerUpTag = RSP.PowerUpTag.Coconuts, iconMini = coconut }));
            SetField(slots, "m_slotIcons", icons);
            slots.gameObject.SetActive(true);
            // One power-up selected for two slots: slot 0 gets its mini icon and slot 1 is hidden.
            CurrSession_persist.currPowerupsSelected = new List<RSP.PowerUpTag> { RSP.PowerUpTag.Coconuts };

            slots.Init();

            Assert.Same(coconut, icons[0].sprite);
            Assert.True(icons[0].gameObject.activeSelf);
            Assert.False(icons[1].gameObject.activeSelf);
        }

        [Fact]
        public void ClosingTheLastStepOfTutorialOneRecordsItCompleteAndSavesIt()
        {
            UITutorialPart1_view tutorial = Inactive<UITutorialPart1_view>("Tutorial1");
            List<GameObject> steps = new List<GameObject> { new GameObject("Step0"), new GameObject("Step1"), new GameObject("Step2") };
            UIButton_view close = Ui<UIButton_view>("Close", tutorial.transform);
            SetField(tutorial, "m_stepPanels", steps);
            SetField(tutorial, "m_btnClose", close);
            tutorial.gameObject.SetActive(true);

            // Init(2) shows only step panel 2.
            tutorial.Init(2);
            Assert.True(steps[2].activeSelf);
            Assert.False(steps[0].activeSelf);
            Assert.False(CurrSession_persist.appData.isTutorial1Complete);
            // Closing the last step hides the tutorial, sets isTutorial1Complete and
            // isAcceptChangePowerup, and writes the app data to AppDataFile.
            Tap(close);

            Assert.False(tutorial.gameObject.activeSelf);
            Assert.True(CurrSession_persist.appData.isTutorial1Complete);
            Assert.True(CurrSession_persist.appData.isAcceptChangePowerup);
            Assert.True(System.IO.File.Exists(AppDataFile));
        }
        #endregion
    }
}
