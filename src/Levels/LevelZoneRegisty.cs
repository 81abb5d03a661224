using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Levels
{
    /// <summary>
    /// Knows the zones its object is in; one entry per entering collider.
    /// </summary>
    public class LevelZoneRegisty : MonoBehaviour
    {
        private readonly List<LevelZone> zones = new List<LevelZone>();

        public bool InZone(LevelZone.ZoneType type)
        {
            zones.RemoveAll(z => !z);
            return zones.Exists(z => z.Type == type && z.enabled && z.gameObject.activeInHierarchy);
        }

        public void Register(LevelZone zone)
        {
            zones.Add(zone);
        }

        public void Unregister(LevelZone zone)
        {
            zones.Remove(zone);
        }
    }
}
