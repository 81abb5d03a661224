/*
 * Settings screen whose buttons each change one value in Settings.Values and whose labels are
 * rewritten every frame from those values. Initialize finds each assigned button's child Text and
 * adds a click handler that cycles or toggles its value; the image-effect toggles also ask the
 * camera to rebuild its effects, and the shadow button applies the new quality level at once.
 * StateUpdate formats each label with its setup pattern, and the back button saves the settings
 * before going back.
 */
using System;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;
using cydarel.Interface;

namespace Crossing.Interface {
	public class SettingsScreen : BaseMenuScreen {
		
		#region Inspector
		
		[InspectorCategory("Hierarchy")]
		public Button BackButton;

		/// <summary>
		/// Patterns passed to string.Format with one argument: the upper-case value name for input
		/// type and quality, ON or OFF for the toggles.
		/// </summary>
		[InspectorCategory("Setup")]
		public string InputTypeButtonFormat;

		[InspectorCategory("Setup")]
		public string EveryplayButtonFormat;

		[InspectorCategory("Setup")]
		public string AntialiasingButtonFormat;

		[InspectorCategory("Setup")]
		public string AmbientOcclusionButtonFormat;

		[InspectorCategory("Setup")]
		public string DepthOfFieldButtonFormat;

		[InspectorCategory("Setup")]
		public string TonemappingButtonFormat;

		[InspectorCategory("Setup")]
		public string MotionBlurButtonFormat;

		[InspectorCategory("Setup")]
		public string ShadowQualityFormat;
		
		[InspectorCategory("Hierarchy")]
		public Button InputTypeButton;
		
		/// <summary>
		/// Button labels found in Initialize; each stays null when its button is unassigned, and
		/// StateUpdate skips null labels.
		/// </summary>
		private Text inputTypeButtonText;
			
		[InspectorCategory("Hierarchy")]
		public Button EveryplayButton;
		
		private Text everyplayButtonText;
		
		[InspectorCategory("Hierarchy")]
		public Button ShadowQualityButton;
		
		private Text shadowQualityText;
		
		[InspectorCategory("Hierarchy")]
		public Button AntialiasingButton;

		private Text antialiasingButtonText;

		[InspectorCategory("Hierarchy")]
		public Button AmbientOcclusionButton;

		private Text ambientOcclusionButtonText;

		[InspectorCategory("Hierarchy")]
		public Button DepthOfFieldButton;

		private Text depthOfFieldButtonText;

		[InspectorCategory("Hierarchy")]
		public Button TonemappingButton;

		private Text tonemappingButtonText;

		[InspectorCategory("Hierarchy")]
		public Button MotionBlurButton;

		private Text motionBlurButtonText;

		#endregion
		
		#region Menu

		public override void Initialize(Menu menu) {
			base.Initialize(menu);

			// Back Button
			if (BackButton) {
				// Click handlers only change Settings.Values; this button saves them before the
				// menu goes back.
				BackButton.onClick.AddListener(() => {
					Settings.Save();
					Menu.Back();
				});
			}
			
			// Input Button
			if (InputTypeButton) {
				inputTypeButtonText = InputTypeButton.GetComponentInChildren<Text>();

				InputTypeButton.onClick.AddListener(() => {
					// Steps to the next input type and wraps: with three input types, index 2 goes
					// to 0. On mobile, landing on Mouse steps once more, so Mouse is skipped.
					int inputIndex = (int)Settings.Values.InputType;
					int inputTypeCount = Enum.GetNames(typeof(InputType)).Length;
				
					inputIndex = (inputIndex + 1) % inputTypeCount;
					
					// Don't allow mouse on mobile platforms.
					if (Application.isMobilePlatform == true && inputIndex == (int)InputType.Mouse) {
						inputIndex = (inputIndex + 1) % inputTypeCount;
					}
					Settings.Values.InputType = (InputType)inputIndex;
				});
			}
			
			// Everyplay Button
			if (EveryplayButton) {
				everyplayButtonText = EveryplayButton.GetComponentInChildren<Text>();

				EveryplayButton.onClick.AddListener(() => {
					Settings.Values.Everyplay = !Settings.Values.Everyplay;
				});
			}
			
			// ShadowQuality Button
			if (ShadowQualityButton) {
				shadowQualityText = ShadowQualityButton.GetComponentInChildren<Text>();

				ShadowQualityButton.onClick.AddListener(() => {
					// Cycles through Unity's quality levels: with six names, level 5 goes to 6,
					// which is out of range and wraps to 0. The level is applied with expensive
					// changes allowed.
					Settings.Values.ShadowQuality++;

					if (Settings.Values.ShadowQuality >= QualitySettings.names.Length) {
						Settings.Values.ShadowQuality = 0;
					}
					
					QualitySettings.SetQualityLevel(Settings.Values.ShadowQuality, true);
				});
			}

			// Antialiasing Button
			if (AntialiasingButton) {
				antialiasingButtonText = AntialiasingButton.GetComponentInChildren<Text>();

				// Each image-effect toggle is followed by ReinitializeImageEffects so the camera
				// rebuilds its effects after the flag flips.
				AntialiasingButton.onClick.AddListener(() => {
					Settings.Values.Antialiasing = !Settings.Values.Antialiasing;
					Cameras.CrossingCamera.Instance.ReinitializeImageEffects();
				});
			}
			
			// AmbientOcclusion Button
			if (AmbientOcclusionButton) {
				ambientOcclusionButtonText = AmbientOcclusionButton.GetComponentInChildren<Text>();

				AmbientOcclusionButton.onClick.AddListener(() => {
					Settings.Values.AmbientOcclusion = !Settings.Values.AmbientOcclusion;
					Cameras.CrossingCamera.Instance.ReinitializeImageEffects();
				});
			}
			
			// DepthOfField Button
			if (DepthOfFieldButton) {
				depthOfFieldButtonText = DepthOfFieldButton.GetComponentInChildren<Text>();

				DepthOfFieldButton.onClick.AddListener(() => {
					Settings.Values.DepthOfField = !Settings.Values.DepthOfField;
					Cameras.CrossingCamera.Instance.ReinitializeImageEffects();
				});
			}

			// Tonemapping Button
			if (TonemappingButton) {
				tonemappingButtonText = TonemappingButton.GetComponentInChildren<Text>();

				TonemappingButton.onClick.AddListener(() => {
					Settings.Values.Tonemapping = !Settings.Values.Tonemapping;
					Cameras.CrossingCamera.Instance.ReinitializeImageEffects();
				});
			}

			// MotionBlur Button
			if (MotionBlurButton) {
				motionBlurButtonText = MotionBlurButton.GetComponentInChildren<Text>();

				MotionBlurButton.onClick.AddListener(() => {
					Settings.Values.MotionBlur = !Settings.Values.MotionBlur;
					Cameras.CrossingCamera.Instance.ReinitializeImageEffects();
				});
			}
		}

		#endregion
		
		#region MenuState

		public override void StateEnter() {
			base.StateEnter();
			
			// Analytics
			GoogleAnalytics.Client.SendScreenHit("settings");
		}
		
		/// <summary>
		/// Labels are refreshed every frame, so they follow Settings.Values however it changes; the
		/// quality label reads the level Unity is using now rather than the stored setting.
		/// </summary>
		public override void StateUpdate() {
			base.StateUpdate();

			if (inputTypeButtonText) {
				inputTypeButtonText.text = string.Format(InputTypeButtonFormat,
					Settings.Values.InputType.ToString().ToUpperInvariant());
			}

			if (everyplayButtonText) {
				everyplayButtonText.text = string.Format(EveryplayButtonFormat,
					(Settings.Values.Everyplay == false) ? "OFF" : "ON");
			}

			if (shadowQualityText) {
				string shadowQuality = QualitySettings.names[QualitySettings.GetQualityLevel()].ToUpperInvariant();
				shadowQualityText.text = string.Format(ShadowQualityFormat, shadowQuality);
			}

			if (antialiasingButtonText) {
				antialiasingButtonText.text = string.Format(AntialiasingButtonFormat,
					(Settings.Values.Antialiasing == false) ? "OFF" : "ON");
			}
			
			if (ambientOcclusionButtonText) {
				ambientOcclusionButtonText.text = string.Format(AmbientOcclusionButtonFormat,
					(Settings.Values.AmbientOcclusion == false) ? "OFF" : "ON");
			}
			
			if (depthOfFieldButtonText) {
				depthOfFieldButtonText.text = string.Format(DepthOfFieldButtonFormat,
					(Settings.Values.DepthOfField == false) ? "OFF" : "ON");
			}

			if (tonemappingButtonText) {
				tonemappingButtonText.text = string.Format(TonemappingButtonFormat,
					(Settings.Values.Tonemapping == false) ? "OFF" : "ON");
			}

			if (motionBlurButtonText) {
				motionBlurButtonText.text = string.Format(MotionBlurButtonFormat,
					(Settings.Values.MotionBlur == false) ? "OFF" : "ON");
			}
		}

		#endregion
		
	}

}
