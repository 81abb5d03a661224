/*
 * A goal tied to a pedestrian child: once that pedestrian is dead, the goal completes with a coin
 * if the player car is intact, and fails otherwise.
 */
using Crossing.AudioSystem;
using Crossing.Effects;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;
using FullInspector;
using System;
using UnityEngine;
using FullSerializer;

namespace Crossing.Levels.Goals
{
    public class PedestrianGoal : Goal
    {
        Pedestrian pedestrian;
        
        protected override void Start()
        {
            base.Start();

            pedestrian = GetComponentInChildren<Pedestrian>();
            // Reparented beside the goal so the pedestrian survives when Complete or Fail destroys
            // the goal's object.
            pedestrian.transform.parent = transform.parent;
        }

        public override void Check()
        {
            base.Check();

            if (pedestrian.Dead)
            {
                if (PlayerCar.Instance && !PlayerCar.Instance.Exploded && !(PlayerCar.Instance.Exploding))
                {
                    EffectsFactory.SpawnPickupCoin(pedestrian.Head.position, default(Quaternion));
                    LevelScore.Instance.AddCoin(Coins);

                    float distSqr = Vector3.SqrMagnitude(PlayerCar.Instance.transform.position - transform.position);
                    // 25 is 5 squared, so the time effect applies only within 5 units of the goal.
                    if (distSqr < 25f)
                    {
                        TimeManager.Instance.Set(0.2f, UnityEngine.Random.Range(4f, 5f));
                    }
                    
                    Complete();
                }
                else
                {
                    Fail();
                }
            }
        }
    }
}
