/*
 * Makes the car under this object say random lines at random intervals while the game is in the
 * LevelIntro state, and one random exit line when that state is left. The component listens to
 * StateManager's exit event from Start until it is destroyed.
 */
using Crossing.Levels.Traffic;
using UnityEngine;

namespace Crossing.Levels.Dialogs
{
    public class IntroDialog : MonoBehaviour
    {
        public string[] Lines = new string[0];
        public string[] ExitLines = new string[0];
        public float MinSpeakTime;
        public float MaxSpeakTime;

        private Car car;
        private float nextSpeakTime;

        private void Start()
        {
            car = GetComponentInChildren<Car>();
            // The first line also waits a random time between MinSpeakTime and MaxSpeakTime.
            nextSpeakTime = Time.time + Random.Range(MinSpeakTime, MaxSpeakTime);

            StateManager.Instance.OnExit.AddListener(OnStateExit);
        }

        private void Update()
        {
            if (Lines.Length > 0 && StateManager.Instance.State == State.LevelIntro && Time.time > nextSpeakTime)
            {
                car.Speak(Lines[Random.Range(0, Lines.Length)]);
                this.nextSpeakTime = Time.time + Random.Range(MinSpeakTime, MaxSpeakTime);
            }
        }

        private void OnStateExit(State state)
        {
            // Exits from any state other than LevelIntro, and intros with no exit lines, are ignored.
            if (state != State.LevelIntro || ExitLines.Length == 0)
            {
                return;
            }

            car.Speak(ExitLines[Random.Range(0, ExitLines.Length)], true);
        }

        private void OnDestroy()
        {
            // Unsubscribes so the state manager stops calling into a destroyed dialog.
            StateManager.Instance.OnExit.RemoveListener(OnStateExit);
        }
    }
}
