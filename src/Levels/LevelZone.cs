using Crossing.Levels.Traffic;
using cydarel.Utilities;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels
{
    /// <summary>
    /// Trigger that, while enabled, registers itself with the LevelZoneRegisty of what enters and
    /// raises OnPlayerEnter for the player car.
    /// </summary>
    public class LevelZone : BaseBehavior
    {
        public enum ZoneType
        {
            Camera,
            Bounds
        }

        [InspectorCategory("Setup")]
        public ZoneType Type;

        public SafeEvent OnPlayerEnter = new SafeEvent();

        private void OnTriggerEnter(Collider other)
        {
            // Trigger messages reach disabled components too.
            if (!enabled)
            {
                return;
            }

            LevelZoneRegisty registry = other.GetComponentInParent<LevelZoneRegisty>();
            if (registry)
            {
                registry.Register(this);
            }

            if (other.GetComponentInParent<PlayerCar>())
            {
                OnPlayerEnter.Invoke();
            }
        }

        private void OnTriggerExit(Collider other)
        {
            // Leaving always unregisters, so a zone disabled meanwhile lets go of what it held.
            LevelZoneRegisty registry = other.GetComponentInParent<LevelZoneRegisty>();
            if (registry)
            {
                registry.Unregister(this);
            }
        }
    }
}
