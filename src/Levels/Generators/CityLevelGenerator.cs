/*
 * Registers itself as both the city generator and the shared generator instance, falls back to its
 * own transform as the module parent, and clears any modules already placed under that parent.
 */
using FullInspector;
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Levels.Generators
{
    public class CityLevelGenerator : LevelGenerator
    {
        public static CityLevelGenerator CityInstance;

        [InspectorCategory("Setup")]
        public List<CityLevelModule> Modules = new List<CityLevelModule>();

        protected override void Awake()
        {
            base.Awake();

            CityInstance = this;
            Instance = this;

            if (!ModuleParent)
            {
                ModuleParent = transform;
            }

            // Destroy is deferred to the end of the frame, so childCount stays fixed while the
            // loop walks the children by index.
            for (int i = 0; i < ModuleParent.childCount; i++)
            {
                Destroy(ModuleParent.GetChild(i).gameObject);
            }
        }

        private void OnDestroy()
        {
            if (CityInstance == this)
            {
                CityInstance = null;
            }
        }
    }
}
