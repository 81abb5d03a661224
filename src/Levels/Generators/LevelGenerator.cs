/*
 * Base for level generators: a static Instance that subclasses assign in Awake, plus the parent
 * transforms for modules, traffic cars and police cars.
 */
using Crossing.Levels.Goals;
using FullInspector;
using FullSerializer;
using cydarel.Utilities;
using UnityEngine;

namespace Crossing.Levels.Generators
{
    public class LevelGenerator : BaseBehavior
    {
        public static LevelGenerator Instance;

        [InspectorCategory("Setup")]
        public Transform ModuleParent;

        [InspectorCategory("Setup")]
        public Transform TrafficParent;

        [InspectorCategory("Setup")]
        public Transform PoliceParent;
    }
}
