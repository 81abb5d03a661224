using System;
using System.Collections.Generic;
using Backend;
using Crossing.Cameras;
using Crossing.Interface;
using Crossing.Interface.Social;
using Crossing.Levels;
using Crossing.Levels.Setup;
using Crossing.Levels.Traffic;
using Crossing.Services;
using cydarel.Utilities;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Crossing.Tests
{
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Read on each access, so it always reflects the current camera singleton.
        /// </summary>
        private static CrossingCamera Cam
        {
            get { return CrossingCamera.Instance; }
        }

        /// <summary>
        /// Half a second of simulated time passes after the click so that whatever it starts, such
        /// as a screen change or a store reply, has finished before the caller asserts.
        /// </summary>
        private static void Click(Button button)
        {
            Host.Click(button);
            Host.Run(0.5f);
        }

        /// <summary>
        /// Coins are added before the screen opens so its store state already counts them. The
        /// first Return leaves the main screen for car choice and the second moves on to the
        /// attachment screen. The cast throws if the menu ends up anywhere else.
        /// </summary>
        private static ChooseAttachmentScreen Hats(int coins)
        {
            GameBackend.AddCoins(coins);
            Tap(KeyCode.Return);
            Tap(KeyCode.Return);
            return (ChooseAttachmentScreen)Menu.CurrentScreen;
        }

        /// <summary>
        /// The label under the buy button is what the store tests read as its state: BUY, OWNED,
        /// NOT ENOUGH COINS or UNAVAILABLE.
        /// </summary>
        private static string Buy(ChooseAttachmentScreen hats)
        {
            return hats.BuyButton.GetComponentInChildren<Text>().text;
        }

        /// <summary>
        /// The builder runs when the scene loads, so setUp sees a fully built city and can change
        /// the intro, such as turning off AutoFinish or removing waypoints, before its first frame.
        /// The first level is selected so the loader has a level to configure.
        /// </summary>
        private static CameraIntro LoadCity(Action<CameraIntro> setUp = null)
        {
            Host.RegisterScene(GameScenes.CityScene, () =>
            {
                GameScenes.BuildCity();
                setUp?.Invoke(Find<CameraIntro>());
            });
            LevelConfigurator.Instance.Level = LevelParent.Instance.Levels[0];
            Menu.Loading<IntroScreen>(GameScenes.CityScene);
            // One frame loads the registered scene; only then can the intro component be found.
            Host.Frame();
            return Find<CameraIntro>();
        }

        [Fact]
        public void CameraFollowsThePlayerCarFromTheActivePosition()
        {
            StartRun();
            Host.Run(2f);
            var car = PlayerCar.Instance.transform.position;
            Assert.Equal("Ingame", Cam.Position.Name);
            // The camera should sit at the offset (0, 12, -24) from the car, to within half a
            // unit.
            Assert.True(Vector3.Distance(car + new Vector3(0, 12, -24), Cam.transform.position) < 0.5f);
            // A dot product above 0.99 means the camera looks at the car to within about 8
            // degrees.
            Assert.True(Vector3.Dot(Cam.transform.forward, (car - Cam.transform.position).normalized) > 0.99f);
        }

        [Fact]
        public void CameraPositionsCycleByOrderGroupAndName()
        {
            // With no argument the camera moves to the next position; from the starting position
            // that is Ingame.
            Cam.ChangePosition();
            Assert.Equal("Ingame", Cam.Position.Name);
            Cam.ChangePosition(CameraPosition.CameraPositionGroup.CarGoal);
            // Taxi is a fixed position: the camera snaps to it at the end of the frame.
            Cam.ChangePosition();
            Host.Frame();
            Assert.Equal("Taxi", Cam.Position.Name);
            Assert.Equal(Cam.Position.transform.position, Cam.transform.position);
            // The name lookup ignores case, so VAN selects Van. The unknown name that follows
            // leaves the camera where it is.
            Cam.ChangePosition("VAN");
            Cam.ChangePosition("nowhere");
            Assert.Equal("Van", Cam.Position.Name);
            Cam.ChangePosition();
            Assert.Equal("Overview", Cam.Position.Name);
        }

        [Fact]
        public void CameraWidensNearTopSpeedAndPullsInFrontOfAnOccluder()
        {
            StartRun();
            var car = PlayerCar.Instance.transform;
            // The wall stands 40% of the way along the 26.8-unit offset from car to camera, about
            // 10.7 units from the car. The camera is expected to pull in to 8 to 10 units, in
            // front of it.
            var wall = GameScenes.Make("Wall", null, car.position + new Vector3(0, 12, -24) * 0.4f);
            wall.layer = 8;
            GameScenes.Box(wall, Vector3.one * 2);
            // The mask 1 << 8 is 256, so only layer 8, and with it only the wall, counts as an
            // occluder.
            Cam.Position.OcculdingLayers = 1 << 8;
            Host.Run(2f);
            Assert.InRange(Vector3.Distance(car.position, Cam.transform.position), 8f, 10f);
            Assert.Equal(60f, Cam.Camera.fieldOfView, 1);
            // Four seconds of holding W bring the car near top speed, and the field of view widens
            // from 60 to 80.
            Host.Press(KeyCode.W);
            Host.Run(4f);
            Assert.Equal(80f, Cam.Camera.fieldOfView, 0);
        }

        [Fact]
        public void IntroFliesThroughTheWaypointsThenStartsTheGame()
        {
            var intro = LoadCity();
            Assert.Equal(new Vector3(0, 30, -30), Cam.transform.position);
            // Timeline of the flight: the intro starts at (0, 30, -30), the current waypoint is
            // High at 0.9 s and Low at 1.1 s, the camera is within a unit of (5, 3, -8) at 1.9 s
            // with the intro still showing, and the game screen takes over by 2.1 s.
            Host.Run(0.9f);
            Assert.Equal("High", intro.CurrentWaypoint.name);
            Host.Run(0.2f);
            Assert.Equal("Low", intro.CurrentWaypoint.name);
            Host.Run(0.8f);
            Assert.True(Vector3.Distance(new Vector3(5, 3, -8), Cam.transform.position) < 1f);
            Assert.IsType<IntroScreen>(Menu.CurrentScreen);
            Host.Run(0.2f);
            Assert.IsType<GameScreen>(Menu.CurrentScreen);
        }

        [Fact]
        public void IntroHoldsItsLastWaypointWithoutAutoFinishAndEndsAtOnceWithoutWaypoints()
        {
            // With AutoFinish off, the intro screen is still showing after 3 s and the intro stays
            // on its last waypoint.
            var held = LoadCity(intro => intro.AutoFinish = false);
            Host.Run(3f);
            Assert.IsType<IntroScreen>(Menu.CurrentScreen);
            Assert.Equal("Low", held.CurrentWaypoint.name);
            // With no waypoints, the intro ends after the first frame even though AutoFinish is
            // off.
            LoadCity(intro =>
            {
                intro.AutoFinish = false;
                foreach (var waypoint in intro.GetComponentsInChildren<CameraIntroWaypoint>())
                {
                    // DestroyImmediate removes the waypoints at once, before the intro can read
                    // them; Destroy would wait for the end of the frame.
                    UnityEngine.Object.DestroyImmediate(waypoint.gameObject);
                }
            });
            Assert.IsType<GameScreen>(Menu.CurrentScreen);
        }

        [Fact]
        public void ChooseCarStepsThroughTheMenuCars()
        {
            // Car choice opens on Taxi. With only these two cars, a step either way lands on the
            // other car, and the name, description, menu car, camera position and configured
            // player car all follow.
            Tap(KeyCode.Return);
            var screen = (ChooseCarScreen)Menu.CurrentScreen;
            Assert.Equal("Taxi", screen.CarNameText.text);
            Tap(KeyCode.RightArrow);
            Assert.Equal("Van", screen.CarNameText.text);
            Assert.Equal("The van that takes them all.", screen.CarDescriptionText.text);
            Assert.Equal("Van", PlayerMenuSpawn.Instance.Car.Name);
            Assert.Equal("Van", Cam.Position.Name);
            Click(screen.RightButton);
            Assert.Equal("Taxi", LevelConfigurator.Instance.PlayerCar.Name);
            Click(screen.LeftButton);
            Assert.Equal("Van", LevelConfigurator.Instance.PlayerCar.Name);
            Click(screen.NextButton);
            Assert.IsType<ChooseAttachmentScreen>(Menu.CurrentScreen);
        }

        [Fact]
        public void ChooseCarBackGoesToTheMainScreenWithOneLevelAndTheListWithSeveral()
        {
            // Back goes to the main screen while there is one level, and to the level list once a
            // second level is added.
            Tap(KeyCode.Return);
            Tap(KeyCode.Backspace);
            Assert.IsType<MainScreen>(Menu.CurrentScreen);
            LevelParent.Instance.Levels.Add(new LevelInfo { SceneName = "Other" });
            Menu.ChangeScreen<ChooseCarScreen>();
            Tap(KeyCode.Backspace);
            Assert.IsType<LevelsScreen>(Menu.CurrentScreen);
        }

        [Fact]
        public void BuyingAHatSpendsCoinsAndPlaysWithIt()
        {
            // The cap costs 5, so the 10 coins added here leave 5 after the purchase.
            var hats = Hats(10);
            Assert.Equal("No hat", hats.AttachmentNameText.text);
            Tap(KeyCode.RightArrow);
            Assert.Equal("Cap", hats.AttachmentNameText.text);
            Assert.Equal("BUY", Buy(hats));
            Click(hats.BuyButton);
            Assert.Equal("OWNED", Buy(hats));
            Assert.Equal(5, ServiceManager.Instance.StoreService.GetCurrency());
            Click(hats.PlayButton);
            Assert.IsType<IntroScreen>(Menu.CurrentScreen);
            Assert.Equal("Cap", PlayerCar.Instance.Attachments[AttachmentSlot.Hat].Name);
        }

        [Fact]
        public void HatScreenShowsEachStoreState()
        {
            // With exactly 5 coins the 5-coin cap is affordable. The next item is not, so both
            // buttons are disabled and Return keeps the same screen.
            var hats = Hats(5);
            Tap(KeyCode.RightArrow);
            Assert.Equal("BUY", Buy(hats));
            Assert.Equal("5", hats.PriceText.text);
            Assert.True(hats.BuyButton.interactable && !hats.PlayButton.interactable);
            Tap(KeyCode.RightArrow);
            Assert.Equal("NOT ENOUGH COINS", Buy(hats));
            Assert.False(hats.BuyButton.interactable || hats.PlayButton.interactable);
            Tap(KeyCode.Return);
            Assert.Same(hats, Menu.CurrentScreen);
            // Buying directly through the backend and refreshing the data service marks the cap as
            // owned when the screen comes back to it.
            GameBackend.Purchase(GameScenes.HatIds[0]);
            ServiceManager.Instance.DataService.RefreshData();
            Tap(KeyCode.LeftArrow);
            Assert.Equal("OWNED", Buy(hats));
            Assert.True(!hats.BuyButton.interactable && hats.PlayButton.interactable);
            // Once an attachment's store id matches no catalogue entry, the test expects
            // UNAVAILABLE, a dash for the price and both buttons disabled.
            PartRepository.Instance.CarAttachments[1].StoreItemId = "gone";
            Tap(KeyCode.RightArrow);
            Assert.Equal("UNAVAILABLE", Buy(hats));
            Assert.Equal("-", hats.PriceText.text);
            Assert.False(hats.BuyButton.interactable || hats.PlayButton.interactable);
        }

        [Fact]
        public void RefusedPurchaseRedrawsTheScreenAndKeepsTheCoins()
        {
            var hats = Hats(5);
            Tap(KeyCode.RightArrow);
            // The backend's price rises after the screen showed BUY, so the backend refuses.
            GameBackend.GetCatalogue()[0].Price = 50;
            // After the refusal the label is redrawn as BUY, the back button is enabled again and
            // the coins stay at 5.
            Click(hats.BuyButton);
            Assert.Equal("BUY", Buy(hats));
            Assert.True(hats.BackButton.interactable);
            Assert.Equal(5, GameBackend.GetCoins());
        }

        [Fact]
        public void ProfileSavesTheDisplayName()
        {
            // The profile screen shows the account's user name and its display name. Editing the
            // input and pressing back saves the new name.
            Click(Find<MainScreen>().ProfileButton);
            var profile = (ProfileScreen)Menu.CurrentScreen;
            Assert.Equal(GameBackend.GetAccount().UserName, profile.UsernameText.text);
            Assert.Equal(GameBackend.GetAccount().DisplayName, profile.DisplayNameInput.text);
            profile.DisplayNameInput.text = "Ace";
            Click(profile.BackButton);
            Assert.IsType<MainScreen>(Menu.CurrentScreen);
            Assert.Equal("Ace", GameBackend.GetAccount().DisplayName);
        }

        [Fact]
        public void ProfileRefusedNameStillReturnsAndKeepsTheOldName()
        {
            var name = GameBackend.GetAccount().DisplayName;
            Click(Find<MainScreen>().ProfileButton);
            var profile = (ProfileScreen)Menu.CurrentScreen;
            // A name that is only a space is refused. The screen still returns to the main menu,
            // the old name stays, and the back button and saving label are restored.
            profile.DisplayNameInput.text = " ";
            Click(profile.BackButton);
            Assert.IsType<MainScreen>(Menu.CurrentScreen);
            Assert.Equal(name, ServiceManager.Instance.MainService.DisplayName);
            Assert.True(profile.BackButton.interactable && !profile.SavingText.enabled);
        }

        [Fact]
        public void SocialPanelShowsTheAccountAndHidesDuringPlay()
        {
            var social = (SocialMainScreen)SocialMenu.Instance.CurrentScreen;
            // A frame lets the social panel pull the account before its text is read. The coin
            // label reads NO COINS YET at zero and shows the number once coins exist.
            Host.Frame();
            Assert.Equal(GameBackend.GetAccount().DisplayName, social.Username.text);
            Assert.Equal("Welcome to the crossing!", social.MessageOfTheDay.text);
            Assert.Equal("NO COINS YET", social.Currency.text);
            GameBackend.AddCoins(7);
            Host.Frame();
            Assert.Equal("7", social.Currency.text);
            // Starting a run switches the social menu to its in-game screen and deactivates the
            // main panel.
            StartRun();
            Assert.IsType<SocialGameScreen>(SocialMenu.Instance.CurrentScreen);
            Assert.False(social.gameObject.activeInHierarchy);
        }

        [Fact]
        public void SafeEventReplaysToLateListenersAndSurvivesListenersThatLeaveOrThrow()
        {
            // Passing true makes a listener receive the last invoked value when it is added, as
            // "late1" shows. A plain listener only sees later calls. A listener that removes
            // itself during a call does not stop the rest of that call. A throwing listener is
            // logged on each call, twice here, and the listeners after it still run.
            var safe = new SafeEvent<int>();
            var seen = new List<string>();
            safe.AddListener(v => seen.Add("early" + v), true);
            safe.Invoke(1);
            safe.AddListener(v => seen.Add("late" + v), true);
            safe.AddListener(v => seen.Add("plain" + v));
            Action<int> once = null;
            once = v => { seen.Add("once" + v); safe.RemoveListener(once); };
            safe.AddListener(once);
            safe.AddListener(v => { throw new InvalidOperationException("boom"); });
            safe.AddListener(v => seen.Add("after" + v));
            safe.Invoke(2);
            safe.Invoke(3);
            Assert.Equal("early1 late1 early2 late2 plain2 once2 after2 early3 late3 plain3 after3", string.Join(" ", seen));
            Assert.Equal(2, Host.Logs.FindAll(l => l.Contains("boom")).Count);
            // The parameterless SafeEvent also keeps going past a throwing listener.
            var plain = new SafeEvent();
            int calls = 0;
            plain.AddListener(() => { throw new InvalidOperationException("boom"); });
            plain.AddListener(() => calls++);
            plain.Invoke();
            Assert.Equal(1, calls);
        }
    }
}
