/*
 * A goal completed when the player car touches its trigger and failed once the player has entered
 * a later module.
 */
using Crossing.Levels.Generators;
using Crossing.Levels.Traffic;
using FullInspector;
using FullSerializer;
using UnityEngine;

namespace Crossing.Levels.Goals
{
    public class PassGoal : Goal
    {
        private InfiniteLevelModule module;

        protected override void Start()
        {
            // Replaces the base Start entirely, so only the module is looked up here;
            // registration, timer setup and title text do not run.
            this.module = GetComponentInParent<InfiniteLevelModule>();
        }

        public override void Check()
        {
            if (module.Index < InfiniteLevelGenerator.InfiniteInstance.PlayerModuleIndex)
            {
                Fail();
            }
        }

        private void OnTriggerEnter(Collider collider)
        {
            PlayerCar playerCar = collider.GetComponentInParent<PlayerCar>();
            if (playerCar)
            {
                Complete();
            }
        }
    }
}
