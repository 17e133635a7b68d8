/*
 * Drives the game through its menus and levels with the same scripted taps, key presses, touches
 * and waits a player would make, then checks the shown text and the static or saved state behind
 * it. OpenSettings and OpenConsole bring up the windows most tests need. The console tests also
 * read and set the console's key directly through ConsoleWindow's static methods. After each step
 * the tests read back screen size, mixer volume, time scale and attempt count to show its effect.
 */
using System.Linq;
using AlmostThere.Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Jobs 22, 24, 25, 28, 31 and 32: settings, credits, console, tutorials, FPS counter, narrow displays.</summary>
public class SettingsTests : GameTest
{
    /// <summary>
    /// Goes from launch to the menu and opens the settings window. It waits a second so the window
    /// has finished opening before the caller taps anything in it.
    /// </summary>
    void OpenSettings()
    {
        StartToMenu();
        Run("tap btnSettings");
        Wait(1);
    }

    [Fact]
    public void EachSettingFlipsItsValueAndTextAndClosingBringsTheMenuBack()
    {
        OpenSettings();
        Assert.False(MenuController.Instance.gameObject.activeSelf);
        // Each of the five buttons is tapped once, so each turns to No except Recording, which
        // shows a named option. Left-Handed is not tapped and is expected to stay No.
        foreach (var b in new[] { "btnSFX", "btnMusic", "btnJoystick", "btnVibration", "btnRecording" }) Run("tap " + b);
        string s = Show("settingsWindow");
        foreach (var t in new[] { "Sound Effects: No", "Music: No", "Joystick: No", "Vibration: No", "Recording: Everyplay", "Left-Handed: No" })
            Assert.Contains(t, s);
        Assert.DoesNotContain("btnRestorePurchase", s); // Android restores by itself
        var mixer = SettingsWindow.Instance.masterMixer;
        // A sound setting turned off sets its mixer parameter to -80 dB, the lowest a Unity mixer
        // takes. Turned back on, it sets 0.
        Assert.True(mixer.GetFloat("sfxVol", out float sfx) && sfx == -80);
        Assert.Equal(-80, SettingsWindow.GetMusicVolume());
        Assert.False(HapticVibration.VibrationEnabled);
        Run("tap btnSFX");
        Assert.Contains("Sound Effects: Yes", Show("settingsWindow"));
        Assert.True(mixer.GetFloat("sfxVol", out sfx) && sfx == 0);

        // The language window replaces the settings window while it is open, and Escape brings the
        // settings back, not the menu.
        Run("tap btnLanguage");
        Wait(1);
        Assert.Contains("languageWindow", Show());
        Assert.False(SettingsWindow.Instance.gameObject.activeSelf);
        Run("key Escape");
        Wait(1);
        Assert.True(SettingsWindow.Instance.uiMyElement.isVisible && SettingsWindow.Instance.gameObject.activeSelf);
        // Closing the settings opened from the menu reactivates the menu object that opening them
        // had deactivated.
        Run("tap btnClose");
        Wait(1);
        Assert.False(SettingsWindow.Instance.uiMyElement.isVisible);
        Assert.True(MenuController.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void LowQualityHalvesTheResolutionAndBelowHighALevelStartsWithItsLightsOff()
    {
        OpenSettings();
        // Quality cycles on each tap. From the default, one tap gives Low at half the 1080 by 1920
        // screen (540 by 960), and a second gives Medium at full size.
        Run("tap btnQuality");
        Assert.Contains("Quality: Low", Show("settingsWindow"));
        Assert.Equal((540, 960), (Screen.width, Screen.height));
        Run("tap btnQuality");
        Assert.Contains("Quality: Medium", Show("settingsWindow"));
        Assert.Equal((1080, 1920), (Screen.width, Screen.height));
        Run("tap btnClose");
        Wait(1);
        // Goes through the menu, level 01 and its Play button, waiting two seconds after each step
        // so scene loads and window animations are done.
        foreach (var c in new[] { "tap btnPlay", "tap 01", "tap levelWindow/btnPlay" }) { Run(c); Wait(2); }
        Wait(2);
        Assert.Equal("Level 1-1", SceneController.GetCurrentSceneName());
        // Below High quality, two of the level's dynamic lights are expected to start inactive.
        Assert.Equal(2, Engine.AllObjects<DynamicLight2D.DynamicLight>().Count(l => !l.gameObject.activeSelf));
    }

    [Fact]
    public void ASavedQualityIsKeptAtTheNextLaunch()
    {
        OpenSettings();
        Run("tap btnQuality");
        // Launch sits between two visits to the settings, and the Low quality chosen before it is
        // expected to come back together with the halved resolution.
        Launch();
        OpenSettings();
        Assert.Contains("Quality: Low", Show("settingsWindow"));
        Assert.Equal((540, 960), (Screen.width, Screen.height));
    }

    [Fact]
    public void LeftHandedChosenInALevelRestartsItMirrored()
    {
        StartLevel(1, 9);
        // Inside a level, the settings are reached through the pause menu.
        Run("tap btnPause");
        Run("tap settingsButton/btnSettings");
        Run("tap btnLeftHanded");
        Assert.Contains("The controls are now mirrored", Show("alertWindow"));
        Run("tap alertWindow/btnOkay");
        Wait(2);
        Assert.Equal(1, LevelController.AttemptCount); // nothing happens while the settings are open
        Run("tap btnClose");
        // Only closing the settings restarts the level. This shows as the attempt count going from
        // 1 to 2 and the camera turned 180 degrees about y.
        Wait(3);
        Assert.Equal(2, LevelController.AttemptCount);
        Assert.Equal(180, DeadzoneCamera.Instance.transform.eulerAngles.y);
        Run("touch began 500 500");
        Run("touch moved 700 500");
        Assert.Equal(-1, InputController.InputValue.x); // a swipe to the right runs the mirrored way
    }

    [Fact]
    public void LevelFourOffersTheLeftHandedSettingsAndClosingThemResumesTheLevel()
    {
        StartLevel(1, 4);
        // Level 1-4 opens with a confirm window and the game stopped at time scale 0. Accepting it
        // opens the settings over the level with the HUD hidden.
        Assert.Contains("You can mirror the controls in Settings", Show("confirmWindow"));
        Assert.Equal(0, Time.timeScale);
        Run("tap confirmWindow/btnOkay");
        Wait(1);
        Assert.True(SettingsWindow.Instance.uiMyElement.isVisible);
        Assert.False(LevelController.Instance.hudRect.gameObject.activeSelf);
        Run("tap btnClose");
        Wait(1);
        // After closing, play resumes at normal speed with the HUD back and the modal background
        // gone.
        Assert.Equal((1f, true, false), (Time.timeScale, LevelController.Instance.hudRect.gameObject.activeSelf, LevelController.Instance.modal.activeSelf));
    }

    [Fact]
    public void CreditsScrollByThemselvesADragStopsThemAndTheyGoOnTwoSecondsLater()
    {
        OpenSettings();
        Run("tap btnCredits");
        var scroll = CreditsWindow.Instance.scrollRect;
        // Credits open at the top (normalized position 1) and move 1/30 of the list per second, so
        // after 3 s they are at 0.9.
        Assert.Equal(1, scroll.verticalNormalizedPosition, 2);
        Wait(3);
        float at = scroll.verticalNormalizedPosition;
        Assert.Equal(0.9f, at, 2); // the whole list in 30 s
        // A drag freezes the scroll for two seconds. At 1.9 s after the drag it has not moved. At
        // 5 s it has run 3 s more, which puts it 0.1 lower.
        Run("drag scrollRect");
        Wait(1.9f);
        Assert.Equal(at, scroll.verticalNormalizedPosition, 3);
        Wait(3.1f);
        Assert.Equal(at - 0.1f, scroll.verticalNormalizedPosition, 2);
        // Escape closes the credits and returns to the settings window.
        Run("key Escape");
        Wait(1);
        Assert.True(SettingsWindow.Instance.gameObject.activeSelf);
    }

    /// <summary>
    /// Taps the console button ten times and checks that nothing opened, then an eleventh tap opens
    /// the console. Returns the console window's shown text.
    /// </summary>
    string OpenConsole()
    {
        for (int i = 0; i < 10; i++) Run("tap btnConsole");
        Assert.DoesNotContain("consoleWindow", Show());
        Run("tap btnConsole");
        return Show("consoleWindow");
    }

    [Fact]
    public void ElevenTapsOpenTheConsoleWhichWithoutTheDevicesKeyOnlyAnswersThePhrase()
    {
        StartToMenu();
        // Without the key, every entry is answered by the phrase again. After one command the text
        // holds the phrase twice, and the command itself did nothing.
        string phrase = ConsoleWindow.GetPhrase();
        Assert.Contains("txtConsole: " + phrase + "\n", OpenConsole());
        int stars = StoreItems.Instance.getStarCount();
        Run("type txtInputCommand GetStar");
        Run("tap btnEnter");
        Assert.Contains("txtConsole: " + phrase + phrase + "\n", Show("consoleWindow"));
        Assert.Equal(stars, StoreItems.Instance.getStarCount());
        Assert.False(ConsoleWindow.IsConsoleEnabled());
        // The pass key is computed from the phrase by ConsoleWindow.GetPassKey, and entering it
        // enables the console.
        Run("type txtInputCommand " + ConsoleWindow.GetPassKey(phrase));
        Run("tap btnEnter");
        Assert.True(ConsoleWindow.IsConsoleEnabled());
    }

    [Fact]
    public void BehindTheKeyEachCommandOfTheHelpLineDoesItsJob()
    {
        StartToMenu();
        // EnableConsole sets the key directly, so the help line shows at once without typing the
        // pass key.
        ConsoleWindow.EnableConsole();
        Assert.Contains("Clear(All|Local|Cloud) - UnlockAll - Unlock W-L", OpenConsole());
        var console = Commands.Find("consoleWindow").GetComponent<ConsoleWindow>();
        // Types a command, submits it and returns only the last line of the console text, which is
        // the reply to that command.
        string Enter(string cmd)
        {
            Run("type txtInputCommand " + cmd);
            Run("tap btnEnter");
            return console.txtConsole.text.Split('\n').Last();
        }
        var items = StoreItems.Instance;
        Assert.Equal("Unlocked Level 2-3", Enter("Unlock 2-3"));
        Assert.Equal(3, SceneController.GetLevelUnlockedInWorld(2));
        Assert.Equal("Unlocked Every Levels!", Enter("UnlockAll"));
        // UnlockAll unlocks world 3 up to its level count, counted as the Scenes.Levels entries
        // whose first element is 3.
        Assert.Equal(Scenes.Levels.Values.Count(l => l[0] == 3), SceneController.GetLevelUnlockedInWorld(3));
        Enter("GetStar");
        Run("tap alertWindow/btnOkay"); // the purchase's alert covers the console
        // The purchase answer is an alert that must be dismissed before the count is read. GetStar
        // leads to 20 stars, and RemoveStar, after 3 s, to 10.
        Assert.Equal(20, items.getStarCount());
        Enter("RemoveStar");
        Wait(3);
        Assert.Equal(10, items.getStarCount());
        Enter("GetPass");
        Run("tap alertWindow/btnOkay");
        Enter("SetEnergy");
        // GetPass yields 4 passes and SetEnergy sets energy to 10.
        Assert.Equal((4, 10), (items.getPassCount(), items.getEnergyCount()));
        Enter("GetUnlimited");
        Run("tap alertWindow/btnOkay");
        Assert.Equal(99, items.currentPassCount);
        Assert.Equal("Access Denied!", Enter("Pass ABCDEF")); // keys are made only on the developers' devices
        Assert.Equal("Opened Before!", Enter("OpenedBefore"));
        Assert.Equal(1, SceneController.GetFirstOpenedAt());
        Assert.Equal("Free Star Refill!", Enter("FreeStarRefill"));
        Assert.Equal("Face will be shown!", Enter("ToggleFace"));
        Assert.Equal("Joystick will be hidden!", Enter("ToggleJoystick"));
        Assert.Equal("Game will slow down!", Enter("ToggleSlowDown"));
        Assert.True(ConsoleWindow.HideJoystick && ConsoleWindow.SlowDownGame);
        Assert.Equal("Test Ads Turned On!", Enter("ToggleTestAds"));
        Assert.Equal("Ads Turned Off!", Enter("ToggleAds"));
        Assert.Equal("Test Notification!", Enter("TestNotification"));
        Assert.True(Saw("\"Almost There\": Test!"));
        Assert.Equal("FPS Turned On!", Enter("ShowFPS"));
        Assert.Equal("FPS Turned On!", Enter("NoSuchCommand")); // an unknown one adds nothing
        Assert.Equal("Cleared Cloud!", Enter("ClearCloud"));
        // ClearCloud resets progress, with world 1 back to one unlocked level and world 3 to none.
        Assert.Equal((1, 0), (SceneController.GetLevelUnlockedInWorld(1), SceneController.GetLevelUnlockedInWorld(3)));
        Assert.Equal("Cleared Everything!", Enter("ClearAll"));
        Assert.False(ConsoleWindow.IsConsoleEnabled()); // the key went with the rest
        ConsoleWindow.EnableConsole();
        Assert.Equal("Cleared Local!", Enter("ClearLocal"));
        // ClearLocal removes the key too, as ClearAll did.
        Assert.False(ConsoleWindow.IsConsoleEnabled());
    }

    [Fact]
    public void TheFpsCounterShowsOnlyOnceTheConsoleTurnsItOn()
    {
        StartToMenu();
        ConsoleWindow.EnableConsole();
        // Even with the console enabled, the counter's holder stays inactive until ShowFPS is
        // entered.
        Assert.False(Engine.AllObjects<FPS>().Single().fpsHolder.gameObject.activeSelf);
        OpenConsole();
        Run("type txtInputCommand ShowFPS");
        Run("tap btnEnter");
        // Level 1-9 is unlocked first and then loaded straight by its build index, where the label
        // is expected to read exactly 60.00.
        SceneController.SetLevelUnlockedInWorld(1, 9, false, false);
        SceneController.LoadSceneByIndex(SceneController.GetBuildIndex(1, 9));
        Wait(2);
        Assert.Contains("fps/fpsHolder/fpsLabel: FPS: 60.00", Show());
    }

    [Fact]
    public void ThePostureScreenHoldsLevelOneUntilTappedThenTheTutorialCanBeKeptAway()
    {
        StartLevel(1, 1);
        var tc = TutorialController.Instance;
        Assert.True(tc.postureHolder.activeSelf);
        // The posture screen holds the level at time scale 0 until its button is tapped, and the
        // tap sets it back to 1.
        Assert.Equal(0, Time.timeScale);
        Run("tap postureHolderButton");
        Assert.Equal((false, 1f), (tc.postureHolder.activeSelf, Time.timeScale));
        Wait(2);
        Assert.Contains("txtTitle: Move", Show("tutorialWindow"));
        Assert.False(tc.btnTutorialWindowClose.gameObject.activeSelf); // the first time, only after its animation
        Wait(6);
        Assert.True(tc.btnTutorialWindowClose.gameObject.activeSelf && tc.tglDontShow.gameObject.activeSelf);
        // With the Don't Show toggle on before closing, a reload (attempt 2) brings back neither
        // the posture screen nor the tutorial.
        Run("tap tglDontShow");
        Assert.True(tc.tglDontShow.isOn);
        Run("tap btnTutorialWindowClose");
        Wait(8);
        Run("tap btnReload");
        Wait(4);
        Assert.Equal(2, LevelController.AttemptCount);
        Assert.False(TutorialController.Instance.postureHolder.activeSelf);
        Assert.False(TutorialController.Instance.tutorialWindow.gameObject.activeSelf);
    }

    [Fact]
    public void ATouchInTheTopHalfOnlyWarnsAndASwipeThereAfterAWallJumpBringsTheRightAndWrongTutorial()
    {
        StartLevel(1, 9);
        // y 1500 lies in the top half of the 1920-high screen, so this swipe neither registers a
        // touch nor moves the player; it only vibrates.
        Run("touch began 500 1500");
        Run("touch moved 700 1500");
        Wait(0.2f);
        Assert.Equal((false, 0f), (InputController.IsTouching, InputController.InputValue.x));
        Assert.True(Saw("[Vibrator]"));
        Run("touch ended 700 1500");
        Run("touch began 500 500");
        Run("touch moved 700 500");
        Wait(0.15f);
        Run("touch moved 720 700"); // onto the wall
        Wait(1.2f);
        Run("touch moved 300 700"); // off it
        Wait(0.1f);
        Assert.True(PlayerController.Instance.hasJumpedFromWall());
        // A swipe into the top half right after a wall jump sets the flag that forces the Right &
        // Wrong Way tutorial at the next start.
        Run("touch moved 300 1200");
        Assert.True(TutorialController.ForceRightNWrongTutorial);
        Run("touch ended 300 1200");
        Run("tap btnReload");
        Wait(4);
        Assert.Contains("txtTitle: Right & Wrong Way", Show("tutorialWindow"));
    }

    [Fact]
    public void Level21WithoutTheSmallJumpOfWorldOneSendsThePlayerBackToIt()
    {
        // Level 2-1 started without the world-one skill shows an alert, and accepting it loads
        // Main with world 1's canvas enabled.
        StartLevel(2, 1);
        Assert.Contains("needs the small jump", Show("alertWindow"));
        Run("tap alertWindow/btnOkay");
        Wait(4);
        Assert.Equal("Main", SceneController.GetCurrentSceneName());
        Assert.True(MenuController.Instance.worlds[0].worldCanvas.enabled);
    }

    [Fact]
    public void ANarrowDisplayShrinksTheMenuLevelButtonsAndWidensTheLevelView()
    {
        // 1080 by 2340 is narrower than 9:16, yet IsIphoneX stays false for it.
        Screen.SetResolution(1080, 2340, true);
        StartToMenu();
        Assert.False(Helper.IsIphoneX()); // an Android phone
        // On this screen the menu home scales to 0.91, and the level grid uses 140 by 140 cells.
        Assert.Equal(0.91f, MenuController.Instance.homeUI.localScale.x, 3);
        Run("tap world1/btnShow");
        Wait(1);
        var grid = Engine.AllObjects<LevelByBlock>().First(b => b.gameObject.activeInHierarchy).grid;
        Assert.Equal(new Vector2(140, 140), grid.cellSize);
        SceneController.LoadSceneByIndex(SceneController.GetBuildIndex(1, 9));
        Wait(1);
        // The orthographic size grows with the aspect: 56.25 * 2340 / 1080 / 2 = 60.9375.
        Assert.Equal(56.25f * 2340 / 1080 / 2, DeadzoneCamera.Instance.cam.orthographicSize, 2);
    }
}
