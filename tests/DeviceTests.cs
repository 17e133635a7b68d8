/*
 * Checks the game's device-side services by playing it through the GameTest harness. Each test
 * writes the files another run would leave in the data folder, such as the cloud store, prefs,
 * notifications and remote settings. It then starts to the menu or a level, feeds touches, taps
 * and pause/resume, and asserts on game state and on the lines the engine printed. A file must be
 * Put before the start or before a Resume for the game to read it, since the cloud is synced at
 * start and again on resume.
 */
using System;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Device services: cloud save, notifications, update check, discount, recording, sharing, haptics, music.</summary>
public class DeviceTests : GameTest
{
    /// <summary>What another run of the program (another device) leaves in a data file.</summary>
    void Put(string file, params string[] lines)
    {
        // The folder may not exist before the game first starts, and CreateDirectory does nothing
        // when it already does.
        Directory.CreateDirectory(DataPath);
        // The whole file is replaced, so a later Put of the same file drops every key the earlier
        // one wrote.
        File.WriteAllLines(Path.Combine(DataPath, file), lines);
    }

    string Cloud(string key)
    {
        // Reads the game's cloud store as key=value lines and returns the text after the '='.
        // Single throws if the key is missing or written twice. The '=' in the prefix keeps
        // star_count from also matching star_count_total.
        return File.ReadAllLines(Path.Combine(DataPath, "cloud-store.txt")).Single(l => l.StartsWith(key + "=")).Substring(key.Length + 1);
    }

    void Resume()
    {
        // This pause and resume round trip is what makes the game sync with the cloud again and
        // rebuild its notifications.
        Run("pause");
        Run("resume");
    }

    void RunToTheEnd()
    {
        // A drag from x=300 to 700 held for 4 s carries the player through level 1-6, and callers
        // then wait for the level completed window.
        Run("touch began 300 500");
        Run("touch moved 700 500");
        Wait(4);
        Run("touch ended 700 500");
    }

    [Fact]
    public void CloudProgressAboveTheLocalIsTakenOnSyncAndALowerOneIsNot()
    {
        StartToMenu();
        // Level 3 is given 2 locally before the cloud offers 1, so the lower cloud value must
        // lose.
        SceneController.SetLevelCompletionStat(3, 2);
        // luw_1=7 and ls_4=3 are above what this device has and are taken; ls_3=1 is below the
        // local 2 and is not.
        Put("cloud-store.txt", "luw_1=7", "ls_3=1", "ls_4=3", "world_unlocked_2=1");
        Resume();
        Assert.True(Saw("[Cloud] changed elsewhere"));
        Assert.Equal(7, SceneController.GetLevelUnlockedInWorld(1));
        Assert.Equal(2, SceneController.GetLevelCompletionStat(3));
        Assert.Equal(3, SceneController.GetLevelCompletionStat(4));
        Assert.True(SceneController.GetWorldUnlockedWithPass(2));
    }

    [Fact]
    public void StarsAndPassesFollowTheNewestTotalEitherWay()
    {
        // the cloud saw more stars ever, and as many passes ever but fewer left: both are taken
        Put("cloud-store.txt", "star_count=12", "star_count_total=30", "pass_count=1", "pass_count_total=0");
        // The cloud file is written before the start so the first sync reads it, and 12 left from
        // 30 ever replaces the local count.
        StartToMenu();
        var items = StoreItems.Instance;
        Assert.Equal(12, items.getStarCount());
        // The HUD pairs the count with /20 inside rich-text size tags.
        Assert.Equal("12<size=26>/20</size>", items.txtStarCount.text);
        Assert.Equal("1", items.txtPassCount.text);

        // here more were won since than the cloud has seen: this device's count goes up
        items.increaseStarCount(2);
        // The cloud total of 31 is below the 30 taken plus the 2 just won, so the local 14 (12 +
        // 2) is kept and written back over the cloud's 5.
        Put("cloud-store.txt", "star_count=5", "star_count_total=31", "pass_count=1", "pass_count_total=0");
        Resume();
        Assert.Equal(14, items.getStarCount());
        Assert.Equal("14", Cloud("star_count"));
    }

    [Fact]
    public void GoingToTheBackgroundWithNoEnergySchedulesTheRefillAndResumeRebuildsTheSet()
    {
        StartLevel(1, 6);
        Run("touch began 300 500");
        Run("touch moved 320 500");
        Run("touch ended 320 500");
        // A short drag starts the attempt, and waiting 5 s past MAX_ENERGY_VIDEO drains energy to
        // zero, shown as 00s.
        Wait(StoreItems.MAX_ENERGY_VIDEO + 5);
        Run("tap btnPause");
        Assert.Equal("00s", StoreItems.Instance.txtEnergyCount.text);
        // Printed is cleared before each step so Scheduled sees only the notifications from that
        // step.
        Printed.Clear();
        Run("pause");
        Assert.Equal(new[] { "Energy Refilled" }, Scheduled());
        Printed.Clear();
        Run("resume");
        // Resume cancels every scheduled notification, then schedules the usual three without the
        // refill.
        Assert.True(Saw("[Notification] cancelled all scheduled (4)"));
        Assert.Equal(new[] { "Star Unlocked", "Max Stars Unlocked", "Time to Play" }, Scheduled());
        // Last takes the newest Time to Play line, which is the schedule line that carries the
        // repeat.
        Assert.Contains("repeats every day", Printed.Last(l => l.Contains("Time to Play")));
    }

    string[] Scheduled()
    {
        // Returns the text between the first pair of double quotes on each schedule line, the
        // title, in print order.
        return Printed.Where(l => l.StartsWith("[Notification] scheduled \"")).Select(l => l.Split('"')[1]).ToArray();
    }

    [Fact]
    public void APayingPlayersLaunchSchedulesTheNotifications()
    {
        // Tab-separated prefs with an i: type prefix mark an earlier run that made a purchase.
        Put("PlayerPrefs.txt", "first_time\ti:1", "made_purchase\ti:1");
        StartToMenu();
        Assert.Equal(new[] { "Star Unlocked", "Max Stars Unlocked", "Time to Play" }, Scheduled());
    }

    [Fact]
    public void ALaunchFromADueNotificationIsRecorded()
    {
        // The fire date is an hour in the past in sortable form, so at launch this notification is
        // already due.
        Put("notifications.json", "[{\"Title\":\"Time to Play\",\"Body\":\"You are almost there, Play now!\",\"FireDate\":\"" +
            DateTime.Now.AddHours(-1).ToString("s") + "\",\"Repeat\":1,\"UserInfo\":{\"type\":\"Time to Play\"}}]");
        StartToMenu();
        Assert.True(Saw("Lauched with notification: Time to Play"));
        Assert.True(Saw("[Analytics] Notification {type=Time to Play}"));
        Assert.True(Saw("[Analytics] GA event Notification / Time to Play"));
    }

    [Fact]
    public void ANewerRemoteVersionShowsAnUpdateAlertThatStaysAndOpensTheStore()
    {
        Put("remote-settings.txt", "VersionAndroid=3");
        StartToMenu();
        Assert.Contains("alertWindow/txtTitle: Update Available", Show());
        Run("tap btnSettings"); // under the alert's modal
        // The alert's modal blocks the settings button, and the command runner reports that
        // instead of tapping.
        Assert.True(Saw("no active, interactable button btnSettings"));
        Assert.False(SettingsWindow.Instance.uiMyElement.isVisible);
        Run("tap btnOkay");
        // Both the okay button and Escape open the store URL, giving two OpenURL lines, and
        // neither closes the alert.
        Run("key Escape");
        Assert.Equal(2, Printed.Count(l => l == "[App] OpenURL " + GameController.ANDROID_URL));
        Assert.True(AlertWindow.Instance.myElement.isVisible);
    }

    [Fact]
    public void TheFirstSyncSetsTheFirstOpenTimeAndStartsTheSignUpDiscount()
    {
        Put("remote-settings.txt", "SignUpDiscountLastsFor=2");
        StartToMenu();
        long first = SceneController.GetFirstOpenedAt();
        Assert.True(first > DateTime.Now.AddMinutes(-1).Ticks);
        Assert.Equal(first.ToString(), Cloud("first_opened_at"));
        Assert.Equal(new DateTime(first).AddHours(2), DiscountOffer.DiscountEndTime);
        // Moments after the start, 1h 59m remain of the 2 hours; the \\n in the expected string is
        // a literal backslash-n.
        Assert.Contains("discountOffer/txtOfferEndsIn: Offer ends in \\n01h 59m", Show());

        // Only the prefs file goes, so the new launch must take the first open time from the cloud
        // store instead of setting a new one.
        File.Delete(Path.Combine(DataPath, "PlayerPrefs.txt")); // installed anew: the cloud still has the first open time
        Launch();
        StartToMenu();
        Assert.Equal(first, SceneController.GetFirstOpenedAt());
    }

    [Fact]
    public void RecordingRequestedInPauseRecordsTheLevelAndTheCompletedWindowSharesIt()
    {
        StartLevel(1, 6);
        Run("tap btnPause");
        Run("tap btnRecording");
        Run("tap btnResume");
        // Recording is asked for in pause and starts once the resume countdown ends, hence the 4 s
        // wait.
        Wait(4);
        Assert.True(Everyplay.IsRecording());
        RunToTheEnd();
        // The 8 s wait lets the level end, and recording stops with it.
        Wait(8);
        Assert.False(Everyplay.IsRecording());
        Run("tap levelCompletedWindow/recordingButtonHolder/btnRecording");
        Assert.True(Saw("[Everyplay] sharing recording 1 ("));
        Assert.Contains("with world=1-6, end= Within ", Printed.Single(l => l.StartsWith("[Everyplay] sharing")));
    }

    [Fact]
    public void TheShareWindowShowsTheResultCardTakesAScreenshotAndOpensTheShareSheet()
    {
        StartLevel(1, 6);
        RunToTheEnd();
        Wait(8);
        Run("tap btnShare");
        string card = Show("shareWindow");
        Assert.Contains("shareWindow/txtLevel: Level 1-6 Complete!", card);
        Assert.Contains("shareWindow/txtBest: Best: ", card);
        // In these 3 s the shutter plays, the screenshot is taken and the share sheet opens, after
        // which the share window hides over the still-open completed window.
        Wait(3);
        Assert.True(Saw("[Audio] play Camera Shutter"));
        Assert.True(Saw("[Share] sheet with text: Test"));
        Assert.True(Saw("[Share] attached image: screenshot 1080x1920 RGB24"));
        Assert.False(ShareWindow.Instance.uiElmWindow.isVisible);
        Assert.True(LevelController.Instance.levelCompletedWindow.gameObject.activeSelf);
    }

    [Fact]
    public void AJumpVibratesAndNoneDoesWithVibrationOffAlsoAfterARestart()
    {
        StartLevel(1, 6);
        Jump();
        Assert.True(Saw("[Audio] play Jump"));
        Assert.True(Saw("[Vibrator] vibrate 10 ms"));

        Run("tap btnPause");
        Run("tap settingsButton/btnSettings");
        Run("tap btnVibration");
        Run("tap btnClose");
        Wait(1);
        Run("tap btnResume");
        Wait(4);
        // The waits above let the settings window close and the resume countdown end, so the jump
        // below runs in play.
        Printed.Clear();
        Jump();
        Assert.True(Saw("[Audio] play Jump"));
        Assert.False(Saw("[Vibrator]"));

        // the app is started again: the saved setting still holds
        Launch();
        StartLevel(1, 6);
        Printed.Clear();
        Jump();
        Assert.True(Saw("[Audio] play Jump"));
        Assert.False(Saw("[Vibrator]"));
    }

    void Jump()
    {
        // An upward drag from (500,500) to (540,800) is a jump, and the 1 s waits let it rise and
        // land.
        Run("touch began 500 500");
        Run("touch moved 540 800");
        Wait(1);
        Run("touch ended 540 800");
        Wait(1);
    }

    [Fact]
    public void MusicPlaysTheWorldsPlaylistAndLowPassesWhileAWindowCoversALevel()
    {
        StartLevel(2, 2);
        var playlist = PlaylistController.Instances.Single();
        // The volume 0.6 and World 1 lines come from the menu before the level; in level 2-2 the
        // playlist is World 2 at 0.3.
        Assert.True(Saw("[Audio] playlist volume 0.6") && Saw("[Audio] playlist World 1"));
        Assert.Equal("World 2", playlist.CurrentPlaylist.playlistName);
        Assert.Equal(0.3f, playlist.PlaylistVolume);
        Run("tap btnPause");
        // A window covering the level switches the low-pass snapshot on at once, and resuming
        // fades it off over 1 s.
        Assert.Equal("[Audio] snapshot lowpassOn over 0 s", Printed.Last());
        Run("tap btnResume");
        Assert.Equal("[Audio] snapshot lowpassOff over 1 s", Printed.Last());
    }
}
