using Crossing.Interface;
using Crossing.Levels.Traffic;
using Xunit;

namespace Crossing.Tests
{
    public class SmokeTests : GameTest
    {
        [Fact]
        public void RunStartsOnTheGameScreenWithThePlayerCar()
        {
            StartRun();
            Assert.IsType<GameScreen>(Menu.CurrentScreen);
            Assert.True(PlayerCar.Instance);
        }
    }
}
