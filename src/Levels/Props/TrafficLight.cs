/*
 * Drives a three-lamp traffic light by enabling and disabling the lamp renderers. Awake tints each
 * lamp material. Start holds red for Delay seconds, then Sequence cycles through red, red plus
 * yellow, green and yellow, and restarts itself as a new coroutine. Breaking the light's joint
 * clears Working, which stops the cycle at its next check, and switches all lamps off.
 */
using UnityEngine;
using System.Collections;
using FullInspector;

namespace Crossing.Levels.Props
{
	public class TrafficLight : MonoBehaviour
	{
		[InspectorCategory("Hierarchy")]
		public MeshRenderer RedLight;

		[InspectorCategory("Hierarchy")]
		public MeshRenderer YellowLight;

		[InspectorCategory("Hierarchy")]
		public MeshRenderer GreenLight;

		[InspectorCategory("Setup")]
		public Color RedColor;

		[InspectorCategory("Setup")]
		public Color YellowColor;

		[InspectorCategory("Setup")]
		public Color GreenColor;

		[InspectorCategory("Setup")]
		public bool Working = true;

		[InspectorCategory("Timing")]
		public float Delay;

		[InspectorCategory("Timing")]
		public float RedDuration;

		[InspectorCategory("Timing")]
		public float YellowDownDuration;

		[InspectorCategory("Timing")]
		public float GreenDuration;

		[InspectorCategory("Timing")]
		public float YellowUpDuration;

		private ConfigurableJoint joint;

		protected virtual void Awake()
		{
			RedLight.material.color = RedColor;
			YellowLight.material.color = YellowColor;
			GreenLight.material.color = GreenColor;

			joint = this.GetComponent<ConfigurableJoint>();
		}

		private void Start()
		{
			StartCoroutine(this.StartSequence());
		}

		private IEnumerator StartSequence()
		{
			RedLight.enabled = true;
			YellowLight.enabled = false;
			GreenLight.enabled = false;

			yield return new WaitForSeconds(this.Delay);

			// If Working is already false here, the light stays on red.
			if (this.Working)
			{
				StartCoroutine(this.Sequence());
			}
		}

		private IEnumerator Sequence()
		{
			// Red
			RedLight.enabled = true;
			YellowLight.enabled = false;
			GreenLight.enabled = false;
			yield return new WaitForSeconds(RedDuration);

			// Checked after each wait, so a light broken mid-phase does not relight a lamp after
			// OnJointBreak has turned them all off.
			if (!this.Working)
			{
				yield break;
			}

			// Yellow + red
			RedLight.enabled = true;
			YellowLight.enabled = true;
			GreenLight.enabled = false;
			yield return new WaitForSeconds(YellowDownDuration);

			if (!this.Working)
			{
				yield break;
			}

			// Green
			RedLight.enabled = false;
			YellowLight.enabled = false;
			GreenLight.enabled = true;
			yield return new WaitForSeconds(GreenDuration);

			if (!this.Working)
			{
				yield break;
			}

			// Yellow
			RedLight.enabled = false;
			YellowLight.enabled = true;
			GreenLight.enabled = false;
			yield return new WaitForSeconds(YellowUpDuration);

			// One full cycle lasts RedDuration + YellowDownDuration + GreenDuration +
			// YellowUpDuration; for example 5 + 1 + 5 + 2 = 13 s.
			if (this.Working)
			{
				StartCoroutine(this.Sequence());
			}
		}

		private void OnJointBreak(float force)
		{
			joint = null;

			this.Working = false;

			RedLight.enabled = false;
			YellowLight.enabled = false;
			GreenLight.enabled = false;
		}
	}
}
