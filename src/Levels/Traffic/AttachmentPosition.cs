/*
 * Tags a game object with the attachment slot it stands for.
 */
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Traffic
{
	public class AttachmentPosition : MonoBehaviour
	{
		public AttachmentSlot Slot;
	}
}
