/*
 * Holds the current phase of the run, starting at Menu, and lets listeners react to phase changes
 * through two events.
 */
using cydarel.Utilities;
using FullInspector;

namespace Crossing.Levels
{
    /// <summary>
    /// Holds the level's current State; a change raises OnExit(old) and then OnEnter(new).
    /// </summary>
    public class StateManager : BaseBehavior
    {
        public static StateManager Instance;

        public SafeEvent<State> OnEnter = new SafeEvent<State>();
        public SafeEvent<State> OnExit = new SafeEvent<State>();

        private State state = State.Menu;

        public State State
        {
            get { return state; }
            set
            {
                // Assigning the current state again raises no events.
                if (value == state)
                {
                    return;
                }

                State old = state;
                // The field changes before either event fires, so a listener that reads State sees
                // the new value, even inside OnExit.
                state = value;
                OnExit.Invoke(old);
                OnEnter.Invoke(value);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }
    }
}
