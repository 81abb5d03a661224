/*
 * Drives the game's menu screens through the test host to check touch buttons, pause, settings,
 * share-screen photo cards, replay recording, speech bubbles and the intro dialog. Each test feeds
 * input through Host as taps, clicks, direct pointer events and simulated time from Run and Frame.
 * It then reads results back from singletons such as Menu, Settings.Values,
 * CrossingCamera.Instance and PlayerCar.Instance. The helpers at the top find components under
 * Menu, inactive ones included, so a hidden screen can still be inspected or clicked. Most tests
 * advance Host.Frame or Host.Run between an input and the assertion that checks it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Crossing.Cameras;
using Crossing.Effects;
using Crossing.Interface;
using Crossing.Interface.Social;
using Crossing.Levels;
using Crossing.Levels.Dialogs;
using Crossing.Levels.Replays;
using Crossing.Levels.Traffic;
using Example;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;
using Xunit;
using Control = Crossing.Interface.ControlButton.ControlType;
using Group = Crossing.Cameras.CameraPosition.CameraPositionGroup;

namespace Crossing.Tests
{
    /// <summary>
    /// Menu, Host, StartRun, LoadIntro, Tap and Find are used unqualified with no static imports,
    /// so they come from the inherited GameTest.
    /// </summary>
    public class ScreenTests : GameTest
    {
        static T Screen<T>() where T : Component
        {
            // Passing true includes inactive objects, so a screen that is not the current one can
            // still be fetched and its buttons used.
            return Menu.GetComponentInChildren<T>(true);
        }

        /// <summary>
        /// Returns the EventTrigger of the GameScreen's ControlButton of that type, so tests call
        /// pointer handlers directly instead of through a raycast; First throws if no button has
        /// the type.
        /// </summary>
        static EventTrigger Pointer(Control type) => Screen<GameScreen>().GetComponentsInChildren<ControlButton>(true).First(b => b.Control == type).GetComponent<EventTrigger>();

        static string Label(Button button) => button.GetComponentInChildren<Text>().text;

        /// <summary>
        /// activeSelf is the object's own flag and ignores its parents, so a button can count as
        /// shown while its screen is hidden.
        /// </summary>
        static bool Shown(Component c) => c.gameObject.activeSelf;

        /// <summary>
        /// Without true, GetComponentsInChildren skips inactive bubbles, so one returned to the
        /// pool drops out of this list.
        /// </summary>
        static string[] Bubbles() => EffectInterface.Instance.DialogPool.GetComponentsInChildren<DialogEffect>().Select(d => d.GetComponentInChildren<Text>().text).ToArray();

        // Score events photographed, then the run ends on the share screen.
        static ScorePhoto[] EndRunWithPhotos(params string[] texts)
        {
            StartRun();
            foreach (var text in texts)
            {
                // Each text becomes a temporary ScoreEvent of 10 points at the origin.
                LevelScore.Instance.AddTemp(new ScoreEvent(Vector3.zero, 10, text));
            }
            // Time is advanced before GameOver and again after it, so the share screen has had
            // simulated time before its cards are read.
            Host.Run(0.2f);
            Menu.GameOver("test");
            Host.Run(0.5f);
            return Screen<ShareScreen>().PhotoParent.GetComponentsInChildren<ScorePhoto>();
        }

        [Fact]
        public void TouchControlsSetTheirFlagsAndDriveTheCar()
        {
            // Touch is set before StartRun; the next test shows the touch buttons hidden when it
            // is not.
            Settings.Values.InputType = InputType.Touch;
            StartRun();
            var gas = Pointer(Control.Gas);
            var left = Pointer(Control.SteeringLeft);
            var p = new PointerEventData();
            // Enter then Down is the order that sets a flag; the next test shows a Down with no
            // Enter before it is ignored.
            gas.OnPointerEnter(p);
            gas.OnPointerDown(p);
            left.OnPointerEnter(p);
            left.OnPointerDown(p);
            Host.Frame();
            var car = PlayerCar.Instance.CarController;
            // After one frame, gas and left steering read back as throttle 1 and steer -1.
            Assert.Equal((1f, -1f), (car.throttle, car.steer));
            // Up on gas and Exit on steering both clear their flags, so either event ends a press.
            gas.OnPointerUp(p);
            left.OnPointerExit(p);
            Host.Frame();
            Assert.Equal((0f, 0f), (car.throttle, car.steer));
            gas.OnPointerDown(p);
            // With the Button no longer interactable, a release clears the gas flag and a new
            // press does not set it.
            gas.GetComponent<Button>().interactable = false;
            gas.OnPointerUp(p);
            Assert.False(ControlButton.Gas);
            gas.OnPointerDown(p);
            Assert.False(ControlButton.Gas);
        }

        [Fact]
        public void TouchControlsShowOnlyForTouchAndIgnorePressesStartedElsewhere()
        {
            StartRun();
            // Fire stays hidden under the input type this test starts with, which it never sets.
            Assert.False(Shown(Pointer(Control.Fire)));
            var brake = Pointer(Control.Brake);
            // A Down with no Enter before it counts as a press started elsewhere and leaves the
            // flag clear.
            brake.OnPointerDown(new PointerEventData());
            Assert.False(ControlButton.Brake);
            // Null event data is accepted by both handlers and the press counts.
            brake.OnPointerEnter(null);
            brake.OnPointerDown(null);
            Assert.True(ControlButton.Brake);
            // A first start on a phone, with no settings file, takes touch.
            Host.Platform = RuntimePlatform.Android;
            Settings.Load();
            // Escape opens the pause screen and retry loads a fresh level, whose intro is ended by
            // hand before the checks.
            Tap(KeyCode.Escape);
            Host.Click(Screen<PauseScreen>().RetryButton);
            Host.Frame();
            CrossingCamera.Instance.FinishIntro();
            Host.Run(0.5f);
            // A new level starts with every flag released.
            Assert.False(ControlButton.Brake);
            // The brake button is visible after the reload because the settings loaded on Android
            // use touch.
            Assert.True(Shown(brake));
        }

        [Fact]
        public void PauseStopsTimeAndResumesRetriesOrLeaves()
        {
            StartRun();
            var pause = Screen<PauseScreen>();
            Tap(KeyCode.Escape);
            Assert.IsType<PauseScreen>(Menu.CurrentScreen);
            // Pausing sets Time.timeScale to 0 and moves the camera to the paused car group.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(Group.CarPaused, CrossingCamera.Instance.Position.Group);
            Host.Click(pause.ResumeButton);
            Host.Frame();
            Assert.IsType<GameScreen>(Menu.CurrentScreen);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(Group.CarIngame, CrossingCamera.Instance.Position.Group);
            Tap(KeyCode.Escape);
            // Return on the pause screen resumes, like ResumeButton.
            Tap(KeyCode.Return);
            Assert.IsType<GameScreen>(Menu.CurrentScreen);

            // Kept so the retry check can show a new level instance was loaded, not the same one.
            var level = LevelParent.Instance.LoadedLevel;
            Tap(KeyCode.Escape);
            Host.Click(pause.RetryButton);
            Host.Frame();
            Assert.IsType<IntroScreen>(Menu.CurrentScreen);
            // Both parts matter: some level must be loaded and it must differ from the earlier
            // one.
            Assert.True(LevelParent.Instance.LoadedLevel && LevelParent.Instance.LoadedLevel != level);

            CrossingCamera.Instance.FinishIntro();
            Host.Run(0.5f);
            Tap(KeyCode.Escape);
            Host.Click(pause.MenuButton);
            Host.Run(0.5f);
            Assert.IsType<MainScreen>(Menu.CurrentScreen);
            Assert.IsType<SocialMainScreen>(SocialMenu.Instance.CurrentScreen);
            Assert.Null(LevelParent.Instance.LoadedLevel);
            // Leaving for the menu puts time scale back to 1 even though pause had set it to 0.
            Assert.Equal(1f, Time.timeScale);

            StartRun();
            Tap(KeyCode.Escape);
            // Backspace on the pause screen leaves for the main menu, like MenuButton.
            Tap(KeyCode.Backspace);
            Assert.IsType<MainScreen>(Menu.CurrentScreen);
        }

        [Fact]
        public void SettingsButtonsChangeLabelsAndCameraAndBackSavesThem()
        {
            Host.Click(Screen<MainScreen>().SettingsButton);
            Host.Run(0.5f);
            var s = Screen<SettingsScreen>();
            var c = CrossingCamera.Instance;
            // Pairs each button with the caption expected after one click and, for camera effects,
            // the behaviour that click must leave disabled; null marks settings with no camera
            // component.
            var expected = new (Button, string, Behaviour)[]
            {
                (s.InputTypeButton, "INPUT: MOUSE", null), (s.EveryplayButton, "RECORDING: ON", null),
                (s.ShadowQualityButton, "SHADOWS: FAST", null), (s.AntialiasingButton, "ANTIALIASING: OFF", c.GetComponent<AntiAliasing>()),
                (s.AmbientOcclusionButton, "AMBIENT OCCLUSION: OFF", c.GetComponent<AmbientOcclusion>()),
                (s.DepthOfFieldButton, "DEPTH OF FIELD: OFF", c.GetComponent<DepthOfField>()),
                (s.TonemappingButton, "TONEMAPPING: OFF", c.GetComponent<TonemappingColorGrading>()),
                (s.MotionBlurButton, "MOTION BLUR: OFF", c.GetComponent<MotionBlur>()),
            };
            foreach (var (button, _, effect) in expected)
            {
                Host.Click(button);
                // Unity's bool conversion makes a null effect false, so only the five camera
                // effects are really checked.
                Assert.False(effect && effect.enabled);
            }
            Host.Frame();
            // Captions are compared after a frame, in array order.
            Assert.Equal(expected.Select(e => e.Item2), expected.Select(e => Label(e.Item1)));

            Host.Click(s.BackButton);
            Host.Run(0.5f);
            Assert.IsType<MainScreen>(Menu.CurrentScreen);
            // Quality level is forced to 0 before Load, so reading 1 afterwards shows the saved
            // settings set it again.
            QualitySettings.SetQualityLevel(0);
            Settings.Load();
            var v = Settings.Values;
            // One click each leaves input on mouse, recording on and shadows at 1, all kept across
            // Load.
            Assert.Equal((InputType.Mouse, true, 1, 1), (v.InputType, v.Everyplay, v.ShadowQuality, QualitySettings.GetQualityLevel()));
            Assert.False(v.Antialiasing || v.AmbientOcclusion || v.DepthOfField || v.Tonemapping || v.MotionBlur);
        }

        [Fact]
        public void InputTypeSkipsMouseOnMobileAndShadowsWrapAround()
        {
            var s = Screen<SettingsScreen>();
            Menu.ChangeScreen<SettingsScreen>();
            // Three clicks on desktop, then three on Android, with the platform set before each
            // click.
            var seen = new[] { RuntimePlatform.WindowsPlayer, RuntimePlatform.Android }.SelectMany(p => Enumerable.Range(0, 3).Select(_ =>
            {
                Host.Platform = p;
                Host.Click(s.InputTypeButton);
                return Settings.Values.InputType;
            })).ToArray();
            // Desktop cycles Mouse, Touch, Keyboard; on Android Mouse is skipped, so from Keyboard
            // it goes to Touch, then Keyboard, then Touch.
            Assert.Equal(new[] { InputType.Mouse, InputType.Touch, InputType.Keyboard, InputType.Touch, InputType.Keyboard, InputType.Touch }, seen);

            // Six clicks land on quality 0 with the FASTEST caption, so the value wraps round
            // instead of stopping at the top.
            for (int i = 0; i < 6; i++)
            {
                Host.Click(s.ShadowQualityButton);
            }
            Host.Frame();
            Assert.Equal((0, "SHADOWS: FASTEST"), (Settings.Values.ShadowQuality, Label(s.ShadowQualityButton)));
        }

        [Fact]
        public void ShareScreenStacksPhotoCardsAndLeaves()
        {
            var cards = EndRunWithPhotos("Splash!", "Passed!");
            var share = Screen<ShareScreen>();
            // Cards keep the order their events were added in, and each has a photo sprite.
            Assert.Equal(new[] { "Splash!", "Passed!" }, cards.Select(c => c.Text.text));
            Assert.All(cards, c => Assert.True(c.Photo.sprite));
            // Only the second card shows Save at first; after PhotoRightButton and a frame the
            // first does, so Save follows the selected card.
            Assert.Equal(new[] { false, true }, cards.Select(c => Shown(c.SaveButton)));
            Assert.DoesNotContain(cards, c => Shown(c.ShareButton));

            Host.Click(share.PhotoRightButton);
            Host.Frame();
            Assert.Equal(new[] { true, false }, cards.Select(c => Shown(c.SaveButton)));
            Host.Click(cards[0].SaveButton);
            // Saving writes exactly one png under Host.DataPath.
            Assert.Single(Directory.GetFiles(Host.DataPath, "*.png"));

            Host.Click(share.RetryButton);
            Host.Frame();
            Assert.IsType<IntroScreen>(Menu.CurrentScreen);
            // Retry empties PhotoParent.
            Assert.Equal(0, share.PhotoParent.childCount);
            // With no texts the run ends with no cards; MenuButton then returns both menus to
            // their main screens.
            EndRunWithPhotos();
            Host.Click(share.MenuButton);
            Host.Frame();
            Assert.IsType<MainScreen>(Menu.CurrentScreen);
            Assert.IsType<SocialMainScreen>(SocialMenu.Instance.CurrentScreen);
        }

        [Fact]
        public void CardButtonsFollowThePlatform()
        {
            Host.Platform = RuntimePlatform.Android;
            var card = EndRunWithPhotos("Splash!").Single();
            // On Android, Twitter, Facebook and Share are shown and Save is hidden.
            Assert.Equal(new[] { true, true, true, false }, new[] { card.TwitterButton, card.FacebookButton, card.ShareButton, card.SaveButton }.Select(Shown));
            ScorePhoto shared = null;
            // OnShareClick hands the clicked card to its listeners.
            card.OnShareClick.AddListener(c => shared = c);
            Host.Click(card.ShareButton);
            Assert.Same(card, shared);

            // After switching to WebGL and a frame, Twitter hides and Save logs an ExternalEval
            // that opens the image as a png base64 data URL.
            Host.Platform = RuntimePlatform.WebGLPlayer;
            Host.Frame();
            Assert.False(Shown(card.TwitterButton));
            Host.Click(card.SaveButton);
            Assert.Contains(Host.Logs, l => l.StartsWith("ExternalEval: window.open('data:image/png;base64,iVBORw0KGgo"));
        }

        [Fact]
        public void ShareArrowsHideWithoutCardsAndWaitBetweenTurns()
        {
            var share = Screen<ShareScreen>();
            EndRunWithPhotos();
            // With no cards the left arrow is hidden, and arrow keys must still not throw.
            Assert.False(Shown(share.PhotoLeftButton));
            Tap(KeyCode.LeftArrow);
            Tap(KeyCode.RightArrow);
            Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
            Tap(KeyCode.Return);
            EndRunWithPhotos("A", "B", "C");
            // A right click one frame after a left one does not undo it: C stays first child, so a
            // turn must finish before the next is taken.
            Host.Click(share.PhotoLeftButton);
            Host.Frame();
            Host.Click(share.PhotoRightButton);
            Assert.Equal("C", share.PhotoParent.GetChild(0).GetComponent<ScorePhoto>().Text.text);
        }

        [Fact]
        public void ExplodedCarEndsTheRunOnceFromTheGameScreenOnly()
        {
            // The car explodes while the intro screen is up; the game screen comes only after
            // FinishIntro, and the run then ends on the share screen.
            LoadIntro();
            Host.Frame();
            LevelScore.Instance.AddTemp(new ScoreEvent(Vector3.zero, 10, "Boom"));
            Host.Run(0.5f);
            PlayerCar.Instance.Damage(1000);
            Host.Frame();
            Assert.IsType<IntroScreen>(Menu.CurrentScreen);
            CrossingCamera.Instance.FinishIntro();
            Host.Run(1f);
            Assert.IsType<ShareScreen>(Menu.CurrentScreen);
            // A further second passes and the share screen still holds a single card, so the run
            // ended once.
            Host.Run(1f);
            Assert.Single(Screen<ShareScreen>().PhotoParent.GetComponentsInChildren<ScorePhoto>());
        }

        [Fact]
        public void ReplayRecorderWritesInputChangesPerLevelInTheEditorOnly()
        {
            // Outside the editor no recorder exists; with IsEditor set, one is added to the scene
            // build.
            Assert.Null(Find<ReplayRecorder>());
            Host.IsEditor = true;
            Host.Build(() => GameScenes.Add<ReplayRecorder>("Recorder"));
            for (int run = 0; run < 2; run++)
            {
                StartRun();
                // The first run holds W and the second A; both are released each time, though only
                // one was pressed.
                Host.Press(run == 0 ? KeyCode.W : KeyCode.A);
                Host.Run(0.5f);
                Host.Release(KeyCode.W);
                Host.Release(KeyCode.A);
                Host.Run(0.5f);
                Menu.Loading<MainScreen>(string.Empty);
            }
            // Files are read in name order, the first run's expected first.
            var files = Directory.GetFiles(Application.persistentDataPath, "City_*.replay").OrderBy(f => f);
            var runs = files.Select(f => JsonConvert.DeserializeObject<List<InputSnapshot>>(File.ReadAllText(f))).ToArray();
            // A replay holds one snapshot per input change, here released, pressed, released; the
            // pressed one has a time after 0.
            Assert.Equal(new[] { false, true, false }, runs[0].Select(i => i.Up));
            Assert.True(runs[0][1].Time > 0f);
            Assert.Equal(new[] { false, true, false }, runs[1].Select(i => i.Left));
            Assert.DoesNotContain(runs[1], i => i.Up);
        }

        [Fact]
        public void SpeechBubbleFollowsItsCarAndGoesBackToThePool()
        {
            StartRun();
            var car = PlayerCar.Instance;
            var pool = EffectInterface.Instance.DialogPool;
            // Speak takes a bubble from the pool.
            car.Speak("Hello");
            var bubble = pool.GetComponentInChildren<DialogEffect>();
            Host.Run(1.5f);
            var target = EffectInterface.Instance.WorldToInterfacePosition(car.transform.position).Value;
            // After 1.5 s the bubble sits within 5 interface units of the car's projected
            // position.
            Assert.True(Vector3.Distance(target, bubble.transform.localPosition) < 5f);
            // A second Speak while a bubble is shown is dropped.
            car.Speak("Ignored");
            Assert.Equal(new[] { "Hello" }, Bubbles());
            // 0.6 s more, 2.1 s after Hello, the bubble has gone back to the pool inactive.
            Host.Run(0.6f);
            Assert.Empty(Bubbles());
            car.Speak("Again");
            Assert.Equal(new[] { "Again" }, Bubbles());
            // The same DialogEffect is reused for the next line.
            Assert.Same(bubble, pool.GetComponentInChildren<DialogEffect>());
            var spot = car.transform.position + new Vector3(5, 0, 20);
            // Initialize with another world point makes the bubble follow that point.
            bubble.Initialize(spot, "There", Color.white);
            Host.Run(1.5f);
            target = EffectInterface.Instance.WorldToInterfacePosition(spot).Value;
            Assert.True(Vector3.Distance(target, bubble.transform.localPosition) < 5f);
        }

        [Fact]
        public void IntroCarSpeaksDuringTheIntroAndOnceOnLeaving()
        {
            LoadIntro();
            Host.Build(() =>
            {
                var dialog = GameScenes.Add<IntroDialog>("IntroDialog");
                dialog.Lines = new[] { "Taxi!" };
                dialog.ExitLines = new[] { "Off we go" };
                // Min and max speak time are both 0.5 s, so the line is up by 0.6 s.
                dialog.MinSpeakTime = dialog.MaxSpeakTime = 0.5f;
                GameScenes.Add<Car>("Car", dialog.transform);
                // The Quiet dialog gets no lines, and the checks expect its car to add nothing and
                // throw nothing.
                GameScenes.Add<Car>("Car", GameScenes.Add<IntroDialog>("Quiet").transform);
            });
            Host.Run(0.6f);
            Assert.Equal(new[] { "Taxi!" }, Bubbles());
            CrossingCamera.Instance.FinishIntro();
            // FinishIntro brings the exit line at once, in place of Taxi!.
            Assert.Equal(new[] { "Off we go" }, Bubbles());
            Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
            // 2.5 s later no bubble remains.
            Host.Run(2.5f);
            Assert.Empty(Bubbles());
        }
    }
}
