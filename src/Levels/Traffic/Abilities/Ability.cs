/*
 * Base for car abilities on a cooldown. Update counts Timer down each frame and marks the ability
 * available at zero, and Activate runs the subclass's Power and then restarts the cooldown. Timer
 * starts at Cooldown, so an ability is not ready at spawn unless Cooldown is zero.
 */
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Traffic.Abilities
{
	public abstract class Ability : BaseBehavior
	{
		protected Car Car;
		
		[InspectorCategory("Setup")]
		public float Cooldown;

		[InspectorCategory("Debug")]
		public bool Available;

		[InspectorCategory("Debug")]
		public float Timer;

		protected override void Awake()
		{
			base.Awake();

			Car = this.GetComponent<Car>();

			Timer = Cooldown;
		}

		protected virtual void Start () 
		{
			
		}
	
		// Update is called once per frame
		public virtual void Update () 
		{
			// Available becomes true once Timer reaches zero.
			if (Timer > 0f)
			{
				Available = false;

				Timer -= Time.deltaTime;
			}

			if (Timer <= 0f)
			{
				Available = true;
			}
		}

		public abstract void Power();

		public void Activate()
		{
			// Ignored while on cooldown or after the car has exploded.
			if (!Available || Car.Exploded)
			{
				return;
			}

			Available = false;
			Timer = Cooldown;

			Power();
		}

		protected virtual void OnDestroy()
		{

		}
	}
}
