/*
 * Drives the menu windows with scripted taps and key presses, then checks visibility, shown text,
 * callback counts and the current scene. Each test starts from the menu, and OpenLevelWindow is
 * the shared path to a visible level window. Wait(1) after an action gives the windows time before
 * their results are checked.
 */
using UnityEngine;
using Xunit;

/// <summary>Windows open and close through DoozyUI's UIElement; the game goes on in their in/out finished events.</summary>
public class WindowTests : GameTest
{
    LevelWindow OpenLevelWindow(string level)
    {
        StartToMenu();
        Run("tap btnPlay");
        Wait(1);
        Run("tap " + level);
        Wait(1);
        var window = One<LevelWindow>();
        Assert.True(window.myOwnUI.isVisible);
        return window;
    }

    [Fact]
    public void PlayOnAnUnlockedLevelLoadsItOnceTheWindowIsOut()
    {
        var window = OpenLevelWindow("01");
        Assert.Contains("levelWindow/uiFirst/txtTitle: World 1-1", Show("levelWindow"));
        Run("tap levelWindow/btnPlay");
        // The window is already hidden here, yet the scene is still Main, because the load only
        // runs once the out animation has finished.
        Assert.False(window.myOwnUI.isVisible);
        Assert.Equal("Main", SceneController.GetCurrentSceneName());
        Wait(1);
        Assert.Equal("Level 1-1", SceneController.GetCurrentSceneName());
    }

    [Fact]
    public void AlertOkayCallsItsCallbackAndClosesIt()
    {
        StartToMenu();
        int called = 0;
        AlertWindow.ShowMsg("Message", "Title", "Okay", () => called++);
        Wait(1);
        Assert.Contains("alertWindow/txtTitle: Title", Show("alertWindow"));
        Run("tap alertWindow/btnOkay");
        Wait(1);
        Assert.Equal(1, called);
        Assert.False(AlertWindow.Instance.myElement.isVisible);
        // The alert must also be gone from the Show() output, not just hidden.
        Assert.DoesNotContain("alertWindow", Show());
    }

    [Fact]
    public void ConfirmCancelCallsTheCancelCallbackOnly()
    {
        StartToMenu();
        int okay = 0, cancel = 0;
        ConfirmWindow.ShowMsg("Sure?", "Title", "Yes", "No", () => okay++, () => cancel++);
        Wait(1);
        Assert.Contains("confirmWindow/txtCancelButton: No", Show("confirmWindow"));
        Run("tap confirmWindow/btnCancel");
        Wait(1);
        // Comparing both counters as a tuple also proves the okay callback never ran.
        Assert.Equal((0, 1), (okay, cancel));
        Assert.False(ConfirmWindow.Instance.myElement.isVisible);
    }

    [Fact]
    public void BackButtonClosesOnlyTheWindowOnTopOfTheBackStack()
    {
        var window = OpenLevelWindow("01");
        int called = 0;
        AlertWindow.ShowMsg("Message", "Title", "Okay", () => called++);
        Wait(1);
        // Escape closes only the alert on top, and the test expects its okay callback to run.
        Run("key Escape");
        Wait(1);
        Assert.Equal(1, called);
        Assert.False(AlertWindow.Instance.myElement.isVisible);
        Assert.True(window.myOwnUI.isVisible);
        // A second Escape closes the level window, and the game stays on Main.
        Run("key Escape");
        Wait(1);
        Assert.False(window.myOwnUI.isVisible);
        Assert.Equal("Main", SceneController.GetCurrentSceneName());
    }
}
