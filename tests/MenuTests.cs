/*
 * Plays the main menu through typed commands and checks what it shows and saves. It covers the
 * back key closing windows in order, the world and level lists, unlocking worlds with passes, the
 * level window's paging and star cost, pausing with its resume countdown, and the HUD counters.
 * StartWith writes a returning player's prefs before StartToMenu so the menu builds from them.
 * Nearly every tap is followed by a Wait so window animations finish before the next tap or Show.
 */
using System.Linq;
using AlmostThere.Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Jobs 2, 5, 6, 7, 8, 13 and 16: back button, world menu, level list, world unlock, level window, pause, HUD.</summary>
public class MenuTests : GameTest
{
    /// <summary>Saved progress of a returning player, then the start to the menu.</summary>
    void StartWith(params (string key, int value)[] saved)
    {
        // first_time=1 makes the start that of a player who has run the game before, with the
        // saved keys below.
        PlayerPrefs.SetInt("first_time", 1);
        // Keys are written in the given order, so a repeated key keeps its last value.
        foreach (var (key, value) in saved) PlayerPrefs.SetInt(key, value);
        StartToMenu();
    }

    /// <summary>
    /// The name is the level number as shown on its button, two digits such as 01.
    /// </summary>
    static LevelButtonHolder Level(string no) { return Commands.Find("buttonHolder/" + no).GetComponent<LevelButtonHolder>(); }

    [Fact]
    public void BackClosesTheTopWindowAndOnTheMenuAsksToQuit()
    {
        StartToMenu();
        Run("tap btnPlay"); Wait(1);
        Run("tap 01"); Wait(1);
        // The first Escape closes the level window, and the second leaves the world list for home.
        Run("key Escape"); Wait(1);
        Assert.False(MenuController.Instance.levelWindow.myOwnUI.isVisible);
        Run("key Escape"); Wait(1);
        Assert.True(MenuController.Instance.homeUI.gameObject.activeSelf);
        // On the home screen Escape asks to quit, and another Escape closes that dialog without
        // quitting.
        Run("key Escape"); Wait(1);
        Assert.Contains("Do you really want to quit?", Show("confirmWindow"));
        Run("key Escape"); Wait(1);
        Assert.False(ConfirmWindow.Instance.myElement.isVisible);
        Assert.False(Engine.QuitRequested);
        Run("key Escape"); Wait(1);
        // Only the okay button in the quit dialog asks the engine to quit.
        Run("tap confirmWindow/btnOkay");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void PlayOpensTheLastPlayedWorldAndHomeGoesBack()
    {
        // With world 3 last played and its level 1 unlocked, Play opens world 3, index 2 in
        // worlds.
        StartWith(("last_played_world", 3), ("luw_3", 1));
        var worlds = MenuController.Instance.worlds;
        Run("tap btnPlay"); Wait(1);
        Assert.True(worlds[2].worldCanvas.enabled);
        Run("tap world2/btnShow"); Wait(1);
        // Showing world 2 enables its canvas alone.
        Assert.Equal(new[] { false, true, false }, worlds.Select(w => w.worldCanvas.enabled));
        Assert.Contains("world2/worldCanvas/levelsHolder/levelByBlockPrefab(Clone)/buttonHolder/01", Show());
        Run("tap btnHome"); Wait(1);
        Assert.True(MenuController.Instance.homeUI.gameObject.activeSelf);
        Assert.All(worlds, w => Assert.False(w.worldCanvas.enabled));
    }

    [Fact]
    public void LevelListShowsCostBlocksLocksAndStars()
    {
        StartWith(("luw_1", 3), ("ls_2", 3), ("ls_3", 1));
        Run("tap world1/btnShow"); Wait(1);
        string list = Show("world1");
        // Costs 00 to 03 each appear with sprite 1 after them.
        foreach (var cost in new[] { "00", "01", "02", "03" }) Assert.Contains("txtCost: " + cost + " <sprite=1>", list);
        Assert.Contains("buttonHolder/21/txtLevelNo: 21", list);
        // Stars are read by alpha, 1 for lit and 0.3 for dimmed, following the values saved for
        // each level.
        Assert.Equal(1f, Level("01").imgRightStar.color.a);
        Assert.Equal(1f, Level("02").imgLeftStar.color.a);
        Assert.Equal(0.3f, Level("02").imgMiddleStar.color.a);
        Assert.True(Level("03").imgDashedBorder.gameObject.activeSelf);
        Assert.Equal(0.3f, Level("03").imgLeftStar.color.a);
        Assert.True(Level("04").imgLineBorder.gameObject.activeSelf);
        // Level 5 has neither border.
        Assert.False(Level("05").imgLineBorder.gameObject.activeSelf || Level("05").imgDashedBorder.gameObject.activeSelf);
    }

    [Fact]
    public void APassUnlocksAWorld()
    {
        // Two passes are owned and two were ever gained.
        StartWith(("pass_count", 2), ("pass_count_total", 2));
        Run("tap world2/btnShow"); Wait(1);
        Run("tap btnUnlock"); Wait(1);
        Run("tap confirmWindow/btnOkay"); Wait(1);
        // One pass is spent, world 2 gets its first level, and its unlock button is disabled.
        Assert.Equal(1, StoreItems.Instance.currentPassCount);
        Assert.True(SceneController.GetWorldUnlockedWithPass(2));
        Assert.Equal(1, SceneController.GetLevelUnlockedInWorld(2));
        Assert.False(MenuController.Instance.worlds[1].btnUnlock.interactable);
        Assert.Contains("txtUnlockButton: Unlocked", Show("world2"));
    }

    [Fact]
    public void UnlockWithoutAPassLeadsToTheShop()
    {
        StartToMenu();
        Run("tap world3/btnShow"); Wait(1);
        Run("tap btnUnlock"); Wait(1);
        Run("tap confirmWindow/btnOkay"); Wait(1);
        // A fresh player has no passes, so the confirm leads to this alert and then the shop, and
        // world 3 stays locked with 0 levels.
        Assert.Contains("You don't have any Passes", Show("alertWindow"));
        Run("tap alertWindow/btnOkay"); Wait(1);
        Assert.True(ShopWindow.Instance.uiMyElement.isVisible);
        Assert.False(SceneController.GetWorldUnlockedWithPass(3));
        Assert.Equal(0, SceneController.GetLevelUnlockedInWorld(3));
    }

    [Fact]
    public void LevelWindowPagesAndPlayPaysTheCost()
    {
        StartWith(("luw_1", 5), ("ls_6", 2), ("star_count", 4), ("star_count_total", 4));
        // The window for World 1-5 reads the keys ending in 6, as the best time of 00:03:500 from
        // bt_6=3.5 and its second star show.
        PlayerPrefs.SetFloat("bt_6", 3.5f);
        var window = MenuController.Instance.levelWindow;
        Run("tap btnPlay"); Wait(1);
        Run("tap 05"); Wait(1);
        Assert.Contains("txtTitle: World 1-5", Show("levelWindow"));
        Assert.Contains("txtTime: Best: 00:03:500", Show("levelWindow"));
        Assert.True(window.uiFirstInner.img2ndStar.gameObject.activeSelf);
        Assert.False(window.uiFirstInner.img3rdStar.gameObject.activeSelf);
        Run("tap levelWindow/btnNext"); Wait(1);
        Assert.Contains("txtTitle: World 1-6", Show("levelWindow"));
        // Level 6 is still locked and costs one star.
        Assert.Contains("txtPlayButton: Unlock: 01<sprite=1>", Show("levelWindow"));
        Run("tap levelWindow/btnPrevious"); Wait(1);
        Assert.Contains("txtTitle: World 1-5", Show("levelWindow"));
        Run("tap levelWindow/btnClose"); Wait(1);
        Assert.False(window.myOwnUI.isVisible);
        Run("tap 06"); Wait(1);
        // Play spends that star, 4 down to 3, unlocks level 6 and loads Level 1-6 within the 5 s
        // wait.
        Run("tap levelWindow/btnPlay"); Wait(5);
        Assert.Equal(3, StoreItems.Instance.currentStarCount);
        Assert.Equal(6, SceneController.GetLevelUnlockedInWorld(1));
        Assert.Equal("Level 1-6", SceneController.GetCurrentSceneName());
    }

    [Fact]
    public void PlayWithTooFewStarsIsRefused()
    {
        StartWith(("luw_1", 5), ("star_count", 1), ("star_count_total", 1));
        Run("tap btnPlay"); Wait(1);
        Run("tap 06"); Wait(1);
        Assert.Contains("Unlock: 02<sprite=1>", Show("levelWindow")); // doubled: level 5 not completed
        // Refused, so the star count, unlocked level and scene all stay, and Play remains tappable
        // for another try.
        Run("tap levelWindow/btnPlay"); Wait(3);
        Assert.Contains("Not Enough Stars", Show("alertWindow"));
        Assert.Equal(1, StoreItems.Instance.currentStarCount);
        Assert.Equal(5, SceneController.GetLevelUnlockedInWorld(1));
        Assert.Equal("Main", SceneController.GetCurrentSceneName());
        Assert.True(MenuController.Instance.levelWindow.btnPlay.interactable);
    }

    [Fact]
    public void PauseShowsTheLevelAndResumesAfterTheCountdown()
    {
        StartLevel(1, 5);
        Run("tap btnPause"); Wait(1);
        string pause = Show("pauseWindow");
        Assert.Contains("txtLevel: World 1-5", pause);
        Assert.Contains("txtAttempt: Attempt: 1", pause);
        Assert.Contains("txtStarInfo: ▲: 00:04:000", pause);
        Assert.Contains("My Best: --:--:---", pause);
        // The open pause window stops time with a time scale of 0.
        Assert.Equal(0, Time.timeScale);
        Run("tap settingsButton/btnSettings"); Wait(1);
        Assert.True(SettingsWindow.Instance.uiMyElement.isVisible);
        Run("key Escape"); Wait(1);
        Run("tap pauseWindow/btnResume"); Wait(1);
        // The resume countdown ends on Go with time still stopped, and 2 s later time runs again.
        Assert.Contains("txtUnpauseTimer: Go", Show());
        Assert.Equal(0, Time.timeScale);
        Wait(2);
        Assert.Equal(1, Time.timeScale);
        // Going to the background and back during play starts the countdown again, so 1.8 s later
        // it still shows Go with time stopped.
        Run("pause"); Run("resume"); Wait(1.8f);
        Assert.Contains("txtUnpauseTimer: Go", Show());
        Assert.Equal(0, Time.timeScale);
        Wait(2);
        Run("tap btnPause"); Wait(1);
        Run("tap pauseWindow/btnRestart"); Wait(3);
        // Restart counts a second attempt.
        Assert.Equal(2, LevelController.AttemptCount);
        Run("tap btnPause"); Wait(1);
        Run("tap pauseWindow/btnQuit"); Wait(3);
        Assert.Equal("Main", SceneController.GetCurrentSceneName());
    }

    [Fact]
    public void HudCountsExplainThemselvesAndAnimateGainAndSpend()
    {
        StartToMenu();
        // Each HUD counter opens a confirm explaining it whose okay leads to the shop, and Escape
        // closes the shop before the next counter.
        foreach (var (button, title) in new[] { ("btnStar", "Stars"), ("btnPass", "Pass"), ("btnEnergy", "Energy") })
        {
            Run("tap " + button); Wait(1);
            Assert.Contains("txtTitle: " + title, Show("confirmWindow"));
            Run("tap confirmWindow/btnOkay"); Wait(1);
            Assert.True(ShopWindow.Instance.uiMyElement.isVisible);
            Run("key Escape"); Wait(1);
        }
        var hud = StoreItems.Instance;
        Run("tap btnLeaderboardCircuit"); // a debug button, off in the scene
        Assert.True(Saw("no active, interactable button btnLeaderboardCircuit"));
        // as the shop's ad and the level window call them
        StoreItems.AnimateStarIncrease(5, hud.transform); Wait(0.5f);
        // Half a second in, the gain has not yet reached the count, and 4 s later it shows 5 of
        // 20.
        Assert.Equal(0, hud.currentStarCount);
        Wait(4);
        Assert.Equal("5<size=26>/20</size>", hud.txtStarCount.text);
        StoreItems.AnimateStarDecrease(5); Wait(0.5f);
        // A decrease takes effect at once and shows -05 with the star sprite, hidden again within
        // 3 s.
        Assert.Equal("0<size=26>/20</size>", hud.txtStarCount.text);
        Assert.Contains("txtStarDecrease: -05<sprite=1>", Show("hud"));
        Wait(3);
        Assert.False(hud.txtStarDecrease.gameObject.activeSelf);
    }
}
