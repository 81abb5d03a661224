using System;
using System.IO;
using Crossing.Cameras;
using Crossing.Interface;
using Crossing.Levels;
using Crossing.Levels.Setup;
using Example;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Crossing.Tests
{
    /// <summary>
    /// Each test starts on a fresh engine stand-in, with a data folder of its own and the menu built
    /// as the example builds it.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected GameTest()
        {
            Host.Reset();
            Host.DataPath = Directory.CreateTempSubdirectory("crossing-").FullName;
            Settings.Load();
            GameScenes.Start();
            Host.Frame();
        }

        public void Dispose()
        {
            Directory.Delete(Host.DataPath, true);
        }

        protected static GameMenu Menu
        {
            get { return GameMenu.Instance; }
        }

        /// <summary>
        /// Runs a few frames after a key tap, past the menu's transition.
        /// </summary>
        protected static void Tap(KeyCode key)
        {
            Host.Tap(key);
            Host.Run(0.5f);
        }

        /// <summary>
        /// Loads the level with the first car into the intro, as Play does.
        /// </summary>
        protected static void LoadIntro()
        {
            LevelConfigurator.Instance.Level = LevelParent.Instance.Levels[0];
            LevelConfigurator.Instance.PlayerCar = PartRepository.Instance.PlayerCars[0];
            Menu.Loading<IntroScreen>(GameScenes.CityScene);
        }

        /// <summary>
        /// Loads the level through the intro and waits for the game screen.
        /// </summary>
        protected static void StartRun()
        {
            LoadIntro();
            Host.Frame();
            CrossingCamera.Instance.FinishIntro();
            Host.Run(0.5f);
        }

        protected static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }
    }
}
