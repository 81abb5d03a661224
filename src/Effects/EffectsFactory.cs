/*
 * Creates visual effects and explosion damage. Awake stores the object in Instance, and the static
 * spawners read their prefab from it. With no instance or no prefab, Spawn returns null without
 * instantiating, so callers get null rather than an error. The named spawners and SpawnRandom pass
 * EffectLifetime, so their copies are destroyed after 5 seconds.
 */
using System.Collections.Generic;
using Crossing.Levels.Traffic;
using FullInspector;
using UnityEngine;

namespace Crossing.Effects
{
    /// <summary>
    /// Spawns effect prefabs and explosions that push bodies and damage cars.
    /// </summary>
    public class EffectsFactory : BaseBehavior
    {
        public static EffectsFactory Instance;

        [InspectorCategory("Setup")]
        public GameObject HitPrefab;
        [InspectorCategory("Setup")]
        public GameObject PickupCoinPrefab;
        [InspectorCategory("Setup")]
        public GameObject MuzzleFlashPrefab;
        [InspectorCategory("Setup")]
        public GameObject ExplosionPrefab;

        /// <summary>
        /// Seconds before a short effect is removed.
        /// </summary>
        private const float EffectLifetime = 5f;

        protected override void Awake()
        {
            base.Awake();

            Instance = this;
        }

        /// <summary>
        /// A copy of prefab, removed after lifetime seconds when lifetime is positive; null without
        /// a prefab.
        /// </summary>
        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, float lifetime = 0f)
        {
            if (!prefab)
            {
                return null;
            }

            var effect = Instantiate(prefab, position, rotation);
            if (lifetime > 0f)
            {
                // This is a delayed destroy. A lifetime of 0 or below keeps the copy until
                // something else removes it.
                Destroy(effect, lifetime);
            }
            return effect;
        }

        public static GameObject SpawnRandom(GameObject[] prefabs, Vector3 position, Quaternion rotation)
        {
            if (prefabs == null || prefabs.Length == 0)
            {
                return null;
            }
            // The int overload of Random.Range excludes its maximum, so any index from 0 to Length
            // - 1 can be chosen.
            return Spawn(prefabs[Random.Range(0, prefabs.Length)], position, rotation, EffectLifetime);
        }

        public static GameObject SpawnHit(Vector3 position, Quaternion rotation)
        {
            return Spawn(Instance ? Instance.HitPrefab : null, position, rotation, EffectLifetime);
        }

        public static GameObject SpawnPickupCoin(Vector3 position, Quaternion rotation)
        {
            return Spawn(Instance ? Instance.PickupCoinPrefab : null, position, rotation, EffectLifetime);
        }

        public static GameObject SpawnMuzzleFlash(Vector3 position, Quaternion rotation)
        {
            return Spawn(Instance ? Instance.MuzzleFlashPrefab : null, position, rotation, EffectLifetime);
        }

        /// <summary>
        /// Pushes each body in the radius once and damages each car once, less with distance.
        /// </summary>
        public static void Explosion(Vector3 position, float radius, float force, float damage, LayerMask layers)
        {
            var bodies = new HashSet<Rigidbody>();
            var cars = new HashSet<Car>();
            foreach (var collider in Physics.OverlapSphere(position, radius, layers))
            {
                var body = collider.attachedRigidbody;
                // HashSet.Add returns false for a body already seen, so a body with several
                // colliders is pushed only once.
                if (body && bodies.Add(body))
                {
                    body.AddExplosionForce(force, position, radius);
                }

                var car = collider.GetComponentInParent<Car>();
                if (car && cars.Add(car))
                {
                    // Falloff uses the car's transform, not the collider that was hit. With radius
                    // 10 and distance 4, the car takes damage * (1 - 0.4), which is 60 percent. At
                    // or past the radius, Clamp01 gives 0.
                    car.Damage(damage * Mathf.Clamp01(1f - Vector3.Distance(position, car.transform.position) / radius));
                }
            }

            // The explosion effect spawns whether or not anything was hit.
            Spawn(Instance ? Instance.ExplosionPrefab : null, position, Quaternion.identity, EffectLifetime);
        }
    }
}
