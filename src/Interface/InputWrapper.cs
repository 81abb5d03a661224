using FullInspector;
using UnityEngine;

namespace Crossing.Interface
{
	/// <summary>
	/// The menu keys, each true in the frame it goes down.
	/// </summary>
	public class InputWrapper : BaseBehavior
	{
		public static InputWrapper Instance;

		public bool Forward { get { return Input.GetKeyDown(KeyCode.Return); } }
		public bool Back { get { return Input.GetKeyDown(KeyCode.Backspace); } }
		public bool Left { get { return Input.GetKeyDown(KeyCode.LeftArrow); } }
		public bool Right { get { return Input.GetKeyDown(KeyCode.RightArrow); } }
		public bool Quit { get { return Input.GetKeyDown(KeyCode.Escape); } }

		protected override void Awake()
		{
			base.Awake();

			Instance = this;
		}
	}
}
