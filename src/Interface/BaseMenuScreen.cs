using cydarel.Interface;
using UnityEngine;

namespace Crossing.Interface
{
	/// <summary>
	/// A main-menu screen, where Quit quits the application.
	/// </summary>
	public class BaseMenuScreen : MenuScreen
	{
		public override void StateUpdate()
		{
			base.StateUpdate();

			if (!InTransition && InputWrapper.Instance.Quit)
			{
				Application.Quit();
			}
		}
	}
}
