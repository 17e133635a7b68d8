/*
 * Checks SceneController's level arithmetic and that world 2 opens only once world 1's unlocked
 * level reaches 16.
 */
using Xunit;

public class BuildTests : GameTest
{
    [Fact]
    public void SceneInfoGivesBuildIndexesLevelsAndUnlocksTheNextWorld()
    {
        Assert.Equal(2, SceneController.GetBuildIndex(1, 1));
        Assert.Equal(23, SceneController.GetBuildIndex(2, 1));
        Assert.Equal(-1, SceneController.GetBuildIndex(1, 22));
        // Build index 32 is nine past world 2's first level at 23, so it maps to world 2, level
        // 10.
        Assert.Equal(new[] { 2, 10, 0 }, SceneController.GetLevelInfo(32));
        Assert.Equal(41, SceneController.TotalLevelsCount());

        StartToMenu();
        Assert.Equal(0, SceneController.GetLevelUnlockedInWorld(2));
        SceneController.SetLevelUnlockedInWorld(1, 15);
        Assert.Equal(0, SceneController.GetLevelUnlockedInWorld(2));
        SceneController.SetLevelUnlockedInWorld(1, 16);
        Assert.Equal(1, SceneController.GetLevelUnlockedInWorld(2));
    }
}
