/*
 * Plays one scripted session on the built menu and prints what happens. Main resets Host and calls
 * GameScenes.Start. It then alternates input (key taps, a held W, button clicks, typed text) with
 * Run, which advances frames at 1/60 s and prints each change of GameMenu's current screen, using
 * the shownScreen it keeps between calls. Later steps cast CurrentScreen to a specific screen
 * type, so the input order must leave the menu on that screen or the cast throws.
 */
using System;
using System.Linq;
using Crossing.Interface;
using Crossing.Interface.Social;
using Crossing.Levels;
using Crossing.Levels.Generators;
using Crossing.Levels.Setup;
using Crossing.Services;
using cydarel.Interface;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The start: builds the menu on the engine stand-in, plays one run with key presses, buys a hat
    /// with the coins it earned, renames the player, and prints what happens.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The last screen printed. It starts null, so the first non-null screen gets printed.
        /// </summary>
        private static MenuScreen shownScreen;

        public static void Main()
        {
            Host.Reset();
            GameScenes.Start();
            Run(0.5f);
            PrintSocial();

            Tap(KeyCode.Return, "Enter: play");
            Tap(KeyCode.RightArrow, "Right: next car");
            Print("car: " + LevelConfigurator.Instance.PlayerCar.Name);
            Tap(KeyCode.Return, "Enter: next");
            Tap(KeyCode.Return, "Enter: play without a hat");
            Run(3f);

            Print("W held: drive");
            Host.Press(KeyCode.W);
            // At most 240 steps of 0.25 s, which is 60 seconds; the loop ends early once the share
            // screen appears.
            for (int i = 0; i < 240 && !(GameMenu.Instance.CurrentScreen is ShareScreen); i++)
            {
                Run(0.25f);
            }
            Host.Release(KeyCode.W);
            Run(0.5f);
            var generator = InfiniteLevelGenerator.InfiniteInstance;
            var score = LevelScore.Instance;
            // The module count is the last spawned module's Index plus one.
            Print("modules spawned: " + (generator.SpawnedModules.Last().Index + 1) + ", player in module " + generator.PlayerModuleIndex);
            Print("goals completed: " + LevelStats.Instance.GoalsCompleted + ", props damaged: " + LevelStats.Instance.PropsDamaged + ", broken: " + LevelStats.Instance.PropsBroken);
            // Photos are the events that carry a screenshot.
            Print("score: " + score.Score + ", coins: " + score.Coins + ", photos: " + score.Events.Count(e => e.Screenshot != null));
            foreach (var scoreEvent in score.Events)
            {
                // The assist part is printed only when AssistScore is above 0.
                Print("  event: " + scoreEvent.Text + " " + scoreEvent.Score + (scoreEvent.AssistScore > 0 ? " + " + scoreEvent.AssistText + " " + scoreEvent.AssistScore : string.Empty));
            }

            Tap(KeyCode.Backspace, "Backspace: menu");
            PrintSocial();
            Tap(KeyCode.Return, "Enter: play");
            Tap(KeyCode.Return, "Enter: next");
            Tap(KeyCode.RightArrow, "Right: next hat");
            // The cast throws unless the taps above left the hat chooser showing.
            var hats = (ChooseAttachmentScreen)GameMenu.Instance.CurrentScreen;
            Print("hat: " + hats.AttachmentNameText.text + ", price " + hats.PriceText.text + ", " + hats.BuyButton.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Print("click Buy");
            Host.Click(hats.BuyButton);
            Run(0.5f);
            Print("hat: " + hats.AttachmentNameText.text + ", " + hats.BuyButton.GetComponentInChildren<UnityEngine.UI.Text>().text + ", coins left " + ServiceManager.Instance.StoreService.GetCurrency());

            // Two backs return from the hat chooser to MainScreen, which the cast below needs.
            Tap(KeyCode.Backspace, "Backspace: back");
            Tap(KeyCode.Backspace, "Backspace: back");
            Print("click Profile");
            Host.Click(((MainScreen)GameMenu.Instance.CurrentScreen).ProfileButton);
            Run(0.5f);
            var profile = (ProfileScreen)GameMenu.Instance.CurrentScreen;
            profile.DisplayNameInput.text = "Ace";
            Print("profile: " + profile.UsernameText.text + ", display name typed: Ace; click Back");
            Host.Click(profile.BackButton);
            Run(0.5f);
            PrintSocial();
        }

        /// <summary>
        /// Each tap is followed by half a second of frames, so the menu reacts before the next
        /// step.
        /// </summary>
        private static void Tap(KeyCode key, string what)
        {
            Print(what);
            Host.Tap(key);
            Run(0.5f);
        }

        private static void Run(float seconds)
        {
            // Steps are 1/60 s, so 0.5 seconds is about 30 frames and 3 seconds about 180; the
            // float sum can add one more.
            for (float t = 0; t < seconds; t += 1f / 60f)
            {
                Host.Frame();
                if (GameMenu.Instance.CurrentScreen != shownScreen)
                {
                    shownScreen = GameMenu.Instance.CurrentScreen;
                    Print("screen: " + shownScreen.GetType().Name);
                }
            }
        }

        private static void PrintSocial()
        {
            var social = (SocialMainScreen)SocialMenu.Instance.CurrentScreen;
            Print("social panel: " + social.Username.text + " | " + social.MessageOfTheDay.text + " | coins: " + social.Currency.text);
        }

        private static void Print(string line)
        {
            // Unscaled time in a width of 6 with two decimals, so 1.5 prints as [  1.50s].
            Console.WriteLine("[{0,6:0.00}s] {1}", Time.unscaledTime, line);
        }
    }
}
