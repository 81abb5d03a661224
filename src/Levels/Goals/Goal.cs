/*
 * Base for objectives placed in level modules. Start arms or disables the level timer, registers
 * with LevelGoals, records the enclosing module's Index and may show a title text; Update then
 * calls Check every frame until the goal completes. Complete and Fail together run at most once:
 * each raises its event and destroys the goal's object, and OnDestroy then unregisters the goal.
 */
using Crossing.AudioSystem;
using Crossing.Effects;
using Crossing.Interface;
using Crossing.Levels.Generators;
using Crossing.Levels.Traffic;
using FullInspector;
using FullSerializer;
using cydarel.Utilities;
using System;
using UnityEngine;

namespace Crossing.Levels.Goals
{
    public abstract class Goal : MonoBehaviour
    {
        [Header("Setup")]
        public string Name;
        public string Text;

        public bool Timed;
        public int MinTimeToComplete;
        public int MaxTimeToComplete;

        public GameObject CompletedEffectPrefab;
        public Vector3 CompletedEffectOffset;

        [Header("Dialog")]
        public string TitleLine;

        [Header("Score")]
        public int Score;
        public string ScoreText;
        public int Coins;

        [Header("Debug")]
        public bool Completed;
        public bool Failed;

        /// <summary>
        /// Stays 0 when the goal is not inside an InfiniteLevelModule.
        /// </summary>
        protected int moduleIndex;

        public SafeEvent<Goal> OnCompleted = new SafeEvent<Goal>();
        public SafeEvent<Goal> OnFail = new SafeEvent<Goal>();

        protected GoalTextEffect goalText;

        protected virtual void Start()
        {
            if (LevelTimer.Instance)
            {
                if (Timed)
                {
                    // Integer Random.Range excludes the maximum: Min 20 and Max 30 give 20 to 29,
                    // and equal values give that value.
                    int time = UnityEngine.Random.Range(this.MinTimeToComplete, this.MaxTimeToComplete);
                    LevelTimer.Instance.SetTime(time);
                    LevelTimer.Instance.Enabled = true;
                }
                else
                {
                    LevelTimer.Instance.Enabled = false;
                }
            }

            // register
            if (LevelGoals.Instance)
            {
                LevelGoals.Instance.AddGoal(this);
            }

            // find module index
            InfiniteLevelModule module = GetComponentInParent<InfiniteLevelModule>();
            if (module)
            {
                moduleIndex = module.Index;
            }

            if (TitleLine.Length > 0)
            {
                // Only goals with a non-empty TitleLine get a floating text.
                goalText = EffectInterface.Instance.GoalText(transform, TitleLine);
            }
        }

        protected void Update()
        {
            if (!Completed)
            {
                Check();
            }
        }

        public virtual void Check()
        {
            // The player has entered a later module than this goal's, so the goal was passed
            // without being done.
            if (InfiniteLevelGenerator.InfiniteInstance && InfiniteLevelGenerator.InfiniteInstance.PlayerModuleIndex > moduleIndex)
            {
                Fail();
            }
        }

        public void Complete()
        {
            // Either outcome locks out the other, so a goal that both fails and completes within
            // one Check counts only the first.
            if (Completed || Failed)
            {
                return;
            }
            Completed = true;
            
            // Update stats
            if (LevelStats.Instance)
            {
                LevelStats.Instance.AddGoalCompleted(this);
            }

            // Increment score
            ScoreEvent scoreEvent = new ScoreEvent(transform.position, Score, ScoreText, 0, string.Empty, null, 0.1f);
            LevelScore.Instance.AddTemp(scoreEvent);
            LevelScore.Instance.AddCoin(Coins);
            if (CompletedEffectPrefab)
            {
                EffectsFactory.Spawn(CompletedEffectPrefab, transform.position + CompletedEffectOffset, default(Quaternion), 5f);
            }

            // Listeners, including LevelGoals, hear of the completion before the object is
            // destroyed at the end of the frame.
            OnCompleted.Invoke(this);

            Destroy(gameObject);            
        }

        public void Fail()
        {
            if (Completed || Failed)
            {
                return;
            }
            Failed = true;
            
            OnFail.Invoke(this);

            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            // unregister
            if (LevelGoals.Instance)
            {
                LevelGoals.Instance.RemoveGoal(this);
            }
        }
    }
}
