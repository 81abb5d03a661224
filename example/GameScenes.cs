/*
 * Builds the game's two scenes from code. Start seeds GameBackend with two hats priced 5 and 500
 * and a message of the day. It then registers BuildCity with Host under CityScene and has Host
 * build the menu with BuildMenu. Reusable templates go under Host.Prefabs, while live objects sit
 * at the root or on one shared canvas. BuildCity reads the level entry that BuildMenu put in
 * LevelParent, through LevelParent.Instance. Small helpers such as Make, Add, Box and CarBody
 * create one GameObject per component and wire fields the way a scene file would.
 */
using Backend;
using Crossing.Cameras;
using Crossing.Effects;
using Crossing.Interface;
using Crossing.Interface.Social;
using Crossing.Levels;
using Crossing.Levels.Generators;
using Crossing.Levels.Goals;
using Crossing.Levels.Props;
using Crossing.Levels.Replays;
using Crossing.Levels.Setup;
using Crossing.Levels.Traffic;
using Crossing.Levels.Traffic.Abilities;
using Crossing.Services;
using Crossing.Utility.Pools;
using FullInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;
using Vehicles;

namespace Example
{
    /// <summary>
    /// The engine's part of the game: builds the menu scene and the level scene in code, as the
    /// editor's scene files would, with blank art. The example and the tests both start here.
    /// </summary>
    public static class GameScenes
    {
        /// <summary>
        /// The name is used three times: it is registered in Start, it is the SceneName of the
        /// single LevelInfo in the menu's level list, and BuildCity finds its level by it. All
        /// three must agree.
        /// </summary>
        public const string CityScene = "City";
        /// <summary>
        /// Each name yields one player car template, one menu car and one fixed camera position in
        /// BuildMenu, in this order.
        /// </summary>
        public static readonly string[] CarNames = { "Taxi", "Van" };
        /// <summary>
        /// HatIds is parallel to HatNames by index. Entry i is both a catalogue item id in Start
        /// and the StoreItemId of hat attachment i in BuildMenu, so the two must stay in step.
        /// </summary>
        public static readonly string[] HatIds = { "hat_cap", "hat_crown" };
        public static readonly string[] HatNames = { "Cap", "Crown" };

        /// <summary>
        /// Fills the backend's catalogue and message, registers the level scene and builds the menu.
        /// </summary>
        public static void Start()
        {
            GameBackend.AddCatalogueItem(HatIds[0], HatNames[0], "A cap for the road.", 5);
            GameBackend.AddCatalogueItem(HatIds[1], HatNames[1], "For the king of the crossing.", 500);
            GameBackend.MessageOfTheDay = "Welcome to the crossing!";
            // BuildCity is handed to Host here, not called. It depends on the LevelParent that
            // BuildMenu creates through Host.Build on the next line.
            Host.RegisterScene(CityScene, BuildCity);
            Host.Build(BuildMenu);
        }

        /// <summary>
        /// Creates an empty GameObject. The position is local to the parent when one is given and a
        /// world position otherwise, because it is applied after parenting.
        /// </summary>
        public static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3))
        {
            var go = new GameObject(name);
            // Unity's bool conversion on Transform is false both for null and for a destroyed
            // object, so either case leaves the new object at the root.
            if (parent)
            {
                // With worldPositionStays false, the object's local values are kept instead of
                // being adjusted to hold a world pose, so the localPosition set next is all that
                // places it.
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = position;
            return go;
        }

        /// <summary>
        /// Each call makes its own GameObject, so two Add calls never share an object. To stack
        /// components, call AddComponent on the result's gameObject.
        /// </summary>
        public static T Add<T>(string name, Transform parent = null, Vector3 position = default(Vector3)) where T : Component
        {
            return Make(name, parent, position).AddComponent<T>();
        }

        public static Text Label(string name, Transform parent)
        {
            return Add<Text>(name, parent);
        }

        /// <summary>
        /// Produces a button with an Image and a child Text named Label. Program reads a button's
        /// caption through GetComponentInChildren&lt;Text&gt;, which finds that child.
        /// </summary>
        public static Button MakeButton(string name, Transform parent)
        {
            var button = Add<Button>(name, parent);
            button.gameObject.AddComponent<Image>();
            Label("Label", button.transform);
            return button;
        }

        /// <summary>
        /// Puts a box collider of the given size on an existing object. The center defaults to zero
        /// and the collider is solid unless trigger is passed.
        /// </summary>
        public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false, Vector3 center = default(Vector3))
        {
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.center = center;
            box.isTrigger = trigger;
            return box;
        }

        /// <summary>
        /// The menu scene: camera, menus, services, the parts to choose from and the level list.
        /// </summary>
        public static void BuildMenu()
        {
            // Host.Prefabs is the parent of every template built here: cars, hats, effects,
            // bubbles and the photo. Live scene objects get a null parent or the canvas instead.
            var prefabs = Host.Prefabs;

            // Camera with its image effects and one position per menu car.
            var cameraObject = Make("Main Camera", null, new Vector3(0, 5, -10));
            cameraObject.tag = "MainCamera";
            cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<AntiAliasing>();
            cameraObject.AddComponent<AmbientOcclusion>();
            cameraObject.AddComponent<DepthOfField>();
            cameraObject.AddComponent<MotionBlur>();
            cameraObject.AddComponent<TonemappingColorGrading>();
            // Field of view is kept between 60 and 80 and starts at 60, the minimum.
            var crossingCamera = cameraObject.AddComponent<CrossingCamera>();
            crossingCamera.MinFov = 60;
            crossingCamera.MaxFov = 80;
            crossingCamera.DefaultFov = 60;
            // Group indices 0 to 3 are the shared positions, and only Overview is marked Default.
            Position("Overview", CameraPosition.CameraPositionGroup.Default, 0, new Vector3(0, 10, -20)).Default = true;
            Position("Ingame", CameraPosition.CameraPositionGroup.CarIngame, 1, new Vector3(0, 6, -12));
            Position("Paused", CameraPosition.CameraPositionGroup.CarPaused, 2, new Vector3(0, 12, -6));
            Position("Goal", CameraPosition.CameraPositionGroup.CarGoal, 3, new Vector3(8, 4, 0));

            // Parts to choose from.
            var repository = Add<PartRepository>("PartRepository");
            // Car i sits at x = i*6 - 3, so Taxi is at x -3 and Van at 3, both at z 10. Its camera
            // position uses the same x, 3 up, at z 4 in front of it, with index 10 + i (10 and
            // 11), apart from the group indices 0 to 3.
            for (int i = 0; i < CarNames.Length; i++)
            {
                // The template under prefabs and the menu car in the scene are separate objects.
                // The repository's list order follows CarNames.
                repository.PlayerCars.Add(PlayerCarPrefab(CarNames[i], prefabs));
                // CarBody's generic type picks the car component, here the menu version, placed in
                // the scene with no parent.
                var menuCar = CarBody<PlayerMenuCar>(CarNames[i] + " (menu)", null, new Vector3(i * 6 - 3, 0, 10));
                menuCar.Name = CarNames[i];
                var position = Position(CarNames[i], CameraPosition.CameraPositionGroup.Default, 10 + i, new Vector3(i * 6 - 3, 3, 4));
                position.FixedPosition = true;
                position.FixedRotation = true;
            }
            // This is the only traffic car template, so the single TrafficCars entry comes from
            // here.
            var traffic = CarBody<TrafficCar>("Traffic Car", prefabs, Vector3.zero);
            traffic.Speed = 6;
            traffic.gameObject.AddComponent<DespawningObject>();
            repository.TrafficCars.Add(traffic);
            // Each hat is a physics object: a rigidbody, a 0.5 x 0.3 x 0.5 solid box and a
            // FixedJoint with no connected body set here. Its Slot Hat matches the HatPosition
            // slot that CarBody gives every car.
            for (int i = 0; i < HatIds.Length; i++)
            {
                var hat = Add<Attachment>(HatIds[i], prefabs);
                hat.Slot = AttachmentSlot.Hat;
                hat.Name = HatNames[i];
                hat.StoreItemId = HatIds[i];
                hat.gameObject.AddComponent<Rigidbody>();
                Box(hat.gameObject, new Vector3(0.5f, 0.3f, 0.5f));
                hat.gameObject.AddComponent<FixedJoint>();
                repository.CarAttachments.Add(hat);
            }
            // The menu spawn is at z 4, the same depth as the menu cars' camera positions.
            Add<PlayerMenuSpawn>("PlayerMenuSpawn", null, new Vector3(0, 0, 4));
            Add<LevelConfigurator>("LevelConfigurator");
            // BuildCity later looks up this single level entry by its SceneName.
            Add<LevelParent>("LevelParent").Levels.Add(new LevelInfo { SceneName = CityScene });

            // Services, input, time and effects.
            Add<ServiceManager>("ServiceManager");
            Add<InputWrapper>("InputWrapper");
            Add<TimeManager>("TimeManager");
            Add<ReplayRecorder>("ReplayRecorder");
            // The four effect prefabs are empty objects under prefabs. EffectsFactory's spawners
            // return null when a prefab is missing, so with these set they get an object back.
            var factory = Add<EffectsFactory>("EffectsFactory");
            factory.HitPrefab = Make("Hit", prefabs);
            factory.PickupCoinPrefab = Make("Coin", prefabs);
            factory.MuzzleFlashPrefab = Make("MuzzleFlash", prefabs);
            factory.ExplosionPrefab = Make("Explosion", prefabs);

            // One canvas holds the effect layer, the game menu and the social menu, created in
            // that order.
            var canvas = Make("Canvas");
            var effects = Add<EffectInterface>("EffectInterface", canvas.transform);
            // Dialog bubbles come from this pool: EffectInterface.Dialog spawns them and
            // FastDestroys a replaced one. Goal texts are instead instantiated one per call from
            // GoalTextPrefab. The two templates get destroy times of 2 and 0.
            effects.DialogPool = Add<ObjectPool>("DialogPool", effects.transform);
            effects.DialogPool.Prefab = Bubble<DialogEffect>("Dialog", prefabs, 2f).gameObject;
            effects.GoalTextPrefab = Bubble<GoalTextEffect>("GoalText", prefabs, 0f).gameObject;

            // The game menu and its screens.
            var menu = Add<GameMenu>("GameMenu", canvas.transform);
            // AddScreen makes each screen a child of the menu, named after its type.
            menu.TransitionTime = 0.25f;
            var main = AddScreen<MainScreen>(menu);
            main.PlayButton = MakeButton("Play", main.transform);
            main.SettingsButton = MakeButton("Settings", main.transform);
            main.ProfileButton = MakeButton("Profile", main.transform);
            menu.StartScreen = main;

            var levels = AddScreen<LevelsScreen>(menu);
            levels.LeftButton = MakeButton("Left", levels.transform);
            levels.RightButton = MakeButton("Right", levels.transform);
            levels.NextButton = MakeButton("Next", levels.transform);
            levels.BackButton = MakeButton("Back", levels.transform);
            levels.LevelNameText = Label("LevelName", levels.transform);

            var chooseCar = AddScreen<ChooseCarScreen>(menu);
            chooseCar.LeftButton = MakeButton("Left", chooseCar.transform);
            chooseCar.RightButton = MakeButton("Right", chooseCar.transform);
            chooseCar.NextButton = MakeButton("Next", chooseCar.transform);
            chooseCar.BackButton = MakeButton("Back", chooseCar.transform);
            chooseCar.CarNameText = Label("CarName", chooseCar.transform);
            chooseCar.CarDescriptionText = Label("CarDescription", chooseCar.transform);

            var chooseHat = AddScreen<ChooseAttachmentScreen>(menu);
            chooseHat.PreviousButton = MakeButton("Previous", chooseHat.transform);
            chooseHat.NextButton = MakeButton("Next", chooseHat.transform);
            chooseHat.PlayButton = MakeButton("Play", chooseHat.transform);
            chooseHat.BackButton = MakeButton("Back", chooseHat.transform);
            chooseHat.BuyButton = MakeButton("Buy", chooseHat.transform);
            chooseHat.AttachmentNameText = Label("HatName", chooseHat.transform);
            chooseHat.AttachmentDescriptionText = Label("HatDescription", chooseHat.transform);
            chooseHat.PriceText = Label("Price", chooseHat.transform);
            chooseHat.EmptyAttachmentName = "No hat";
            chooseHat.EmptyAttachmentDescription = "Just the car.";
            // One caption and colour per store state of the selected hat.
            chooseHat.UnavailableButtonSetup = Setup("UNAVAILABLE", Color.gray);
            chooseHat.OwnedButtonSetup = Setup("OWNED", Color.green);
            chooseHat.AvailableButtonSetup = Setup("BUY", Color.yellow);
            chooseHat.BuyingButtonSetup = Setup("BUYING", Color.white);
            chooseHat.NotEnoughCoinsButtonSetup = Setup("NOT ENOUGH COINS", Color.red);

            var intro = AddScreen<IntroScreen>(menu);
            intro.DispatcherLineText = Label("DispatcherLine", intro.transform);
            var game = AddScreen<GameScreen>(menu);
            // Adds one control button per ControlType value, named after it, in the order
            // Enum.GetValues returns, which is by underlying value. The EventTrigger is added
            // before the ControlButton component.
            foreach (ControlButton.ControlType control in System.Enum.GetValues(typeof(ControlButton.ControlType)))
            {
                var button = MakeButton(control.ToString(), game.transform);
                button.gameObject.AddComponent<EventTrigger>();
                button.gameObject.AddComponent<ControlButton>().Control = control;
            }

            var pause = AddScreen<PauseScreen>(menu);
            pause.ResumeButton = MakeButton("Resume", pause.transform);
            pause.MenuButton = MakeButton("Menu", pause.transform);
            pause.RetryButton = MakeButton("Retry", pause.transform);

            var settings = AddScreen<SettingsScreen>(menu);
            settings.BackButton = MakeButton("Back", settings.transform);
            settings.InputTypeButton = MakeButton("InputType", settings.transform);
            // Each format's {0} is a composite-format placeholder.
            settings.InputTypeButtonFormat = "INPUT: {0}";
            settings.EveryplayButton = MakeButton("Everyplay", settings.transform);
            settings.EveryplayButtonFormat = "RECORDING: {0}";
            settings.ShadowQualityButton = MakeButton("ShadowQuality", settings.transform);
            settings.ShadowQualityFormat = "SHADOWS: {0}";
            settings.AntialiasingButton = MakeButton("Antialiasing", settings.transform);
            settings.AntialiasingButtonFormat = "ANTIALIASING: {0}";
            settings.AmbientOcclusionButton = MakeButton("AmbientOcclusion", settings.transform);
            settings.AmbientOcclusionButtonFormat = "AMBIENT OCCLUSION: {0}";
            settings.DepthOfFieldButton = MakeButton("DepthOfField", settings.transform);
            settings.DepthOfFieldButtonFormat = "DEPTH OF FIELD: {0}";
            settings.TonemappingButton = MakeButton("Tonemapping", settings.transform);
            settings.TonemappingButtonFormat = "TONEMAPPING: {0}";
            settings.MotionBlurButton = MakeButton("MotionBlur", settings.transform);
            settings.MotionBlurButtonFormat = "MOTION BLUR: {0}";

            var profile = AddScreen<ProfileScreen>(menu);
            profile.BackButton = MakeButton("Back", profile.transform);
            profile.UsernameText = Label("Username", profile.transform);
            // A bare InputField with no text component assigned here; Program sets its text
            // property directly.
            profile.DisplayNameInput = Add<InputField>("DisplayName", profile.transform);
            profile.SavingText = Label("Saving", profile.transform);

            var share = AddScreen<ShareScreen>(menu);
            share.MenuButton = MakeButton("Menu", share.transform);
            share.RetryButton = MakeButton("Retry", share.transform);
            share.PhotoLeftButton = MakeButton("PhotoLeft", share.transform);
            share.PhotoRightButton = MakeButton("PhotoRight", share.transform);
            // PhotoParent is an empty container under the share screen, while PhotoPrefab is a
            // template built under prefabs.
            share.PhotoParent = Make("Photos", share.transform).transform;
            share.PhotoPrefab = PhotoPrefab(prefabs);

            // The social panel beside the menu.
            var social = Add<SocialMenu>("SocialMenu", canvas.transform);
            var socialMain = AddScreen<SocialMainScreen>(social);
            socialMain.Username = Label("Username", socialMain.transform);
            socialMain.MessageOfTheDay = Label("MessageOfTheDay", socialMain.transform);
            socialMain.Currency = Label("Currency", socialMain.transform);
            socialMain.DefaultCurrencyText = "NO COINS YET";
            AddScreen<SocialGameScreen>(social);
            social.StartScreen = socialMain;
        }

        /// <summary>
        /// The level scene: the level's own managers, an endless road, the intro camera, the player
        /// spawn and a game-over area far ahead.
        /// </summary>
        public static void BuildCity()
        {
            // Level.Info wraps the entry BuildMenu added, found by SceneName through
            // LevelParent.Instance. A LevelParent must therefore exist when this scene is built.
            var prefabs = Host.Prefabs;
            var level = Add<Level>("Level");
            level.Info = new SharedInstance<LevelInfo> { Instance = LevelParent.Instance.Levels.Find(l => l.SceneName == CityScene) };
            // Two intro lines of 1 second each, set on the level object.
            var dispatcher = level.gameObject.AddComponent<Dispatcher>();
            dispatcher.IntroTexts.Add(new DispatcherText { Text = "Dispatch: pick them up, drop them off.", Duration = 1f });
            dispatcher.IntroTexts.Add(new DispatcherText { Text = "Dispatch: mind the props.", Duration = 1f });
            // Every manager below goes on the same GameObject as Level and Dispatcher.
            var managers = level.gameObject;
            managers.AddComponent<StateManager>();
            managers.AddComponent<LevelScore>();
            managers.AddComponent<LevelStats>();
            // The timer's reason is time, while the GameOverArea at the end uses finish, so the
            // two endings carry different reasons.
            managers.AddComponent<LevelTimer>().Reason = "time";
            managers.AddComponent<PhotoAlbum>();
            managers.AddComponent<LevelGoals>();
            managers.AddComponent<PoliceController>();
            managers.AddComponent<InfiniteModulePoolManager>();

            // Modules, traffic and police each get their own child container under the generator.
            var generator = Add<InfiniteLevelGenerator>("Generator");
            generator.ModuleParent = Make("Modules", generator.transform).transform;
            generator.TrafficParent = Make("Traffic", generator.transform).transform;
            generator.PoliceParent = Make("Police", generator.transform).transform;
            generator.SpawnAhead = 3;
            generator.DespawnModulesBehind = 2;
            generator.DespawnZonesBehind = 1;
            // One PassGoal template is shared by Road and Crossing: a 20 x 10 x 2 trigger worth
            // 100 score and 5 coins, with an empty title line.
            var passGoal = Add<PassGoal>("PassGoal", prefabs);
            passGoal.Name = "Pass";
            passGoal.TitleLine = string.Empty;
            passGoal.Score = 100;
            passGoal.ScoreText = "Passed!";
            passGoal.Coins = 5;
            Box(passGoal.gameObject, new Vector3(20, 10, 2), true);
            // The intro module gets no goal, so Module skips its goal spawn. Road becomes
            // Modules[0] and Crossing Modules[1].
            generator.IntroModules.Add(Module("Intro", prefabs, null));
            generator.Modules.Add(Module("Road", prefabs, passGoal.gameObject));
            generator.Modules.Add(Module("Crossing", prefabs, passGoal.gameObject));
            // Modules[1] is Crossing, which lists itself among its excluded next modules both by
            // reference and by the name Crossing.
            generator.Modules[1].ExcludedNextModules.Add(generator.Modules[1]);
            generator.Modules[1].ExcludedNextModuleNames.Add("Crossing");

            // The intro path runs from High at (0, 30, -30) to Low at (5, 3, -8), with Time 1 on
            // each waypoint and AutoFinish on.
            var intro = Add<CameraIntro>("CameraIntro");
            intro.AutoFinish = true;
            Add<CameraIntroWaypoint>("High", intro.transform, new Vector3(0, 30, -30)).Time = 1f;
            Add<CameraIntroWaypoint>("Low", intro.transform, new Vector3(5, 3, -8)).Time = 1f;

            // The player spawns at z 5. The 40 x 10 x 4 game-over trigger lies at z 150, 145 units
            // ahead.
            Add<PlayerSpawn>("PlayerSpawn", null, new Vector3(0, 0, 5));
            var end = Add<GameOverArea>("GameOverArea", null, new Vector3(0, 0, 150));
            end.Reason = "finish";
            Box(end.gameObject, new Vector3(40, 10, 4), true);
        }

        /// <summary>
        /// Creates one camera position at position and uses that same vector as both relative and
        /// absolute offset. Look-at offset strength is 0.5, capped at 5, and move and look
        /// interpolation are both 0.05.
        /// </summary>
        private static CameraPosition Position(string name, CameraPosition.CameraPositionGroup group, int index, Vector3 position)
        {
            var cameraPosition = Add<CameraPosition>(name, null, position);
            cameraPosition.Name = name;
            cameraPosition.Group = group;
            cameraPosition.Index = index;
            cameraPosition.RelativeOffset = position;
            cameraPosition.AbsoluteOffset = position;
            cameraPosition.VelocityLookAtOffsetStrength = 0.5f;
            cameraPosition.VelocityMaxLookAtOffset = 5f;
            cameraPosition.MoveInterpolation = 0.05f;
            cameraPosition.LookInterpolation = 0.05f;
            return cameraPosition;
        }

        /// <summary>
        /// The common body for every car type: a rigidbody of mass 1000, a solid 2 x 1.5 x 4 box, a
        /// hat slot, and the T component with 100 health.
        /// </summary>
        private static T CarBody<T>(string name, Transform parent, Vector3 position) where T : Car
        {
            var go = Make(name, parent, position);
            go.AddComponent<Rigidbody>().mass = 1000;
            Box(go, new Vector3(2, 1.5f, 4));
            // Every car gets exactly one Hat AttachmentPosition 1 unit up, the slot that
            // BuildMenu's hat attachments declare.
            Make("HatPosition", go.transform, new Vector3(0, 1, 0)).AddComponent<AttachmentPosition>().Slot = AttachmentSlot.Hat;
            // The car component is added last, once the rigidbody, collider and hat position are
            // in place.
            var car = go.AddComponent<T>();
            car.Health = 100;
            return car;
        }

        /// <summary>
        /// Builds a player car template. Description lowercases the name, so Taxi gives "The taxi
        /// that takes them all." It adds a controller with maxspeed 20, the zone registry, an
        /// important score actor with assist score 10, and a Bouncy with force (0, 5000, 0), a 2
        /// second cooldown and one line.
        /// </summary>
        private static PlayerCar PlayerCarPrefab(string name, Transform prefabs)
        {
            var car = CarBody<PlayerCar>(name, prefabs, Vector3.zero);
            car.Name = name;
            car.Description = "The " + name.ToLowerInvariant() + " that takes them all.";
            car.gameObject.AddComponent<CarController>().maxspeed = 20;
            car.gameObject.AddComponent<LevelZoneRegisty>();
            var actor = car.gameObject.AddComponent<ScoreEventActor>();
            actor.Name = name;
            actor.Important = true;
            actor.AssistScore = 10;
            var bouncy = car.gameObject.AddComponent<Bouncy>();
            bouncy.Cooldown = 2f;
            bouncy.Force = new Vector3(0, 5000, 0);
            bouncy.Lines = new[] { "Hop!" };
            return car;
        }

        /// <summary>
        /// Builds a module template 40 long. Its EndMarker is at z 40 and its camera zone is a 20 x
        /// 10 x 40 trigger centred at z 20, covering z 0 to 40 locally. A goal adds a spawn
        /// template under prefabs, named after the module (for example RoadGoalSpawn), and a
        /// placeholder at z 20 points to it.
        /// </summary>
        private static InfiniteLevelModule Module(string name, Transform prefabs, GameObject goal)
        {
            var module = Add<InfiniteLevelModule>(name, prefabs);
            module.EndMarker = Make("End", module.transform, new Vector3(0, 0, 40)).transform;
            var zone = Add<LevelZone>("Zone", module.transform);
            zone.Type = LevelZone.ZoneType.Camera;
            Box(zone.gameObject, new Vector3(20, 10, 40), true, new Vector3(0, 0, 20));
            // Unity's bool conversion means a null goal, as for Intro, skips the spawn.
            if (goal)
            {
                // Spawns go once their goal is out, so a pooled module gets a fresh spawn each time.
                var spawn = Add<GoalSpawn>(name + "GoalSpawn", prefabs);
                spawn.GoalPrefabs = new[] { goal };
                Add<PooledObjectPlaceholder>("GoalSpawn", module.transform, new Vector3(0, 0, 20)).Prefab = spawn.gameObject;
            }

            // A prop by the road, held by its joint until something breaks it.
            var prop = Add<Prop>("Hydrant", module.transform, new Vector3(0, 0, 30));
            prop.Name = "Hydrant";
            prop.WantedLevelOnBreak = 1;
            // -1 sets every bit of the mask, so all layers count.
            prop.HitLayers = -1;
            prop.gameObject.AddComponent<Rigidbody>();
            Box(prop.gameObject, Vector3.one);
            // The joint gives way once the force on it exceeds 500.
            prop.gameObject.AddComponent<FixedJoint>().breakForce = 500;
            var actor = prop.gameObject.AddComponent<ScoreEventActor>();
            actor.Name = "Hydrant";
            actor.HitScore = 50;
            actor.HitScoreText = "Splash!";
            // Also -1, so every layer counts.
            actor.ScoreLayers = -1;
            actor.MinHitScoreVelocity = 1;

            // A traffic spawner at x -4, z 30 on an 8 second interval; every module gets one,
            // Intro included.
            var spawner = Add<TrafficSpawner>("TrafficSpawner", module.transform, new Vector3(-4, 0, 30));
            spawner.Interval = 8f;
            return module;
        }

        /// <summary>
        /// Screens become children of the given menu, named by type name, for example MainScreen.
        /// </summary>
        private static T AddScreen<T>(Component menu) where T : Component
        {
            return Add<T>(typeof(T).Name, menu.transform);
        }

        private static ChooseAttachmentScreen.ButtonSetup Setup(string text, Color color)
        {
            return new ChooseAttachmentScreen.ButtonSetup { Text = text, Color = color };
        }

        /// <summary>
        /// Builds a bubble template with an Image and a child Text. T must derive from
        /// DialogEffect, so GoalTextEffect shares this setup with DialogEffect, and both get
        /// Interpolation 10.
        /// </summary>
        private static T Bubble<T>(string name, Transform prefabs, float destroyTime) where T : DialogEffect
        {
            var go = Make(name, prefabs);
            // Adding RectTransform replaces the object's Transform, so the bubble lays out as UI.
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            Label("Text", go.transform);
            var bubble = go.AddComponent<T>();
            bubble.DestroyTime = destroyTime;
            bubble.Interpolation = 10f;
            return bubble;
        }

        /// <summary>
        /// Builds a photo card template. The root is itself a Button and holds four child share
        /// buttons, and PhotoButton gets the same Image and Text with max rotations 5 and 3.
        /// </summary>
        private static GameObject PhotoPrefab(Transform prefabs)
        {
            var photo = Add<ScorePhoto>("Photo", prefabs);
            photo.Photo = Add<Image>("Image", photo.transform);
            photo.Photo.gameObject.AddComponent<AspectRatioFitter>();
            photo.Text = Label("Text", photo.transform);
            photo.Button = photo.gameObject.AddComponent<Button>();
            photo.TwitterButton = MakeButton("Twitter", photo.transform);
            photo.FacebookButton = MakeButton("Facebook", photo.transform);
            photo.ShareButton = MakeButton("Share", photo.transform);
            photo.SaveButton = MakeButton("Save", photo.transform);
            var tilt = photo.gameObject.AddComponent<PhotoButton>();
            tilt.Image = photo.Photo;
            tilt.Text = photo.Text;
            tilt.PhotoMaxRotation = 5f;
            tilt.TextMaxRotation = 3f;
            return photo.gameObject;
        }
    }
}
