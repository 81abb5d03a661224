using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Utility.Pools
{
    /// <summary>
    /// Keeps copies of Prefab under itself: Spawn reuses an inactive copy, FastDestroy deactivates
    /// one for reuse.
    /// </summary>
    public class ObjectPool : MonoBehaviour
    {
        [Header("Setup")]
        public GameObject Prefab;

        private readonly List<GameObject> free = new List<GameObject>();

        public GameObject Spawn()
        {
            if (free.Count > 0)
            {
                var pooled = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
                pooled.SetActive(true);
                return pooled;
            }
            return Instantiate(Prefab, transform);
        }

        public void FastDestroy(GameObject pooled)
        {
            pooled.SetActive(false);
            if (!free.Contains(pooled))
            {
                free.Add(pooled);
            }
        }
    }
}
