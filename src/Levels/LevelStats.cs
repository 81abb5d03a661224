/*
 * Keeps three counters for the run, each raised by one per call; the goal or prop argument is
 * received but not read. The counts start at zero and this class never lowers them.
 */
using Crossing.Levels.Goals;
using Crossing.Levels.Props;
using FullInspector;

namespace Crossing.Levels
{
    /// <summary>
    /// Counts of the run's completed goals and damaged and broken props.
    /// </summary>
    public class LevelStats : BaseBehavior
    {
        /// <summary>
        /// Set in Awake, so it refers to the most recently woken instance.
        /// </summary>
        public static LevelStats Instance;

        [InspectorCategory("Debug")]
        public int GoalsCompleted;

        [InspectorCategory("Debug")]
        public int PropsDamaged;

        [InspectorCategory("Debug")]
        public int PropsBroken;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public void AddGoalCompleted(Goal goal)
        {
            GoalsCompleted++;
        }

        public void AddPropsDamaged(Prop prop)
        {
            PropsDamaged++;
        }

        public void AddPropsBroken(Prop prop)
        {
            PropsBroken++;
        }
    }
}
