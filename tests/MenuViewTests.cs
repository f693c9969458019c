/*
 * Builds each menu and HUD view on an inactive object, fills its serialized fields by name through
 * SetField, then activates it and drives it by direct calls, simulated taps and EngineHost frames
 * or waits, checking the images, texts and transforms it changes. Fields are set before activation
 * so the view's start-up code finds them filled. Helpers add parented UI components, deliver
 * clicks, and build opaque two-colour gradients for the glow and twinkle colours.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The menu and HUD views that build on the UI part of the engine stand-in, driven through
    /// their own methods and through taps on their controls.
    /// </summary>
    public class MenuViewTests : EngineTest
    {
        /// <summary>A component on a new inactive object, so its fields can be set before Awake, as a scene's would.</summary>
        static T Inactive<T>(string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        static T Ui<T>(string name, Transform parent = null) where T : Component
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Calls OnPointerClick directly on each pointer-click handler on the control's object,
        /// each with a fresh event, so a Toggle or Button reacts as to a tap without any raycast.
        /// </summary>
        static void Tap(Component control)
        {
            foreach (IPointerClickHandler handler in control.GetComponents<IPointerClickHandler>())
                handler.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>
        /// Both alpha keys are 1, so only the colour changes along the gradient, from the first
        /// colour at time 0 to the second at time 1.
        /// </summary>
        static Gradient TwoColours(Color from, Color to)
        {
            Gradient g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(from, 0f), new GradientColorKey(to, 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
            return g;
        }

        [Fact]
        public void TappingTheToggleSwapsItsIcons()
        {
            UIToggleIcon_view view = Inactive<UIToggleIcon_view>("Music toggle");
            Image on = Ui<Image>("On"), off = Ui<Image>("Off");
            view.targetIcons = new[]
            {
                new UIToggleIcon_view.ToogleIcon { image = on, visibleWhenToogleOn = true },
                new UIToggleIcon_view.ToogleIcon { image = off, visibleWhenToogleOn = false },
            };
            view.gameObject.SetActive(true);

            Assert.False(on.enabled);
            Assert.True(off.enabled);
            Tap(view.toogleParent);
            Assert.True(view.toogleParent.isOn);
            Assert.True(on.enabled);
            Assert.False(off.enabled);
        }

        /// <summary>
        /// Wires a foreground view with an image, a button on that image, black as its colour and a
        /// curve rising linearly from 0 to 1 over times 0 to 1.
        /// </summary>
        UIForeground_view Foreground(out Image image, out Button button)
        {
            UIForeground_view view = Inactive<UIForeground_view>("Foreground");
            image = Ui<Image>("Image", view.transform);
            button = image.gameObject.AddComponent<Button>();
            SetField(view, "m_imgForeground", image);
            SetField(view, "m_btnForeground", button);
            SetField(view, "m_color", Color.black);
            SetField(view, "m_timeVsColor", AnimationCurve.Linear(0, 0, 1, 1));
            view.gameObject.SetActive(true);
            // The scene wires the button to the view.
            button.onClick.AddListener(view.OnTapForeground);
            return view;
        }

        [Fact]
        public void ForegroundTapReachesTheGameOnlyWhileTappingIsEnabled()
        {
            UIForeground_view view = Foreground(out Image image, out Button button);
            int taps = 0;
            view.onTapForeground = () => taps++;

            // With tapping off, the click never reaches onTapForeground and the image stops
            // catching raycasts; turning it back on lets the next click through exactly once.
            view.EnableTap(false);
            Tap(button);
            Assert.Equal(0, taps);
            Assert.False(image.raycastTarget);

            view.EnableTap(true);
            Tap(button);
            Assert.Equal(1, taps);
            Assert.True(view.tapEnabled);
        }

        [Fact]
        public void ForegroundFadesToClearThenClearsItsFlag()
        {
            UIForeground_view view = Foreground(out Image image, out Button button);

            // EnableFade(0.5f) starts fading the black foreground: ten frames in, its alpha should
            // be partway; forty frames in, it is 0 and foregroundEnabled is false again.
            view.EnableFade(0.5f);
            Assert.True(view.foregroundEnabled);
            EngineHost.Step(10);
            Assert.InRange(image.color.a, 0.3f, 0.9f);
            EngineHost.Step(30);

            Assert.False(view.foregroundEnabled);
            Assert.Equal(0f, image.color.a, 3);
        }

        /// <summary>
        /// Makes the reference bar 300 wide, so five cells are 60 each; fill, full, empty and glow
        /// images are its children, while the counter and panel hang off the bar. The glow runs
        /// from clear to white, the panel's visible position is y = 50, and InitUIEnergyBar(0, 5)
        /// starts at zero of five.
        /// </summary>
        UIEnergyBar_view EnergyBar(out Image fill, out Image full, out Image glow, out Text counter, out RectTransform panel)
        {
            UIEnergyBar_view bar = Inactive<UIEnergyBar_view>("Energy");
            RectTransform reference = Ui<RectTransform>("Bar", bar.transform);
            reference.sizeDelta = new Vector2(300, 20);
            panel = Ui<RectTransform>("Panel", bar.transform);
            SetField(bar, "m_refBarRect", reference);
            SetField(bar, "m_panelPivot", panel);
            SetField(bar, "m_imgContinuousFill", fill = Ui<Image>("Fill", reference));
            SetField(bar, "m_imgFillEnergyFull", full = Ui<Image>("Full", reference));
            SetField(bar, "m_imgFillEnergyEmpty", Ui<Image>("Empty", reference));
            SetField(bar, "m_imgGlow", glow = Ui<Image>("Glow", reference));
            SetField(bar, "m_energyCounter", counter = Ui<Text>("Counter", bar.transform));
            SetField(bar, "m_glowGrad", TwoColours(Color.clear, Color.white));
            SetField(bar, "m_visiblePosition", new Vector3(0, 50, 0));
            bar.gameObject.SetActive(true);
            bar.InitUIEnergyBar(0, 5);
            return bar;
        }

        [Fact]
        public void EnergyGainShowsWholeCellsAndGlowsTheNewOne()
        {
            UIEnergyBar_view bar = EnergyBar(out Image fill, out Image full, out Image glow, out Text counter, out _);

            // At 2.5 energy the counter shows the whole part, 2, and the continuous fill the
            // fractional part, 0.5.
            bar.UpdateGraphics(2.5f, 5);
            EngineHost.Step(6);

            Assert.Equal("2", counter.text);
            Assert.Equal(0.5f, fill.fillAmount, 3);
            // Two cells of 60 less the 2-unit gap; the glow on the centre of cell 2.
            Assert.Equal(118f, full.rectTransform.sizeDelta.x, 3);
            Assert.Equal(90f, glow.rectTransform.anchoredPosition.x, 3);
            // Cell 2 spans x 60 to 120, centre 90; the glow lights after the gain and half a
            // second later is back at the gradient's clear end, red 0.
            Assert.True(glow.color.r > 0.1f, "the glow is lit");
            EngineHost.Wait(0.5f);
            Assert.Equal(0f, glow.color.r, 3);

            // The drop to 1.2 shows without any frame: one whole cell, 60 − 2 = 58 wide.
            bar.UpdateGraphics(1.2f, 5);
            Assert.Equal("1", counter.text);
            Assert.Equal(58f, full.rectTransform.sizeDelta.x, 3);
        }

        [Fact]
        public void HidingTheEnergyBarMovesItAwayThenHidesItAndCallsBack()
        {
            UIEnergyBar_view bar = EnergyBar(out _, out _, out _, out _, out RectTransform panel);
            // Half a second after showing, the panel sits at y = 50; hiding moves it back to 0,
            // and only when that motion ends is it deactivated and the callback run, so hidden is
            // still false right after the call.
            bar.ShowUIEnergyBar();
            EngineHost.Wait(0.5f);
            Assert.Equal(50f, panel.anchoredPosition.y, 3);
            bool hidden = false;

            bar.HideUIEnergyBar(() => hidden = true);
            Assert.False(hidden);
            EngineHost.Wait(0.5f);

            Assert.True(hidden);
            Assert.False(panel.gameObject.activeSelf);
            Assert.Equal(0f, panel.anchoredPosition.y, 3);
        }

        [Fact]
        public void RankRowShowsThePlayerAndSwitchesBetweenBoards()
        {
            UIPlayerRank_view row = Inactive<UIPlayerRank_view>("Row");
            var parts = new Dictionary<string, Graphic>();
            foreach (string f in new[] { "m_position", "m_userName", "m_amountCoins", "m_challengeWons" })
                SetField(row, f, parts[f] = Ui<Text>(f, row.transform));
            foreach (string f in new[] { "m_iconCoins", "m_iconUserIndicator" })
                SetField(row, f, parts[f] = Ui<Image>(f, row.transform));
            row.gameObject.SetActive(true);
            row.playerPosition = 3;
            row.playerName = "Ana";
            row.playerCoins = 1200;
            row.playerWons = 7;

            // Init writes the four player values as text; IconCoins(false) hides both the coin
            // icon and the coin amount while the wins count stays, and IconPlayerIndicator(true)
            // shows the player marker.
            row.Init();
            row.IconCoins(false);
            row.IconPlayerIndicator(true);

            Assert.Equal("3", ((Text)parts["m_position"]).text);
            Assert.Equal("Ana", ((Text)parts["m_userName"]).text);
            Assert.Equal("1200", ((Text)parts["m_amountCoins"]).text);
            Assert.Equal("7", ((Text)parts["m_challengeWons"]).text);
            Assert.False(parts["m_iconCoins"].gameObject.activeSelf);
            Assert.False(parts["m_amountCoins"].gameObject.activeSelf);
            Assert.True(parts["m_challengeWons"].gameObject.activeSelf);
            Assert.True(parts["m_iconUserIndicator"].gameObject.activeSelf);
        }

        [Fact]
        public void ChildSlidesFollowTheFirstSlidesFill()
        {
            Image first = Inactive<Image>("Slide");
            Image a = Ui<Image>("A", first.transform), b = Ui<Image>("B", first.transform);
            // The child images copy the first image's fillAmount, seen only after a Step.
            first.gameObject.AddComponent<UISlideParent_ctrl>();
            first.gameObject.SetActive(true);

            first.fillAmount = 0.3f;
            EngineHost.Step();
            Assert.Equal(0.3f, a.fillAmount, 3);
            Assert.Equal(0.3f, b.fillAmount, 3);

            first.fillAmount = 0.8f;
            EngineHost.Step();
            Assert.Equal(0.8f, b.fillAmount, 3);
        }

        [Fact]
        public void AnimatedNumberCountsUpToTheNewValueBouncesAndCallsBack()
        {
            UIBouncingNumber_view number = new GameObject("Coins").AddComponent<UIBouncingNumber_view>();
            Text text = number.targetText;
            number.numberValue = 0;
            Assert.Equal("0", text.text);
            var shown = new List<string>();
            bool done = false;
            bool bounced = false;

            // Steps at most 90 frames, stopping once the callback fires, and records each distinct
            // text shown and whether the scale rose above 1.01, which marks a bounce.
            number.SetValueAnimated(100, () => done = true);
            for (int i = 0; i < 90 && !done; i++)
            {
                EngineHost.Step();
                if (shown.Count == 0 || shown[shown.Count - 1] != text.text) shown.Add(text.text);
                bounced |= text.rectTransform.localScale.y > 1.01f;
            }

            Assert.True(done);
            Assert.Equal("100", text.text);
            Assert.True(shown.Count >= 5, "counted through " + string.Join(",", shown));
            // Each recorded value must exceed the one before, so the count only rises on its way
            // from 0 to 100, through at least five values.
            for (int i = 1; i < shown.Count; i++) Assert.True(float.Parse(shown[i]) > float.Parse(shown[i - 1]));
            Assert.True(bounced);
            EngineHost.Wait(0.3f);
            Assert.Equal(Vector3.one, text.rectTransform.localScale);
        }

        [Fact]
        public void AnimatedNumberRestartedMidCountGoesOnFromThePreviousTargetAndDropsTheFirstCallback()
        {
            UIBouncingNumber_view number = new GameObject("Coins").AddComponent<UIBouncingNumber_view>();
            number.numberValue = 0;
            bool firstDone = false, secondDone = false;

            number.SetValueAnimated(100, () => firstDone = true);
            EngineHost.Step(10);
            // Restarting after ten frames jumps the text straight to the old target, 100, on the
            // next frame, then counts down to 50; only the second callback fires.
            number.SetValueAnimated(50, () => secondDone = true);
            EngineHost.Step();
            Assert.Equal("100", number.targetText.text);
            EngineHost.Wait(1.5f);

            Assert.True(secondDone);
            Assert.False(firstDone);
            Assert.Equal("50", number.targetText.text);
        }

        [Fact]
        public void TextBouncesWhenAnotherScriptChangesIt()
        {
            Text text = Inactive<Text>("Label");
            text.text = "1";
            UIBouncingText_view view = text.gameObject.AddComponent<UIBouncingText_view>();
            // The curve goes 0, 1, 0, so with a target scale of 2 over 0.5 s the text peaks near 2
            // at 0.25 s and is back to one once the bounce ends.
            SetField(view, "m_bounceCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)));
            SetField(view, "m_targetScale", new Vector3(2, 2, 1));
            SetField(view, "m_bounceDuration", 0.5f);
            text.gameObject.SetActive(true);
            EngineHost.Step(5);
            Assert.Equal(Vector3.one, text.transform.localScale);

            text.text = "2";
            EngineHost.Wait(0.25f);
            Assert.True(text.transform.localScale.x > 1.5f);
            EngineHost.Wait(0.5f);
            Assert.Equal(Vector3.one, text.transform.localScale);
        }

        [Fact]
        public void TutorialCounterCentresTheActiveIconsAndTwinklesOnlyTheOneReached()
        {
            // Five icons under a panel that starts hidden, two stage sprites, and a one-second
            // twinkle from white to red along a 0, 1, 0 curve, so at 0.5 s a twinkling icon is at
            // its reddest, green near 0.
            UITutorialCounter_view counter = Inactive<UITutorialCounter_view>("Counter");
            GameObject panel = new GameObject("Panel");
            Image[] icons = new Image[5];
            for (int i = 0; i < icons.Length; i++) icons[i] = Ui<Image>("Icon" + i, panel.transform);
            Sprite[] stages = { new Sprite(), new Sprite() };
            SetField(counter, "m_panelView", panel);
            SetField(counter, "m_imgIcon", icons);
            SetField(counter, "m_stageIcon", stages);
            SetField(counter, "m_twinkleDuration", 1f);
            SetField(counter, "m_twinkleColor", TwoColours(Color.white, Color.red));
            SetField(counter, "m_timeVsColor", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)));
            counter.gameObject.SetActive(true);
            EngineHost.Step();
            Assert.False(panel.activeSelf);

            // EnableView(true, 1, 3) shows the panel and enables three of the five icons, indices
            // 1 to 3, one blank slot either side, and gives icons[2] the stage 1 sprite.
            counter.EnableView(true, 1, 3);
            Assert.True(panel.activeSelf);
            Assert.Equal(new[] { false, true, true, true, false }, Array.ConvertAll(icons, i => i.enabled));
            Assert.Same(stages[1], icons[2].sprite);

            // As the asserts expect, EnableIcon counts from the first shown icon: EnableIcon(0)
            // twinkles icons[1], while EnableIcon(3) lies past the three shown icons and lights
            // none.
            counter.EnableIcon(0);
            counter.EnableIcon(3);
            EngineHost.Wait(0.5f);
            Assert.True(icons[1].color.g < 0.5f, "the reached icon twinkles");
            Assert.Equal(Color.white, icons[2].color);
            Assert.Equal(Color.white, icons[3].color);
        }
    }
}
