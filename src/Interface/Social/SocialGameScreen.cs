/*
 * Empty screen that SocialMenu.Hide switches to, adding nothing to MenuScreen.
 */
using cydarel.Interface;

namespace Crossing.Interface.Social {
	
	public class SocialGameScreen : MenuScreen {
		
		
	}

}
