/*
 * Starts the game from its splash scene and checks that after 3 s it is in the menu, where the HUD
 * shows the saved stars out of 20, the passes, and the energy in seconds.
 */
using UnityEngine.StandIn;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SplashGoesToTheMenuWhoseHudShowsTheSavedCounts()
    {
        Engine.Start();
        Assert.Equal("Splash", SceneController.GetCurrentSceneName());
        Engine.Run(3);
        Assert.Equal("Main", SceneController.GetCurrentSceneName());
        var items = StoreItems.Instance;
        Assert.True(items.storeElement.isVisible);
        Assert.Equal(items.getStarCount() + "<size=26>/20</size>", items.txtStarCount.text);
        Assert.Equal(items.getPassCount().ToString(), items.txtPassCount.text);
        Assert.Equal(items.getEnergyCount() + "s", items.txtEnergyCount.text);
        Assert.Contains("hud/rectEnergyHolder/txtEnergyCount: 240s", Show());
    }
}
