using System;
using FullInspector;
using UnityEngine;

namespace cydarel.Interface
{
	/// <summary>
	/// Shows one of its child screens at a time; a change with transition gets ready after TransitionTime unscaled seconds.
	/// </summary>
	public class Menu : BaseBehavior
	{
		#region Inspector

		[InspectorCategory("Setup")]
		public MenuScreen StartScreen;

		[InspectorCategory("Setup")]
		public float TransitionTime;

		#endregion

		#region Variables

		public MenuScreen CurrentScreen { get; private set; }

		private MenuScreen[] screens;
		private MenuScreen previousScreen;
		private float transitionLeft;

		#endregion

		#region Unity Methods

		protected override void Awake()
		{
			base.Awake();

			screens = GetComponentsInChildren<MenuScreen>(true);
			foreach (MenuScreen screen in screens)
			{
				screen.Initialize(this);
				screen.gameObject.SetActive(false);
			}
		}

		private void Start()
		{
			// A screen changed to before Start is kept.
			if (!CurrentScreen && StartScreen)
			{
				ChangeScreen(StartScreen, false);
			}
		}

		private void Update()
		{
			if (!CurrentScreen)
			{
				return;
			}

			if (CurrentScreen.InTransition)
			{
				transitionLeft -= Time.unscaledDeltaTime;
				if (transitionLeft <= 0f)
				{
					CurrentScreen.InTransition = false;
					CurrentScreen.StateReady();
				}
			}

			CurrentScreen.StateUpdate();
		}

		#endregion

		#region Menu

		public void ChangeScreen<T>(bool transition = false) where T : MenuScreen
		{
			MenuScreen screen = Array.Find(screens, s => s is T);
			if (!screen)
			{
				Debug.LogError(name + " has no screen " + typeof(T).Name);
				return;
			}

			ChangeScreen(screen, transition);
		}

		public void Back()
		{
			if (previousScreen)
			{
				ChangeScreen(previousScreen, true);
			}
		}

		/// <summary>
		/// The current screen leaves; none is shown until the next change.
		/// </summary>
		public void ExitScreen()
		{
			if (CurrentScreen)
			{
				CurrentScreen.InTransition = false;
				CurrentScreen.StateExit();
				previousScreen = CurrentScreen;
				CurrentScreen = null;
			}
		}

		private void ChangeScreen(MenuScreen screen, bool transition)
		{
			ExitScreen();
			CurrentScreen = screen;
			screen.InTransition = transition;
			transitionLeft = TransitionTime;
			screen.StateEnter();

			// StateEnter may already have changed the screen again.
			if (!transition && CurrentScreen == screen)
			{
				screen.StateReady();
			}
		}

		#endregion
	}
}
