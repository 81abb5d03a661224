/*
 * Describes a car attachment for a slot and caches its first child joint, rigidbody and collider
 * on Awake. When the store service is active, it looks up the store item whose ID matches
 * StoreItemId and, if one is found, takes that item's name and description.
 */
using Crossing.Services;
using UnityEngine;

namespace Crossing.Levels.Traffic
{
	public class Attachment : MonoBehaviour
	{
		[Header("Setup")]
		public AttachmentSlot Slot;
		public string Name;
		public string Description;

		[Header("Service")]
		public string StoreItemId;
		public StoreItem StoreItem;

		[HideInInspector]
		public Joint Joint;
		[HideInInspector]
		public Rigidbody Rigidbody;
		[HideInInspector]
		public Collider Collider;

		private void Awake()
		{
			Joint = GetComponentInChildren<Joint>();
			Rigidbody = GetComponentInChildren<Rigidbody>();
			Collider = GetComponentInChildren<Collider>();

			if (ServiceManager.Instance.StoreService != null && ServiceManager.Instance.StoreService.IsActive())
			{
				// Items
				var items = ServiceManager.Instance.StoreService.GetStoreItems(); 
				StoreItem = items.Find(i => i.ID == StoreItemId);

				if (StoreItem != null)
				{
					Name = StoreItem.Name;
					Description = StoreItem.Description;
				}
			}
		}
	}
}
