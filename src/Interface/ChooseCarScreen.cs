/*
 * Lets the player cycle through the cars placed in the menu scene and pick one for the level.
 * StateEnter gathers the scene's menu cars, leaving out the one held by PlayerMenuSpawn. ChangeCar
 * makes a car current: it bumps the car, records the matching PlayerCar in LevelConfigurator by
 * name, moves the camera and hands the car to PlayerMenuSpawn. Left and Right wrap around the list
 * with a 0.2 second repeat limit. Next moves on to the attachment screen, and Back returns to the
 * level list or the main screen.
 */
using Crossing.Cameras;
using cydarel.Interface;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Crossing.Levels;
using Crossing.Levels.Setup;
using Crossing.Levels.Traffic;

namespace Crossing.Interface
{
    public class ChooseCarScreen : BaseMenuScreen
    {
        [FullInspector.InspectorCategory("Hierarchy")]
        public Button BackButton;
        [FullInspector.InspectorCategory("Hierarchy")]
        public Button NextButton;
        [FullInspector.InspectorCategory("Hierarchy")]
        public Button LeftButton;
        [FullInspector.InspectorCategory("Hierarchy")]
        public Button RightButton;
        [FullInspector.InspectorCategory("Hierarchy")]
        public Text CarNameText;
        [FullInspector.InspectorCategory("Hierarchy")]
        public Text CarDescriptionText;

        /// <summary>
        /// Kept between visits, so coming back from the attachment screen shows the last chosen car
        /// instead of the default.
        /// </summary>
        private PlayerMenuCar currentMenuCar;

        public override void Initialize(Menu menu)
        { 
            base.Initialize(menu);

            if (LeftButton)
            {
                LeftButton.onClick.AddListener(() =>
                {
					Left();
                });
            }

            if (RightButton)
            {
                RightButton.onClick.AddListener(() =>
                {
					Right();
                });
            }

            if (BackButton)
            {
                BackButton.onClick.AddListener(() =>
                {
					Back();
                });
            }

            if (NextButton)
            {
                NextButton.onClick.AddListener(() =>
                {
                    Next();
                });
            }
        }

        public override void StateUpdate()
        {
            base.StateUpdate();

            if (InTransition)
            {
                return;
            }

            // Controls
            if (InputWrapper.Instance.Forward)
            {
                Next();
                return;
            }
            else if (InputWrapper.Instance.Back)
            {
                Back();
                return;
            }
            else if (InputWrapper.Instance.Left)
            {
                Left();
                return;
            }
            else if (InputWrapper.Instance.Right)
            {
                Right();
                return;
            }
        }

        public override void StateEnter()
        {
            base.StateEnter();

			GoogleAnalytics.Client.SendScreenHit("choose car");

            // Rebuilt on each entry in the order FindObjectsOfType returns. The car held by
            // PlayerMenuSpawn is removed so it is never offered in the cycle.
            menuCars = new List<PlayerMenuCar>(FindObjectsOfType<PlayerMenuCar>());
            menuCars.Remove(PlayerMenuSpawn.Instance.Car);

            PlayerMenuCar carToShow = currentMenuCar;
            // On a first visit the default is the first PlayerCar in PartRepository, found among
            // the menu cars by Name.
            if (!carToShow)
            {
                PlayerCar firstPlayerCar = PartRepository.Instance.PlayerCars[0];
                LevelConfigurator.Instance.PlayerCar = firstPlayerCar;

                carToShow = menuCars.Find(delegate (PlayerMenuCar c) { return c.Name == firstPlayerCar.Name; });
            }

            ChangeCar(carToShow);
        }

        private void ChangeCar(PlayerMenuCar menuCar)
        {
            currentMenuCar = menuCar;

            // An upward velocity change of 2, applied one unit ahead of the car's position, lifts
            // its front for a small hop.
            currentMenuCar.Rigidbody.AddForceAtPosition(Vector3.up * 2f, currentMenuCar.transform.position + currentMenuCar.transform.forward, ForceMode.VelocityChange);
                
            // Car data is matched by Name, so each menu car needs a PlayerCar of the same name for
            // the texts below.
            LevelConfigurator.Instance.PlayerCar = PartRepository.Instance.PlayerCars.Find(delegate(PlayerCar c) { return c.Name == currentMenuCar.Name; });

            CrossingCamera.Instance.ChangePosition(currentMenuCar.Name);

            if (CarNameText)
            {
                CarNameText.text = LevelConfigurator.Instance.PlayerCar.Name;
            }
            if (CarDescriptionText)
            {
                CarDescriptionText.text = LevelConfigurator.Instance.PlayerCar.Description;
            }

            PlayerMenuSpawn.Instance.SpawnCar(currentMenuCar);
        }

        private float lastChange;

        private List<PlayerMenuCar> menuCars = new List<PlayerMenuCar>();

        private void Left()
        {
            if (Time.time - lastChange < 0.2f)
            {
                return;
            }
            lastChange = Time.time;

            // If the current car is not in the list, IndexOf gives -1: Left then wraps to the last
            // car, while Right starts at index 0.
            int currentIndex = menuCars.IndexOf(currentMenuCar);
            currentIndex--;
            if (currentIndex < 0)
            {
                currentIndex = menuCars.Count - 1;
            }

            ChangeCar(menuCars[currentIndex]);
        }

        private void Right()
        {
            if (Time.time - lastChange < 0.2f)
            {
                return;
            }
            lastChange = Time.time;

            int currentIndex = menuCars.IndexOf(currentMenuCar);
            currentIndex = (currentIndex + 1) % menuCars.Count;

            ChangeCar(menuCars[currentIndex]);
        }

        private void Next()
        {
			GoogleAnalytics.Client.SendEventHit("game setup", "car", currentMenuCar.Name, -1, false);

            GameMenu.Instance.ChangeScreen<ChooseAttachmentScreen>(true);
        }

        private void Back()
        {
            // With no levels neither branch runs and Back does nothing.
            if (LevelParent.Instance.Levels.Count == 1)
            {
                Menu.ChangeScreen<MainScreen>(true);
            }
            else if (LevelParent.Instance.Levels.Count > 1)
            {
                Menu.ChangeScreen<LevelsScreen>(true);
            }
        }
    }
}
