using System;
using Crossing.Interface;
using Crossing.Levels.Traffic.Abilities;
using FullInspector;
using UnityEngine;
using Vehicles;

namespace Crossing.Levels.Traffic
{
	/// <summary>
	/// The player's car: drives from the keys and the touch controls while the game screen is up, fires its
	/// abilities, and ends the run once it has exploded.
	/// </summary>
	public class PlayerCar : Car
	{
		public static PlayerCar Instance;

		[InspectorCategory("Setup")]
		public string Name;
		[InspectorCategory("Setup")]
		public string Description;

		[NonSerialized]
		public CarController CarController;
		[NonSerialized]
		public LevelZoneRegisty Zones;

		private Ability[] abilities;

		protected override void Awake()
		{
			base.Awake();

			Instance = this;
			CarController = GetComponentInChildren<CarController>();
			Zones = GetComponentInChildren<LevelZoneRegisty>();
			abilities = GetComponentsInChildren<Ability>();
		}

		private void Update()
		{
			// No input outside the game screen or once exploded.
			bool drive = !Exploded && GameMenu.Instance && GameMenu.Instance.CurrentScreen is GameScreen;

			bool gas = drive && (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow) || ControlButton.Gas);
			bool brake = drive && (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow) || ControlButton.Brake);
			bool left = drive && (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) || ControlButton.SteeringLeft);
			bool right = drive && (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow) || ControlButton.SteeringRight);

			CarController.throttle = gas ? 1f : 0f;
			CarController.brake = brake ? 1f : 0f;
			CarController.steer = (right ? 1f : 0f) - (left ? 1f : 0f);
			CarController.handbrake = drive && (Input.GetKey(KeyCode.LeftShift) || ControlButton.Handbrake);

			if (drive && (Input.GetKeyDown(KeyCode.Space) || ControlButton.Fire))
			{
				foreach (var ability in abilities)
				{
					ability.Activate();
				}
			}

			// GameMenu acts on this once per run.
			if (Exploded && GameMenu.Instance)
			{
				GameMenu.Instance.GameOver("exploded");
			}
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
