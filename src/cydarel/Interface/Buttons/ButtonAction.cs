using FullInspector;
using UnityEngine.UI;

namespace cydarel.Interface.Buttons
{
	/// <summary>
	/// Calls OnClick when the Button on this object is clicked.
	/// </summary>
	public abstract class ButtonAction : BaseBehavior
	{
		[InspectorCategory("Hierarchy")]
		public Button Button;

		protected override void Awake()
		{
			base.Awake();

			Button = GetComponent<Button>();
			Button.onClick.AddListener(OnClick);
		}

		protected abstract void OnClick();
	}
}
