/*
 * Per-module data read by the infinite generator. EndMarker is where the next module attaches, and
 * Index is the spawn sequence number the generator assigns. In each pair of next-module lists, the
 * reference list's count switches the filter on and the name list does the matching.
 */
using Crossing.Utility.Pools;
using FullInspector;
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Levels.Generators
{
    public class InfiniteLevelModule : MonoBehaviour
    {
        [Header("Setup")]
        public GameObject Prefab;
        public Transform EndMarker;

        [Header("Build")]
        public Material[] StaticBatchingMaterials;

        [Header("Debug")]
        public int Index;

        public List<InfiniteLevelModule> AllowedNextModules = new List<InfiniteLevelModule>();

        public List<string> AllowedNextModuleNames = new List<string>();

        public List<InfiniteLevelModule> ExcludedNextModules = new List<InfiniteLevelModule>();

        public List<string> ExcludedNextModuleNames = new List<string>();
    }
}
