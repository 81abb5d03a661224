using System;
using System.Collections.Generic;
using Crossing.Effects;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Traffic
{
	/// <summary>
	/// A car with a body, attachments, speech bubbles and health; it explodes once its health runs
	/// out.
	/// </summary>
	public class Car : BaseBehavior
	{
		[InspectorCategory("Setup")]
		public float Health = 100f;

		[InspectorCategory("Debug")]
		public bool Exploding;
		[InspectorCategory("Debug")]
		public bool Exploded;

		[NonSerialized]
		public Rigidbody Rigidbody;

		public Dictionary<AttachmentSlot, Attachment> Attachments = new Dictionary<AttachmentSlot, Attachment>();

		private DialogEffect dialog;

		protected override void Awake()
		{
			base.Awake();

			Rigidbody = GetComponent<Rigidbody>();

			// Cars leave the level when they have been off screen long enough.
			var despawning = GetComponent<DespawningObject>();
			if (despawning)
			{
				despawning.OnDespawn.AddListener(() => Destroy(gameObject));
			}
		}

		public void Speak(string line, bool force = false)
		{
			dialog = EffectInterface.Instance.Dialog(dialog, transform, line, force);
		}

		public Attachment CreateAttachment(AttachmentSlot slot, Attachment template)
		{
			Attachment attachment = null;
			if (template)
			{
				var position = Array.Find(GetComponentsInChildren<AttachmentPosition>(), p => p.Slot == slot);
				var parent = position ? position.transform : transform;

				attachment = Instantiate(template, parent.position, parent.rotation);
				attachment.transform.SetParent(parent, true);

				// Looked up here rather than read from attachment.Joint, whose Awake may still be
				// pending.
				var joint = attachment.GetComponentInChildren<Joint>();
				if (joint)
				{
					joint.connectedBody = Rigidbody;
				}
			}

			Attachments[slot] = attachment;
			return attachment;
		}

		public Attachment DetachAttachment(AttachmentSlot slot)
		{
			Attachment attachment;
			Attachments.TryGetValue(slot, out attachment);
			Attachments[slot] = null;

			if (!attachment)
			{
				return null;
			}

			// Unparented and unjointed, the attachment flies loose.
			attachment.transform.SetParent(null, true);
			var joint = attachment.GetComponentInChildren<Joint>();
			if (joint)
			{
				Destroy(joint);
			}
			return attachment;
		}

		public void Damage(float amount)
		{
			if (Exploded)
			{
				return;
			}

			Health -= amount;
			if (Health <= 0f)
			{
				Exploding = true;
				EffectsFactory.Spawn(EffectsFactory.Instance ? EffectsFactory.Instance.ExplosionPrefab : null, transform.position, transform.rotation, 5f);
				Exploded = true;
			}
		}
	}
}
