/*
 * Photo-style UI element that, on start, gives itself and its text label separate random tilts
 * around the view axis, each bounded by its setup angle.
 */
using System;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface {
	public class PhotoButton : BaseBehavior {

		#region Inspector

		[InspectorCategory("Hierarchy")]
		public Image Image;

		[InspectorCategory("Hierarchy")]
		public Text Text;
		
		#endregion
		
		#region Setup
		
		[InspectorCategory("Setup")]
		public float PhotoMaxRotation;
		
		[InspectorCategory("Setup")]
		public float TextMaxRotation;

		#endregion

		#region Variable

		protected Button button;
		
		#endregion
		
		#region Unity Methods

		protected override void Awake() {
			base.Awake();
			
			button = GetComponentInChildren<Button>();
		}

		/// <summary>
		/// Runs once after Awake; with PhotoMaxRotation 8 the photo lands anywhere from -8 to 8
		/// degrees, and the text gets its own separate draw.
		/// </summary>
		private void Start() {
			// Set the transform and text rotations randomly.
			transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-PhotoMaxRotation, PhotoMaxRotation),
				Vector3.forward);
			Text.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-TextMaxRotation, TextMaxRotation),
				Vector3.forward);
		}
		
		#endregion

	}

}
