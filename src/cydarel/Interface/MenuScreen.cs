using System;
using FullInspector;

namespace cydarel.Interface
{
	/// <summary>
	/// One screen of a Menu: shown on StateEnter, hidden on StateExit.
	/// </summary>
	public class MenuScreen : BaseBehavior
	{
		[NonSerialized]
		public Menu Menu;

		/// <summary>
		/// True from StateEnter until StateReady while the menu's transition runs.
		/// </summary>
		[NonSerialized]
		public bool InTransition;

		public virtual void Initialize(Menu menu)
		{
			Menu = menu;
		}

		public virtual void StateEnter()
		{
			gameObject.SetActive(true);
		}

		public virtual void StateReady()
		{
		}

		public virtual void StateUpdate()
		{
		}

		public virtual void StateExit()
		{
			gameObject.SetActive(false);
		}
	}
}
