using UnityEngine;
using Xunit;

/// <summary>Jobs 9-11 and the level part of 28-29: a level of the example played with the finger (touches below
/// the middle of the screen; the top half is the invalid area), through the plain 2D physics and the Animator.</summary>
public class PlayTests : GameTest
{
    static PlayerController Player { get { return PlayerController.Instance; } }

    static Vector3 Pos { get { return Player.trans.position; } }

    /// <summary>A level without a tutorial; the finger goes down and swipes right (or left) to run.</summary>
    void RunIn(bool right)
    {
        StartLevel(1, 9);
        // y 500 lies below the middle of the screen, in the area that takes touches. A 200-pixel
        // sideways move runs.
        Run("touch began 500 500");
        Run(right ? "touch moved 700 500" : "touch moved 300 500");
    }

    [Fact]
    public void RunningRightReachesTheEndPointAndTheWindowShowsTheTimeAndItsSavedStars()
    {
        RunIn(true);
        Wait(3);
        var lc = LevelController.Instance;
        var window = lc.levelCompletedWindow;
        Assert.True(PlayerController.EndPointReached);
        Assert.True(window.uiElmWindow.isVisible);
        // Read once, because both the window text and the saved best time must match it exactly.
        float time = lc.timeSinceStart;
        Assert.InRange(time, 2.01f, 4f); // between the level's third (2 s) and second (4 s) star times: 2 stars
        Assert.Contains("levelCompletedWindow/txtCurrent: Current: " + Helper.GetFormattedTime(time), Show());
        Assert.Contains("txtLevel: Level 1-9 Complete!", Show());
        Wait(6);
        Assert.True(window.elemStarMiddle.isVisible && window.elemStarLeft.isVisible);
        Assert.False(window.elemStarRight.isVisible);
        // Removing the HUD's buttons leaves only the window's own to compare.
        Assert.Contains("Buttons: btnNext, btnRestart, btnQuit", Show().Replace("btnStar, btnEnergy, btnPass, ", ""));
        int index = SceneController.GetBuildIndex(1, 9);
        // Two stars and this exact time are saved under the level's build index.
        Assert.Equal(2, SceneController.GetLevelCompletionStat(index));
        Assert.Equal(time, SceneController.GetBestTimeForLevel(index));
    }

    [Fact]
    public void RunningLeftIntoTheSpikeKillsAndATapRestartsWithAttemptTwoAndLessEnergy()
    {
        RunIn(false);
        // Read after the run starts and before the death takes its energy.
        int energy = StoreItems.Instance.getEnergyCount();
        Wait(1);
        Assert.True(PlayerController.IsDead);
        Assert.True(Pos.x > -12f); // stopped at the spike
        Assert.True(Saw("play Death Spike"));
        Assert.Contains("uiTapToRestart/txtTapToRestart: Tap to restart", Show());
        Assert.True(StoreItems.Instance.getEnergyCount() < energy);
        // The touch that died has to end; a new touch then restarts.
        Run("touch ended 300 500");
        Run("touch began 500 500");
        Wait(1);
        Assert.Equal(2, LevelController.AttemptCount);
        Assert.False(PlayerController.IsDead);
        Assert.Contains("txtAttempt: Attempt: 2", Show());
        Assert.DoesNotContain("Tap to restart", Show());
    }

    [Fact]
    public void ASwipeUpJumpsOffTheFloorAndLandsAgain()
    {
        StartLevel(1, 9);
        Run("touch began 500 500");
        Run("touch moved 520 700"); // up, too little sideways to run
        Wait(0.2f);
        Assert.False(Player.isGrounded);
        Assert.InRange(Pos.y, 3f, 7f);
        Assert.True(Saw("play Jump"));
        Wait(1);
        Assert.True(Player.isGrounded);
        Assert.Equal(1f, Pos.y, 2); // standing on the floor again
        Assert.Equal(0f, Pos.x, 2);
    }

    [Fact]
    public void AWallIsHuggedAndJumpedFrom()
    {
        RunIn(true);
        Wait(0.15f);
        // The finger stays down and moves up and further right, which jumps while running.
        Run("touch moved 720 700"); // jump towards the wall hanging over the floor
        Wait(0.5f);
        Assert.True(Player.isHuggingWall);
        Assert.Equal("wall", Player.huggedCollider.name);
        var hug = Pos;
        Assert.Equal(10f, hug.x, 2); // against its left side
        Wait(0.2f);
        Assert.Equal(hug, Pos); // held there a moment while the finger stays down
        Wait(0.5f);
        Assert.True(Player.isHuggingWall);
        var slid = Pos;
        Assert.InRange(slid.y, hug.y - 2f, hug.y - 0.1f); // then slides slowly down
        // Moving the finger back left while hugging throws the player off the wall, to the left
        // and up.
        Run("touch moved 300 700"); // swipe away from the wall
        Wait(0.1f);
        Assert.False(Player.isHuggingWall);
        Assert.True(Player.hasJumpedFromWall());
        Assert.True(Pos.x < slid.x && Pos.y > slid.y);
        Assert.True(Player.rigid.velocity.x < 0 && Player.rigid.velocity.y > 0);
    }

    [Fact]
    public void TheCameraFollowsWithinItsDeadZoneAndAFallBelowTheBottomLimitKills()
    {
        RunIn(true);
        var cam = DeadzoneCamera.Instance;
        // The start position, used to show the camera followed more than 50 to the right.
        var start = cam.transform.position;
        Wait(0.8f);
        Run("touch moved 720 700"); // jump over the end point, run off the end of the floor
        // At most 80 steps of 0.05 s, which is 4 s, to run off and fall.
        for (int i = 0; i < 80 && !PlayerController.IsDead; i++)
        {
            Wait(0.05f);
            if (PlayerController.IsDead) break;
            Assert.InRange(Pos.x - cam.transform.position.x, 0f, 9f); // the dead zone is 8 to the right
        }
        Assert.False(PlayerController.EndPointReached);
        Assert.True(PlayerController.IsDead);
        Assert.True(Saw("play Fall Death"));
        Assert.True(cam.transform.position.x > start.x + 50);
        Assert.Equal(-20f, cam.transform.position.y, 2); // held at the bottom limit while the player fell out of view
        Assert.True(Pos.y < -70f);
        Assert.Contains("Tap to restart", Show());
    }

    [Fact]
    public void ABouncingPadThrowsThePlayerUpOntoTheUpperFloorAndCameraTriggersHoldTheCameraAtTheirLimits()
    {
        RunIn(false);
        var cam = DeadzoneCamera.Instance.transform;
        Wait(0.35f);
        Run("touch moved 280 700"); // jump the spike, land before the pad
        Wait(0.3f);
        Assert.True(Pos.x < -12f); // well left of the dead zone, still in the start's trigger
        Assert.Equal(0f, cam.position.x); // held at its left limit
        float top = 0, camTop = 0;
        // 33 steps of 0.05 s, which is 1.65 s. The maxima are kept because the peak is passed
        // inside the loop.
        for (int i = 0; i < 33; i++)
        {
            Wait(0.05f);
            top = Mathf.Max(top, Pos.y);
            camTop = Mathf.Max(camTop, cam.position.y);
        }
        Assert.True(top > 27f, "top " + top); // a jump reaches about 6, the pad more than 27
        Assert.Equal(21f, Pos.y, 1); // through the gap, onto the upper floor
        Assert.True(Player.isGrounded);
        Assert.Equal(12f, camTop, 2); // the pad's trigger holds the camera at its top limit
    }

    [Fact]
    public void TheFirstTutorialShowsItsCloseButtonAfterItsAnimation()
    {
        StartLevel(1, 1);
        var tc = TutorialController.Instance;
        // The posture picture comes first, and a tap dismisses it.
        Assert.True(tc.postureHolder.activeSelf);
        Run("tap postureHolderButton");
        Assert.False(tc.postureHolder.activeSelf);
        Wait(4);
        Assert.True(tc.tutorialWindow.isVisible);
        Assert.True(tc.moveHolder.activeSelf); // its animation runs
        Assert.Contains("tutorialWindow/txtTitle: Move", Show());
        Assert.Contains("txtDirection: Swipe left or right", Show()); // shown when the animation ended
        // The close button stays hidden until the animation ends; it is checked again 3 s later.
        Assert.False(tc.btnTutorialWindowClose.gameObject.activeSelf);
        Wait(3);
        Assert.Contains("btnTutorialWindowClose", Show());
        Run("tap btnTutorialWindowClose");
        Wait(1);
        Assert.False(tc.tutorialWindow.gameObject.activeSelf);
    }
}
