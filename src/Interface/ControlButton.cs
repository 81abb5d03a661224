/*
 * Turns presses on on-screen buttons into static flags for gas, brake, handbrake, steering and
 * fire that other code can read. Each button adds pointer enter, exit, down and up entries to an
 * EventTrigger. The down and up listeners are attached only while the pointer is over the button,
 * and leaving the button releases it. All instances share the flags, and Reset clears them all.
 */
using cydarel.Interface.Buttons;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Crossing.Interface
{
    public class ControlButton : ButtonAction
    {

        public ControlType Control;

        /// <summary>
        /// Shared by all ControlButton instances; set on press and cleared on release of a button
        /// whose Control matches.
        /// </summary>
        public static bool Gas;
        public static bool Brake;
        public static bool Handbrake;
        public static bool SteeringLeft;
        public static bool SteeringRight;
        public static bool Fire;

        private EventTrigger.Entry enterEntry;
        private EventTrigger.Entry exitEntry;
        private EventTrigger.Entry downEntry;
        private EventTrigger.Entry upEntry;
        private EventTrigger trigger;

        public enum ControlType
        {
            Gas,
            Brake,
            Handbrake,
            SteeringLeft,
            SteeringRight,
            Fire
        }

        public static void Reset()
        {
            Gas = false;
            Brake = false;
            Handbrake = false;
            SteeringLeft = false;
            SteeringRight = false;
            Fire = false;
        }

        /// <summary>
        /// Uses the existing EventTrigger or adds one. Enter and exit get their handlers at once,
        /// while the down and up entries start with no listeners; OnEnter and OnExit add and remove
        /// them.
        /// </summary>
        public void Initialize()
        {
            trigger = GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = gameObject.AddComponent<EventTrigger>();
            }

            enterEntry = new EventTrigger.Entry();
            enterEntry.callback.RemoveAllListeners();
            enterEntry.eventID = EventTriggerType.PointerEnter;
            enterEntry.callback.AddListener(OnEnter);
            trigger.triggers.Add(enterEntry);

            exitEntry = new EventTrigger.Entry();
            exitEntry.callback.RemoveAllListeners();
            exitEntry.eventID = EventTriggerType.PointerExit;
            exitEntry.callback.AddListener(OnExit);
            trigger.triggers.Add(exitEntry);

            downEntry = new EventTrigger.Entry();
            downEntry.callback.RemoveAllListeners();
            downEntry.eventID = EventTriggerType.PointerDown;
            trigger.triggers.Add(downEntry);

            upEntry = new EventTrigger.Entry();
            upEntry.callback.RemoveAllListeners();
            upEntry.eventID = EventTriggerType.PointerUp;
            trigger.triggers.Add(upEntry);
        }

        protected override void Awake()
        {
            base.Awake();
            Initialize();
        }

        /// <summary>
        /// Left empty, since this control acts through press and release rather than click.
        /// </summary>
        protected override void OnClick()
        {
        }

        private void OnEnter(BaseEventData data)
        {
            downEntry.callback.AddListener(OnDown);
            upEntry.callback.AddListener(OnUp);
        }

        /// <summary>
        /// Calling OnUp with null on exit clears the flag, so dragging a finger off the button
        /// stops the control even without a pointer up on it.
        /// </summary>
        private void OnExit(BaseEventData data)
        {
            downEntry.callback.RemoveListener(OnDown);
            upEntry.callback.RemoveListener(OnUp);

            OnUp(null);
        }

        private void OnDown(BaseEventData data)
        {
            // A press on a non-interactable button sets nothing.
            if (!Button.interactable)
            {
                return;
            }

            if (Control == ControlType.Gas)
            {
                Gas = true;
            }
            if (Control == ControlType.Brake)
            {
                Brake = true;
            }
            if (Control == ControlType.Handbrake)
            {
                Handbrake = true;
            }
            if (Control == ControlType.SteeringLeft)
            {
                SteeringLeft = true;
            }
            if (Control == ControlType.SteeringRight)
            {
                SteeringRight = true;
            }
            if (Control == ControlType.Fire)
            {
                Fire = true;
            }
        }

        private void OnUp(BaseEventData data)
        {
            // A release always clears the flag, even of a button disabled while held.
            if (Control == ControlType.Gas)
            {
                Gas = false;
            }
            if (Control == ControlType.Brake)
            {
                Brake = false;
            }
            if (Control == ControlType.Handbrake)
            {
                Handbrake = false;
            }
            if (Control == ControlType.SteeringLeft)
            {
                SteeringLeft = false;
            }
            if (Control == ControlType.SteeringRight)
            {
                SteeringRight = false;
            }
            if (Control == ControlType.Fire)
            {
                Fire = false;
            }
        }

    }

}
