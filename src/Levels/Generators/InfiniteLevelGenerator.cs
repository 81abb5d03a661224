/*
 * Builds an endless track from pooled module prefabs placed end to end, and removes modules the
 * player has left behind. In each LateUpdate it seeds one intro module when the module parent has
 * no active children. Otherwise it spawns regular modules until the head is SpawnAhead past the
 * player's module, then despawns from the front until the tail is DespawnModulesBehind back. Each
 * spawned module's zone reports player entry, which pushes PlayerModuleIndex forward and drives
 * both loops.
 */
using ArabicSupport;
using Crossing.Effects;
using Crossing.Levels.Goals;
using Crossing.Levels.Traffic;
using Crossing.Utility.Pools;
using FullInspector;
using FullSerializer;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Crossing.Levels.Generators
{
    public class InfiniteLevelGenerator : LevelGenerator
    {
        public static InfiniteLevelGenerator InfiniteInstance;

        [InspectorCategory("Setup")]
        public List<InfiniteLevelModule> IntroModules = new List<InfiniteLevelModule>();

        [InspectorCategory("Setup")]
        public List<InfiniteLevelModule> Modules = new List<InfiniteLevelModule>();

        [InspectorCategory("Setup")]
        public int SpawnAhead;

        [InspectorCategory("Setup")]
        public int DespawnModulesBehind;

        [InspectorCategory("Setup")]
        public int DespawnZonesBehind;

        [InspectorCategory("Debug")]
        public List<InfiniteLevelModule> SpawnedModules = new List<InfiniteLevelModule>();

        /// <summary>
        /// Highest module Index whose zone the player has entered; goals compare their own module
        /// index against it.
        /// </summary>
        public int PlayerModuleIndex;

        /// <summary>
        /// Index for the next spawned module, equal to the number of modules spawned so far.
        /// </summary>
        private int spawnedModuleHead;
        /// <summary>
        /// Number of modules removed from the front, so SpawnedModules[0].Index equals this value
        /// and the list runs in Index order.
        /// </summary>
        private int spawnedModulesTail;
        private int patternStep;

        protected override void Awake()
        {
            base.Awake();

            Instance = this;
            InfiniteInstance = this;

            if (!ModuleParent)
            {
                ModuleParent = transform;
            }

            // delete previously spawned
            for (int i = 0; i < ModuleParent.childCount; i++)
            {
                Destroy(ModuleParent.GetChild(i).gameObject);
            }
        }

        private void Start()
        {

        }

        private void LateUpdate()
        {
            // spawn intro sequence if empty
            int moduleCount = 0;
            for (int i = 0; i < ModuleParent.childCount; i++)
            {
                moduleCount += (ModuleParent.GetChild(i).gameObject.activeInHierarchy ? 1 : 0);
            }
            // Only one intro module is placed per frame; the next frame sees an active child and
            // moves on to regular modules.
            if (moduleCount == 0)
            {
                Spawn(IntroModules);
                return;
            }

            // spawn more parts
            while (spawnedModuleHead < PlayerModuleIndex + SpawnAhead)
            {
                // Example: with SpawnAhead 3 and PlayerModuleIndex 0 after the intro module (index
                // 0), indices 1 and 2 are added in one frame; each spawn also disables zones
                // behind the player.
                Spawn(Modules);
                DespawnZone();
            }

            // despawn trailing parts
            while (spawnedModulesTail < PlayerModuleIndex - DespawnModulesBehind)
            {
                // Example: with the player in module 5 and DespawnModulesBehind 2, modules 0 to 2
                // are removed, leaving the tail counter at 3.
                Despawn();
            }
        }

        private void Spawn(IEnumerable<InfiniteLevelModule> modules)
        {
            InfiniteLevelModule lastSpawnedModule = null;
            // lastSpawnedModule stays null for the first module, which skips both filters below.
            if (SpawnedModules.Count > 0)
            {
                lastSpawnedModule = SpawnedModules.Last();
            }

            // Make a copy of the list we can modify
            List<InfiniteLevelModule> availableModules = new List<InfiniteLevelModule>(modules);
            // A non-empty AllowedNextModules turns on a whitelist, but candidates are matched by
            // gameObject name against AllowedNextModuleNames; exclusion works the same way. If the
            // filters leave no candidates, the random pick below indexes an empty list and throws.
            if (lastSpawnedModule && lastSpawnedModule.AllowedNextModules != null && lastSpawnedModule.AllowedNextModules.Count > 0)
            {
                availableModules = availableModules.FindAll(m => lastSpawnedModule.AllowedNextModuleNames.Contains(m.gameObject.name));
            }
            if (lastSpawnedModule && lastSpawnedModule.ExcludedNextModules != null && lastSpawnedModule.ExcludedNextModules.Count > 0)
            {
                availableModules.RemoveAll(m => lastSpawnedModule.ExcludedNextModuleNames.Contains(m.gameObject.name));
            }

            // Determine position
            Vector3 position = Vector3.zero;
            Quaternion rotation = Quaternion.LookRotation(Vector3.forward);
            // The first module sits at the origin facing forward; each later one starts at the
            // previous module's EndMarker pose.
            if (SpawnedModules.Count > 0)
            {
                position = lastSpawnedModule.EndMarker.position;
                rotation = lastSpawnedModule.EndMarker.rotation;
            }

            // Spawn new module
            InfiniteLevelModule prefab = availableModules[UnityEngine.Random.Range(0, availableModules.Count)];

            // Determine wanted position
            Vector3 inputPosition = Vector3.zero;
            Quaternion inputRotation = Quaternion.identity;

            // With a zero input offset and an identity input rotation, the target pose equals the
            // end marker pose.
            Vector3 targetPosition = position - inputPosition;
            Quaternion targetRotationInverse = Quaternion.Inverse(inputRotation);
            Quaternion targetRotation = rotation * targetRotationInverse;

            // Save current prefab transform
            Vector3 modulePosition = prefab.transform.position;
            Quaternion moduleRotation = prefab.transform.rotation;

            GameObject spawnedModule = InfiniteModulePoolManager.Instance.Spawn(prefab, targetPosition, targetRotation);
            spawnedModule.name = prefab.name;
            // Reparenting keeps the world pose, and the children of the module parent are what
            // LateUpdate counts to detect an empty level.
            spawnedModule.transform.SetParent(ModuleParent, true);

            // Restore original position
            prefab.transform.position = modulePosition;
            // Puts the prefab's own transform back as saved, undoing any change the pool call made
            // to it.
            prefab.transform.rotation = moduleRotation;

            InfiniteLevelModule module = spawnedModule.GetComponentInChildren<InfiniteLevelModule>();
            module.Prefab = prefab.gameObject;
            SpawnedModules.Add(module);

            LevelZone zone = module.GetComponentInChildren<LevelZone>();
            module.Index = spawnedModuleHead;
            // DespawnZone disables zones on modules behind the player, so the new module's zone is
            // switched on explicitly.
            zone.enabled = true;

            PooledObjectPlaceholder[] pooledObjects = module.GetComponentsInChildren<PooledObjectPlaceholder>();
            foreach (PooledObjectPlaceholder p in pooledObjects)
            {
                p.ResetState();
            }
            if (TrafficParent)
            {
                // Moving cars go under TrafficParent with their world pose kept, so they no longer
                // follow the module's active state.
                TrafficCar[] cars = module.GetComponentsInChildren<TrafficCar>();
                foreach(TrafficCar car in cars)
                {
                    // Parked cars don't need a parent, since their current parent will go inactive and therefore the car will go inactive aswell
                    if (!(car is ParkedCar))
                    {
                        car.transform.SetParent(TrafficParent, true);
                    }
                }

                TrafficSpawner[] spawners = module.GetComponentsInChildren<TrafficSpawner>();
                foreach (TrafficSpawner spawner in spawners)
                {
                    spawner.Parent = TrafficParent;
                }
            }

            if (PoliceParent)
            {
                PoliceCar[] cars = module.GetComponentsInChildren<PoliceCar>();
                foreach (PoliceCar car in cars)
                {
                    car.transform.SetParent(PoliceParent, true);
                }

                PoliceSpawner[] spawners = module.GetComponentsInChildren<PoliceSpawner>();
                foreach (PoliceSpawner spawner in spawners)
                {
                    spawner.Parent = PoliceParent;
                }
            }

            int currentModuleIndex = module.Index;
            // The lambda captures a per-call copy of the index, and Mathf.Max stops
            // PlayerModuleIndex from going back: at 4, re-entering zone 3 leaves it at 4.
            zone.OnPlayerEnter.AddListener(() => PlayerModuleIndex = Mathf.Max(PlayerModuleIndex, currentModuleIndex));
            
            spawnedModuleHead++;
        }

        private void Despawn()
        {
            if (SpawnedModules.Count <= 0)
            {
                return;
            }

            InfiniteLevelModule module = SpawnedModules[0];
            SpawnedModules.RemoveAt(0);
            InfiniteModulePoolManager.Instance.Despawn(module);
            spawnedModulesTail++;
        }

        private void DespawnZone()
        {
            // get module for level index
            int index = SpawnedModules.FindIndex(m => m.Index == PlayerModuleIndex);
            // Returns when the player's module is not listed (FindIndex gives -1) or has too few
            // modules before it.
            if (index <= DespawnZonesBehind)
            {
                return;
            }

            // Example: with DespawnZonesBehind 1 and the player at list position 3, the target is
            // position 1, leaving one module with live zones between it and the player.
            int targetModuleIndex = index - DespawnZonesBehind - 1;
            InfiniteLevelModule module = SpawnedModules[targetModuleIndex];
            LevelZone[] zones = module.GetComponentsInChildren<LevelZone>();
            
            foreach (LevelZone z in zones)
            {
                z.enabled = false;
            }
        }

        private void OnDestroy()
        {
            // Clears the static only if no newer generator has replaced it; the base Instance is
            // left as it is.
            if (InfiniteInstance == this)
            {
                InfiniteInstance = null;
            }
        }
    }
}
