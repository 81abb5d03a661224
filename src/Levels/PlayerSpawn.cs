using System.Collections.Generic;
using Crossing.Levels.Setup;
using Crossing.Levels.Traffic;
using UnityEngine;

namespace Crossing.Levels
{
    /// <summary>
    /// Spawns the car and attachments chosen in LevelConfigurator at this spot when the level wakes.
    /// </summary>
    public class PlayerSpawn : MonoBehaviour
    {
        private void Awake()
        {
            LevelConfigurator configurator = LevelConfigurator.Instance;
            if (!configurator || !configurator.PlayerCar)
            {
                return;
            }

            PlayerCar car = Instantiate(configurator.PlayerCar, transform.position, transform.rotation);
            foreach (KeyValuePair<AttachmentSlot, Attachment> pair in configurator.Attachments)
            {
                car.CreateAttachment(pair.Key, pair.Value);
            }
        }
    }
}
