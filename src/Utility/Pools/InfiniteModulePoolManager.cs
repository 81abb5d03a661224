/*
 * Recycles level modules per prefab. Despawn deactivates a module and files it under its Prefab.
 * Spawn reactivates the most recently filed copy at the new pose, or else instantiates one.
 */
using System.Collections.Generic;
using Crossing.Levels.Generators;
using FullInspector;
using UnityEngine;

namespace Crossing.Utility.Pools
{
    /// <summary>
    /// Pools level modules per prefab: Despawn deactivates a module, Spawn reuses one or
    /// instantiates.
    /// </summary>
    public class InfiniteModulePoolManager : BaseBehavior
    {
        public static InfiniteModulePoolManager Instance;

        /// <summary>
        /// Keyed by prefab GameObject. Spawn looks up prefab.gameObject while Despawn files under
        /// module.Prefab, so a copy is reused only when both are the same object.
        /// </summary>
        private readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public GameObject Spawn(InfiniteLevelModule prefab, Vector3 position, Quaternion rotation)
        {
            List<GameObject> pool;
            if (pools.TryGetValue(prefab.gameObject, out pool))
            {
                // Copies destroyed while pooled compare equal to null in Unity, so they are
                // dropped here and never handed out.
                pool.RemoveAll(o => !o);
                if (pool.Count > 0)
                {
                    // The copy is taken from the end, so the last one despawned is the first
                    // reused.
                    GameObject pooled = pool[pool.Count - 1];
                    pool.RemoveAt(pool.Count - 1);
                    pooled.transform.position = position;
                    pooled.transform.rotation = rotation;
                    pooled.SetActive(true);
                    return pooled;
                }
            }

            // A fresh copy joins no pool until Despawn files it.
            return Instantiate(prefab.gameObject, position, rotation);
        }

        public void Despawn(InfiniteLevelModule module)
        {
            module.gameObject.SetActive(false);

            List<GameObject> pool;
            if (!pools.TryGetValue(module.Prefab, out pool))
            {
                pool = new List<GameObject>();
                pools[module.Prefab] = pool;
            }
            pool.Add(module.gameObject);
        }
    }
}
