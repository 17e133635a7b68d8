/*
 * Tests that drive the game through text commands: Run taps named buttons, sends touches or keys,
 * Wait lets game time pass, and Show dumps a window's texts. Results are read back from the static
 * instances, SceneController's unlock counts and the printed log. PlayFromMenu saves progress in
 * PlayerPrefs before the menu starts, so the menu reads it, and RunToTheEnd plays the loaded level
 * through to its completed window. Most tests chain these with assertions after each step, so
 * later steps rely on the waits before them.
 */
using System.IO;
using AlmostThere.Example;
using UnityEngine;
using Xunit;

/// <summary>Job 12's completed window (Next, Restart, Main Menu, the next world), job 14's recording preview, then
/// sub-features of jobs 9, 10, 17, 26 and 28 that had no test.</summary>
public class CompletedTests : GameTest
{
    /// <summary>A returning player with this much of world 1 open plays level 1-<paramref name="level"/> from the menu.</summary>
    void PlayFromMenu(int level, params (string key, int value)[] saved)
    {
        // Saved before StartToMenu, so the menu starts with this progress already stored.
        PlayerPrefs.SetInt("first_time", 1);
        PlayerPrefs.SetInt("luw_1", level);
        foreach (var (key, value) in saved) PlayerPrefs.SetInt(key, value);
        StartToMenu();
        // The level button is named with two digits, so level 9 is tapped as "09"; the one-second
        // wait after each tap lets the next window open before it is tapped.
        foreach (var c in new[] { "tap btnPlay", "tap " + level.ToString("00"), "tap levelWindow/btnPlay" }) { Run(c); Wait(1); }
        Wait(3);
    }

    void RunToTheEnd()
    {
        // A drag from x 300 to x 700, held four seconds and then released; the eight-second wait
        // lets the completed window come up before callers read it.
        Run("touch began 300 500");
        Run("touch moved 700 500");
        Wait(4);
        Run("touch ended 700 500");
        Wait(8);
    }

    static string Scene { get { return SceneController.GetCurrentSceneName(); } }

    [Fact]
    public void NextToACostlyLevelIsRefusedToTheShopWhenStarsAreShortAndPaysOnceThereAreEnough()
    {
        // With bt_10 at 1 the next level costs one star, as the "Unlock Next: 01" label shows.
        PlayerPrefs.SetFloat("bt_10", 1);
        PlayFromMenu(9, ("ls_10", 3)); // done before in 1 s: no stars won this time
        RunToTheEnd();
        Assert.Contains("txtButtonNext: Unlock Next: 01<sprite=1>", Show("levelCompletedWindow"));
        // With no stars won, Next is refused with an alert, and its Okay opens the shop.
        Run("tap btnNext"); Wait(1);
        Assert.Contains("txtTitle: Not Enough Stars", Show("alertWindow"));
        Run("tap alertWindow/btnOkay"); Wait(1);
        Assert.True(ShopWindow.Instance.uiMyElement.isVisible);
        Run("tap shopWindow/btnWatchAds"); Wait(9); // the two free stars waiting
        Run("key Escape"); Wait(1);
        // Back from the shop nothing has been paid yet: still on 1-9, nine levels open and two
        // stars.
        Assert.Equal(("Level 1-9", 9, 2), (Scene, SceneController.GetLevelUnlockedInWorld(1), StoreItems.Instance.currentStarCount));
        Run("tap btnNext"); Wait(5);
        // This Next pays one star, 2 becomes 1, opens level 10 and loads it.
        Assert.Equal(("Level 1-10", 10, 1), (Scene, SceneController.GetLevelUnlockedInWorld(1), StoreItems.Instance.currentStarCount));
    }

    [Fact]
    public void RestartCountsAnAttemptNextToAFreeLevelOpensAndLoadsItAndMainMenuGoesHome()
    {
        PlayFromMenu(9, ("world_unlocked_1", 1)); // in a world bought with a pass the next level is free
        RunToTheEnd();
        Assert.Contains("txtButtonNext: Next", Show("levelCompletedWindow"));
        Run("tap btnRestart"); Wait(3);
        // Restart reloads the same level and raises the attempt count to 2.
        Assert.Equal(("Level 1-9", 2), (Scene, LevelController.AttemptCount));
        RunToTheEnd();
        // Kept so the next check can show that Next to a free level takes no stars.
        int stars = StoreItems.Instance.currentStarCount;
        Run("tap btnNext"); Wait(3);
        // On the new level the attempt count starts again at 1.
        Assert.Equal(("Level 1-10", 1, stars, 10), (Scene, LevelController.AttemptCount, StoreItems.Instance.currentStarCount, SceneController.GetLevelUnlockedInWorld(1)));
        RunToTheEnd();
        Run("tap btnQuit"); Wait(3);
        Assert.Equal("Main", Scene);
    }

    [Fact]
    public void CompletingWorldOnesUnlockLevelOpensWorldTwoAndNextAnnouncesItAndShowsItInTheMenu()
    {
        PlayFromMenu(15);
        Assert.Equal(0, SceneController.GetLevelUnlockedInWorld(2));
        RunToTheEnd();
        Assert.Equal(1, SceneController.GetLevelUnlockedInWorld(2));
        // Finishing 1-15 is what opened world 2, so Next announces the world instead of loading a
        // level.
        Assert.True(SceneController.NextWorldRequiresPlaying(1, 15));
        Run("tap btnNext"); Wait(1);
        Assert.Contains("txtTitle: World 2 Unlocked!", Show("alertWindow"));
        Assert.Equal("Level 1-15", Scene);
        Run("tap alertWindow/btnOkay"); Wait(1);
        // Okay loads the menu with newWorldUnlockNumber at 2; after three seconds it is back to 0
        // and world 2's canvas is shown.
        Assert.Equal(("Main", 2), (Scene, GameController.Instance.newWorldUnlockNumber));
        Wait(3);
        Assert.Equal(0, GameController.Instance.newWorldUnlockNumber);
        Assert.True(MenuController.Instance.worlds[1].worldCanvas.enabled);
        Assert.Contains("world2/worldCanvas/txtUnlock: Unlocked", Show("world2"));
        Assert.Equal(15, SceneController.GetLevelUnlockedInWorld(1)); // 1-16 is not opened by this Next
    }

    [Fact]
    public void TheFinalLevelWithNoNextOneStillCountsItsStarsAndItsWindowCanBeLeft()
    {
        StartLevel(3, 10);
        RunToTheEnd();
        Assert.Equal(2, StoreItems.Instance.currentStarCount); // the two stars won come to the count
        Assert.False(One<LevelCompletedWindow>().btnAds.gameObject.activeSelf); // no ad offered for them
        Run("tap btnQuit"); Wait(3);
        Assert.Equal("Main", Scene);
    }

    [Fact]
    public void StoppingARecordingInPauseOffersAPreviewWhoseWatchShowsItAndDiscardDropsIt()
    {
        StartLevel(1, 6);
        // Turns recording on in pause, plays four seconds, then turns it off in pause, which stops
        // it and asks whether to watch the clip.
        void RecordAWhile()
        {
            Run("tap btnPause");
            Run("tap pauseWindow/btnRecording");
            Assert.True(LevelController.Instance.txtRecording.gameObject.activeSelf);
            Run("tap btnResume"); Wait(4);
            Assert.True(Everyplay.IsRecording());
            Run("tap btnPause");
            Run("tap pauseWindow/btnRecording"); Wait(1);
            Assert.False(Everyplay.IsRecording() || RecordingController.HasRequestedRecording());
            Assert.Contains("confirmWindow/txtOkayButton: Watch", Show("confirmWindow"));
        }
        RecordAWhile();
        Run("tap confirmWindow/btnOkay");
        // Watch shares the first recording at once; Printed[^1] is the last printed line, and it
        // ends with the level as world=1-6.
        Assert.StartsWith("[Everyplay] sharing recording 1 (", Printed[^1]);
        Assert.EndsWith(" with world=1-6, end=", Printed[^1]);
        Run("tap pauseWindow/btnResume"); Wait(3);
        RecordAWhile();
        // Cleared so the check below sees only what Cancel prints.
        Printed.Clear();
        Run("tap confirmWindow/btnCancel"); Wait(1);
        Assert.False(ConfirmWindow.Instance.myElement.isVisible);
        Assert.DoesNotContain(Printed, l => l.StartsWith("[Everyplay]"));
        // Discarding also hides the on-screen recording label.
        Assert.False(LevelController.Instance.txtRecording.gameObject.activeSelf);
    }

    [Fact]
    public void AMovingPlatformCarriesThePlayerStandingOnIt() // job 9
    {
        StartLevel(1, 9);
        var player = PlayerController.Instance.transform;
        var platform = Commands.Find("movingObject/platform", false).transform;
        player.position = platform.position + new Vector3(0, 5, 0); // it drops onto the platform
        Wait(0.4f);
        // After 0.4 s the player has landed; its offset from the platform and the platform's x are
        // kept to compare after the platform moves.
        float dx = player.position.x - platform.position.x, x = platform.position.x;
        Wait(0.5f);
        Assert.True(PlayerController.Instance.isGrounded);
        // Checked to one decimal place: the platform has moved, yet the player's offset from it is
        // the same, so the player went with it.
        Assert.NotEqual(x, platform.position.x, 1);
        Assert.Equal(dx, player.position.x - platform.position.x, 1);
    }

    [Fact]
    public void TheLaserKillsWithItsOwnSound() // job 10
    {
        StartLevel(1, 9);
        // A spot the test expects to be in the laser's path; half a second is enough for the kill.
        PlayerController.Instance.transform.position = new Vector3(48, 23, 0);
        Wait(0.5f);
        Assert.True(PlayerController.IsDead);
        Assert.True(Saw("play Death Laser"));
    }

    [Fact]
    public void TheEnergyWindowsQuitGoesBackToTheMenu() // job 17
    {
        StartLevel(1, 9);
        // With energy at 0, reloading shows the energy window instead of restarting.
        StoreItems.Instance.updateEnergyCount(0);
        Run("tap btnReload"); Wait(3);
        Assert.True(EnergyRequiredWindow.Instance.myElement.isVisible);
        Run("tap energyRequiredWindow/btnQuit"); Wait(3);
        // Quitting from that window also leaves time at normal speed, 1.
        Assert.Equal(("Main", 1f), (Scene, Time.timeScale));
    }

    [Fact]
    public void APurchaseMadeOnAnotherDeviceComesFromTheCloudAndHidesEnergy() // job 26
    {
        Directory.CreateDirectory(DataPath);
        // Written before the menu starts, as if a purchase had been saved from another device.
        File.WriteAllText(Path.Combine(DataPath, "cloud-store.txt"), "made_purchase=1\n");
        StartToMenu();
        Assert.True(ShopWindow.HasMadePurchase());
        // A player who has bought something has the energy counter hidden.
        Assert.False(StoreItems.Instance.rectEnergyHolder.gameObject.activeSelf);
    }

    [Fact]
    public void AfterTheFirstMoveTutorialAThumbShowsTheSwipeWhileInputWaits() // job 28
    {
        StartLevel(1, 1);
        // Finishing the first-move tutorial takes the eight seconds before its close button is
        // tapped.
        Run("tap postureHolderButton"); Wait(8);
        Run("tap btnTutorialWindowClose"); Wait(2);
        var input = InputController.Instance;
        // Right after closing, the thumb shows the swipe and input stays off; five seconds later
        // both are cleared.
        Assert.True(input.joystickThumb.activeSelf && InputController.InputDisabled);
        Wait(5);
        Assert.False(input.joystickThumb.activeSelf || InputController.InputDisabled);
    }
}
