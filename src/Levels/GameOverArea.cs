/*
 * A trigger volume that ends the game with Reason when any collider of the player car enters it,
 * but only while the game screen is showing.
 */
using Crossing.Levels.Traffic;
using UnityEngine;
using Crossing.Interface;

namespace Crossing.Levels
{
    public class GameOverArea : MonoBehaviour
    {
        public string Reason;

        private void OnTriggerEnter(Collider collider)
        {
            PlayerCar playerCar = collider.GetComponentInParent<PlayerCar>();
            if (playerCar && GameMenu.Instance.CurrentScreen is GameScreen)
            {
                GameMenu.Instance.GameOver(Reason);
            }
        }
    }
}
