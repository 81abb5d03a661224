/*
 * Data component naming a module's prefab and its materials for static batching.
 */
using FullSerializer;
using UnityEngine;

namespace Crossing.Levels.Generators
{
    public class CityLevelModule : MonoBehaviour
    {
        [Header("Build")]
        public GameObject Prefab;
        public Material[] StaticBatchingMaterials;
    }
}
