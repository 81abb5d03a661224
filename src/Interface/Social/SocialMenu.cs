/*
 * Social menu that exposes its most recently awakened instance statically, with Show and Hide
 * switching between the main and game social screens.
 */
using FullInspector;
using cydarel.Interface;

namespace Crossing.Interface.Social {
	public class SocialMenu : Menu {

		public static SocialMenu Instance;

		protected override void Awake() {
			base.Awake();

			Instance = this;
		}

		public void Hide() {
			ChangeScreen<SocialGameScreen>();
		}

		public void Show() {
			ChangeScreen<SocialMainScreen>();
		}
	}
}
