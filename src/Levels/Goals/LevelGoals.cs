/*
 * Tracks live goals and spawn points. Each frame it makes the goal nearest the player car the
 * ActiveGoal. It then gives every registered spawn point one chance to create a goal and removes
 * that point's GoalSpawn component. Goals register themselves through AddGoal, and their complete
 * and fail events are forwarded.
 */
using FullInspector;
using System.Collections.Generic;
using UnityEngine;
using cydarel.Utilities;
using Crossing.Levels.Traffic;

namespace Crossing.Levels.Goals
{
    public class LevelGoals : BaseBehavior
    {
        public static LevelGoals Instance;

        public Goal ActiveGoal;

        public SafeEvent<Goal> OnGoalComplete = new SafeEvent<Goal>();
        public SafeEvent<Goal> OnGoalFail = new SafeEvent<Goal>();

        public List<Goal> Goals = new List<Goal>();
        public List<GoalSpawn> Spawns = new List<GoalSpawn>();

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        private void Update()
        {
            // Determine active goal
            if (PlayerCar.Instance)
            {
                float smallestDistanceSqr = float.MaxValue;
                // Destroyed goals compare as null in Unity and are dropped before distances are
                // measured; with no goals left, ActiveGoal keeps its previous value.
                Goals.RemoveAll(g => !g);
                foreach(Goal goal in Goals)
                {
                    float distanceSqr = (goal.transform.position - PlayerCar.Instance.transform.position).sqrMagnitude;
                    if (distanceSqr < smallestDistanceSqr)
                    {
                        ActiveGoal = goal;
                        smallestDistanceSqr = distanceSqr;
                    }
                }
            }
            
            // Spawn Cleanup
            Spawns.ForEach(s => Destroy(s));
            // Destroy is deferred, so each spawn point still gets its roll this frame; its
            // OnDestroy later removes it from Spawns.
            Spawns.ForEach(s => { if (Random.value < GetChanceToSpawn()) s.Spawn(); });
        }

        private float GetChanceToSpawn()
        {
            // Example: 0 goals give 0.5, 1 gives 0.3, 2 gives 0.1, and 3 or more clamp to 0; new
            // goals register in their own Start, so the count is fixed during one frame's rolls.
            return Mathf.Clamp01(0.5f - 0.2f * Goals.Count);
        }

        private void GoalCompleted(Goal goal)
        {
            OnGoalComplete.Invoke(goal);
        }

        private void GoalFailed(Goal goal)
        {
            OnGoalFail.Invoke(goal);
        }

        public void AddGoal(Goal goal)
        {
            Goals.Add(goal);
            goal.OnCompleted.AddListener(GoalCompleted);
            goal.OnFail.AddListener(GoalFailed);
        }

        public void RemoveGoal(Goal goal)
        {
            Goals.Remove(goal);
            goal.OnCompleted.RemoveListener(GoalCompleted);
            goal.OnFail.RemoveListener(GoalFailed);
        }

        private void OnDestroy()
        {
            Instance = null;
        }
    }
}
