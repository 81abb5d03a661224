using System.Linq;
using Crossing.Cameras;
using Crossing.Interface;
using Crossing.Levels;
using Crossing.Levels.Generators;
using Crossing.Levels.Goals;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Setup;
using Crossing.Levels.Traffic;
using UnityEngine;
using Xunit;
using static Example.GameScenes;

namespace Crossing.Tests
{
    public class LevelTests : GameTest
    {
        /// <summary>
        /// This is a property, so it reads InfiniteInstance again on every use and follows a
        /// generator replaced by a restart.
        /// </summary>
        static InfiniteLevelGenerator Road => InfiniteLevelGenerator.InfiniteInstance;

        static void StartRunWith(System.Action<InfiniteLevelGenerator> setUp)
        {
            // The set-up runs inside the scene's builder, after BuildCity, so its changes are in
            // place before StartRun loads the scene and the first modules spawn.
            Host.RegisterScene(CityScene, () => { BuildCity(); setUp(Find<InfiniteLevelGenerator>()); });
            StartRun();
        }

        // Puts the player car on the road at z, clear of the hydrants and the traffic lane.
        static void Go(float z)
        {
            PlayerCar.Instance.transform.position = new Vector3(5, 0, z);
            // The 0.2 s of frames let the scene react to the new position before the caller
            // asserts.
            Host.Run(0.2f);
        }

        /// <summary>
        /// The goal is worth 100 points and 2 coins. Unless pedestrian is false, it gets a sphere
        /// collider on layer 9 carrying a Pedestrian, 3 units along x from the goal. goal is
        /// assigned inside the lambda and returned once Host.Build has run it.
        /// </summary>
        static T Goal<T>(Vector3 at, Transform parent = null, bool pedestrian = true) where T : Goal
        {
            T goal = null;
            Host.Build(() =>
            {
                goal = Add<T>("Goal", parent, at);
                goal.TitleLine = "";
                goal.Score = 100;
                goal.Coins = 2;
                if (pedestrian)
                {
                    var body = Add<SphereCollider>("Pedestrian", goal.transform, new Vector3(3, 0, 0)).gameObject;
                    body.layer = 9;
                    body.AddComponent<Pedestrian>();
                }
            });
            return goal;
        }

        static ParkGoal Park(Vector3 at, bool pedestrian)
        {
            var goal = Goal<ParkGoal>(at, null, pedestrian);
            // The goal gets a 6 × 4 × 8 box. The mask 1 << 9 = 512 picks out layer 9, the layer
            // Goal gives its pedestrian.
            Box(goal.gameObject, new Vector3(6, 4, 8), true);
            goal.ParkDuration = goal.SpeedLimit = 1;
            goal.PedestrianRange = 5;
            goal.PedestrianMask = 1 << 9;
            goal.PedestrianCompleteLines = new[] { "Thanks!" };
            return goal;
        }

        static void Timed(bool timed)
        {
            // The completion window is 2 to 3, and the caller chooses whether the goal is timed.
            var goal = Goal<PedestrianGoal>(new Vector3(-20, 0, 5));
            goal.Timed = timed;
            goal.MinTimeToComplete = 2;
            goal.MaxTimeToComplete = 3;
        }

        [Fact]
        public void RoadStartsWithTheIntroAndKeepsModulesAheadAtEachEndMarker()
        {
            StartRun();
            Assert.Equal("Intro", Road.SpawnedModules[0].name);
            for (int m = 1; m <= 6; m++)
            {
                // The car steps to z = 45, 85, …, 245.
                Go(40 * m + 5);
            }

            var modules = Road.SpawnedModules;
            // After those six steps, exactly five modules, indices 4 to 8, remain spawned.
            Assert.Equal(new[] { 4, 5, 6, 7, 8 }, modules.Select(m => m.Index));
            for (int i = 1; i < modules.Count; i++)
            {
                // Each module must begin exactly where the previous one's end marker lies.
                Assert.Equal(modules[i - 1].EndMarker.position, modules[i].transform.position);
            }
            // Zones more than one module behind are off; modules more than two behind went back to the pool.
            Assert.Equal(new[] { false, true, true, true, true }, modules.Select(m => m.GetComponentInChildren<LevelZone>().enabled));
            var children = Enumerable.Range(0, Road.ModuleParent.childCount).Select(i => Road.ModuleParent.GetChild(i).gameObject);
            // A child of ModuleParent is active exactly when it is a spawned module.
            Assert.All(children, c => Assert.Equal(modules.Any(m => m.gameObject == c), c.activeSelf));
            // Nine modules (0 to 8) have spawned, yet ModuleParent holds fewer than nine children.
            Assert.True(children.Count() < 9);
        }

        [Fact]
        public void NextModulesHonourTheAllowedAndExcludedLists()
        {
            // Road allows only Crossing after it; the scene excludes Crossing after Crossing.
            StartRunWith(g =>
            {
                g.Modules[0].AllowedNextModules.Add(g.Modules[1]);
                g.Modules[0].AllowedNextModuleNames.Add("Crossing");
            });
            var names = Road.SpawnedModules.Select(m => m.name).ToList();
            for (int m = 1; m <= 12; m++)
            {
                Go(40 * m + 5);
                names.Add(Road.SpawnedModules.Last().name);
            }
            // The comparison starts at i = 2, so names[0] is never compared with names[1]. Every
            // later pair of neighbours must differ.
            for (int i = 2; i < names.Count; i++)
            {
                Assert.NotEqual(names[i - 1], names[i]);
            }
        }

        [Fact]
        public void CarsOfModulesGoUnderTheTrafficAndPoliceParentsButParkedCarsStay()
        {
            StartRunWith(g => g.Modules.ForEach(m =>
            {
                Add<TrafficCar>("Moving", m.transform);
                Add<ParkedCar>("Parked", m.transform);
                Add<PoliceCar>("Police", m.transform);
                // Every module also gets a spawner. Its prefab, a police car, sits under
                // Host.Prefabs rather than in the scene.
                Add<PoliceSpawner>("PoliceSpawner", m.transform).Prefab = Add<PoliceCar>("Chaser", Host.Prefabs);
            }));
            PoliceController.Instance.Add(1);
            Host.Run(0.2f);
            Assert.Equal(7, Object.FindObjectsOfType<TrafficCar>().Length);
            // The assertion only holds if ParkedCar derives from TrafficCar. Parked cars must be
            // outside TrafficParent, and every other car, police included, must be under it.
            Assert.All(Object.FindObjectsOfType<TrafficCar>(), c => Assert.Equal(c is ParkedCar, c.transform.parent != Road.TrafficParent));
            Assert.Equal(4, Road.PoliceParent.childCount);
        }

        [Fact]
        public void CityGeneratorClearsWhatTheSceneLeftAndRegistersItself()
        {
            CityLevelGenerator first = null, second = null;
            Host.Build(() =>
            {
                first = Add<CityLevelGenerator>("City");
                first.ModuleParent = Make("Modules").transform;
                // These are two leftover children that the generator must clear on its first
                // frame.
                Make("Left", first.ModuleParent);
                Make("Left", first.ModuleParent);
            });
            Host.Frame();
            Assert.Equal(0, first.ModuleParent.childCount);
            Assert.Same(first, CityLevelGenerator.CityInstance);
            Assert.Same(first, LevelGenerator.Instance);

            // The second generator carries a leftover child on its own transform. Destroying the
            // first in the same step checks that CityInstance passes to the survivor.
            Host.Build(() => Make("Left", (second = Add<CityLevelGenerator>("City")).transform));
            Object.Destroy(first.gameObject);
            Host.Frame();
            Assert.Equal(0, second.transform.childCount);
            Assert.Same(second, CityLevelGenerator.CityInstance);
        }

        [Fact]
        public void SpawnsPlacePassGoalsThatDrivingThroughCompletes()
        {
            StartRun();
            // Skip(1) drops the intro module.
            var modules = Road.SpawnedModules.Skip(1).ToArray();
            // Each spawn takes its chance once, so some modules have no goal.
            var withGoal = modules.Where(m => m.GetComponentInChildren<PassGoal>()).ToArray();
            // At least one module, but not all, must have a goal.
            Assert.InRange(withGoal.Length, 1, modules.Length - 1);
            // Each pass goal sits 20 units ahead of its module's origin along z.
            Assert.All(withGoal, m => Assert.Equal(m.transform.position + new Vector3(0, 0, 20), m.GetComponentInChildren<PassGoal>().transform.position));
            var goal = withGoal[0].GetComponentInChildren<PassGoal>();
            Go(goal.transform.position.z);
            Assert.True(goal.Completed);
            Assert.Equal(100, LevelScore.Instance.Score);
            Assert.Equal(5, LevelScore.Instance.Coins);
        }

        [Fact]
        public void GoalsFailOnceThePlayerEntersALaterModule()
        {
            StartRun();
            var pass = Road.SpawnedModules[2].GetComponentInChildren<PassGoal>();
            // This pedestrian goal belongs to module 1, at local (-10, 0, 20).
            var goal = Goal<PedestrianGoal>(new Vector3(-10, 0, 20), Road.SpawnedModules[1].transform);
            // At z = 45 neither goal has failed.
            Go(45);
            Assert.False(pass.Failed || goal.Failed);
            // At z = 125 the car is in a later module, and both goals must fail.
            Go(125);
            Assert.True(pass.Failed && goal.Failed);
            // Failed goals add no coins.
            Assert.Equal(0, LevelScore.Instance.Coins);
        }

        [Fact]
        public void ParkingSlowlyByWaitingPedestriansCompletesTheNearestGoal()
        {
            StartRun();
            var car = PlayerCar.Instance;
            // far has no pedestrian, so it has none waiting.
            var far = Park(new Vector3(-20, 0, 5), false);
            // near is placed at the car's own position.
            var near = Park(car.transform.position, true);
            // A collider on the pedestrian layer that is no pedestrian is passed over.
            Host.Build(() =>
            {
                var hydrant = Add<SphereCollider>("Hydrant", near.transform, new Vector3(-3, 0, 0));
                hydrant.isTrigger = true;
                hydrant.gameObject.layer = 9;
            });
            Park(new Vector3(20, 0, 5), false);
            // 3 units/s is above the SpeedLimit of 1.
            car.Rigidbody.velocity = new Vector3(0, 0, 3);
            Host.Run(0.1f);
            // Of the three goals, the one at the car becomes the active goal.
            Assert.Same(near, LevelGoals.Instance.ActiveGoal);
            Host.Run(1.2f);
            // Too fast to count; the far goal has failed after a second without pedestrians.
            Assert.True(far.Failed);
            Assert.False(near.Completed);

            car.Rigidbody.velocity = Vector3.zero;
            Host.Run(0.5f);
            // Half a second after stopping, the camera uses the parking group.
            Assert.Equal(CameraPosition.CameraPositionGroup.CarGoal, CrossingCamera.Instance.Position.Group);
            Host.Run(0.8f);
            // By now 1.3 s have passed at rest, which covers ParkDuration = 1. The camera is then
            // back in the in-game group.
            Assert.True(near.Completed);
            Assert.Equal(CameraPosition.CameraPositionGroup.CarIngame, CrossingCamera.Instance.Position.Group);
            Assert.Equal(100, LevelScore.Instance.Score);
            Assert.Equal(3, LevelScore.Instance.Coins);
        }

        [Fact]
        public void RunningThePedestrianOverCompletesItsGoalAndOtherDeathsFail()
        {
            StartRun();
            var car = PlayerCar.Instance;
            // The pedestrian sits 3 units along x, at world (0, 0, 15). The run test expects the
            // car to start at (0, 0, 5), so at 10 units/s one second brings the car onto it.
            var goal = Goal<PedestrianGoal>(new Vector3(-3, 0, 15));
            var other = Goal<PedestrianGoal>(new Vector3(-20, 0, 5));
            var bystander = other.GetComponentInChildren<Pedestrian>();
            car.Rigidbody.velocity = new Vector3(0, 0, 10);
            Host.Run(1f);
            Assert.True(goal.Completed);
            int coins = LevelScore.Instance.Coins;
            Assert.True(coins > 0);

            // The car is marked exploded and the other goal's pedestrian dies. That death must
            // fail the other goal and leave the coins unchanged.
            car.Exploded = true;
            bystander.Die();
            Host.Frame();
            Assert.True(other.Failed);
            Assert.Equal(coins, LevelScore.Instance.Coins);
        }

        [Fact]
        public void TimedGoalsSetTheLevelTimerThatEndsTheRun()
        {
            LoadIntro();
            Host.Frame();
            // Set during the intro: the time counts from the start of play.
            Timed(true);
            // These 1.5 s pass in the intro and, per the comment above, do not count toward the
            // timer.
            Host.Run(1.5f);
            CrossingCamera.Instance.FinishIntro();
            Host.Run(1.9f);
            // After 1.9 s of play, the game screen is still showing.
            Assert.IsType<GameScreen>(Menu.CurrentScreen);
            Timed(false);
            // With an untimed goal added, another 3 s still leave the run going.
            Host.Run(3f);
            Assert.IsType<GameScreen>(Menu.CurrentScreen);
            Timed(true);
            Host.Run(2.2f);
            // A second timed goal then ends the run within 2.2 s. The analytics log gives "time"
            // as the reason.
            Assert.IsType<ShareScreen>(Menu.CurrentScreen);
            Assert.Contains("GoogleAnalytics: event game/game over/time/-1", Host.Logs);
        }

        [Fact]
        public void DrivingIntoTheGameOverAreaEndsTheRun()
        {
            StartRun();
            // A traffic car is placed 150 units up the road, away from the player.
            Object.Instantiate(PartRepository.Instance.TrafficCars[0], new Vector3(-4, 0, 150), Quaternion.identity);
            Host.Run(0.2f);
            Assert.IsType<GameScreen>(Menu.CurrentScreen);
            Go(150);
            // Driving onto the car's spot must show the share screen.
            Assert.IsType<ShareScreen>(Menu.CurrentScreen);
            Host.Press(KeyCode.W);
            Host.Frame();
            // After the run ends, holding W must give no throttle.
            Assert.Equal(0f, PlayerCar.Instance.CarController.throttle);
            Assert.Contains("GoogleAnalytics: event game/game over/finish/-1", Host.Logs);
        }

        [Fact]
        public void LeavingTheBoundsAddsASpringAndComingBackRemovesIt()
        {
            StartRun();
            var car = PlayerCar.Instance;
            // The 10-unit bounds box is centred on the car's starting point.
            var zone = Add<LevelZone>("Bounds", null, car.transform.position);
            zone.Type = LevelZone.ZoneType.Bounds;
            Box(zone.gameObject, new Vector3(10, 10, 10), true);
            car.gameObject.AddComponent<BoundsSpring>();
            Host.Run(0.2f);
            Assert.Null(car.GetComponent<SpringJoint>());
            Go(45);
            // At z = 45 the car is outside the box. The spring's connected anchor must then be (5,
            // 0, 45).
            Assert.Equal(new Vector3(5, 0, 45), car.GetComponent<SpringJoint>().connectedAnchor);
            Go(5);
            // Back at z = 5, inside the box again, the spring must be gone.
            Assert.Null(car.GetComponent<SpringJoint>());
        }

        [Fact]
        public void ThingsOffScreenDespawnAfterTheDelay()
        {
            StartRun();
            var at = PlayerCar.Instance.transform.position;
            // One car is 10 units ahead of the player, the other 1000 units to the side. Both have
            // speed 0.
            var seen = Object.Instantiate(PartRepository.Instance.TrafficCars[0], at + new Vector3(0, 0, 10), Quaternion.identity);
            var unseen = Object.Instantiate(seen, at + new Vector3(1000, 0, 0), Quaternion.identity);
            seen.Speed = unseen.Speed = 0;
            Host.Run(0.5f);
            // The seen car is moved 500 units behind the player.
            seen.transform.position = at + new Vector3(0, 0, -500);
            Host.Run(9.5f);
            Assert.True(seen);
            Host.Run(1f);
            // It must still exist 9.5 s after leaving the screen and be gone 1 s later. The car
            // 1000 units to the side must still exist.
            Assert.False(seen);
            Assert.True(unseen);
        }

        [Fact]
        public void RestartReloadsTheLevel()
        {
            StartRun();
            Go(85);
            var level = LevelParent.Instance.LoadedLevel;
            level.Restart();
            // After a restart, the old level must be destroyed and a new one loaded. The car must
            // be back at (0, 0, 5) with three modules spawned.
            Host.Run(0.2f);
            Assert.False(level);
            Assert.True(LevelParent.Instance.LoadedLevel);
            Assert.Equal(new Vector3(0, 0, 5), PlayerCar.Instance.transform.position);
            Assert.Equal(3, Road.SpawnedModules.Count);
        }

        [Fact]
        public void ChosenCarAndHatReachTheLevelAndClearEmptiesThem()
        {
            Tap(KeyCode.Return);
            Tap(KeyCode.RightArrow);
            Tap(KeyCode.Return);
            var configurator = LevelConfigurator.Instance;
            var hat = PartRepository.Instance.CarAttachments[0];
            // The hat is put straight into the configurator rather than chosen through the menu.
            configurator.Attachments[AttachmentSlot.Hat] = hat;
            // This Return loads the intro. The player car must then be the "Van", wearing a hat
            // that has the same StoreItemId under HatPosition.
            Tap(KeyCode.Return);
            var line = ((IntroScreen)Menu.CurrentScreen).DispatcherLineText;
            Assert.Equal(Find<Dispatcher>().IntroTexts[0].Text, line.text);
            Assert.Same(configurator.Level, LevelParent.Instance.LoadedLevel.Info.Instance);
            Assert.Equal("Van", PlayerCar.Instance.Name);
            var worn = PlayerCar.Instance.Attachments[AttachmentSlot.Hat];
            Assert.Equal(hat.StoreItemId, worn.StoreItemId);
            Assert.Equal("HatPosition", worn.transform.parent.name);
            // Leaving the intro must hide the dispatcher's line.
            Tap(KeyCode.Return);
            Assert.IsType<GameScreen>(Menu.CurrentScreen);
            Assert.False(line.gameObject.activeInHierarchy);

            // After Clear, loading the scene again must give no player car, no level and no
            // attachments.
            configurator.Clear();
            Menu.Loading<IntroScreen>(CityScene);
            Host.Frame();
            Assert.Null(PlayerCar.Instance);
            Assert.Null(configurator.Level);
            Assert.Empty(configurator.Attachments);
        }
    }
}
