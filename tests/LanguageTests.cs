/*
 * Checks localization through the menu: picking German from the settings window's language window,
 * that choice surviving a Launch on the same data folder, the free stars countdown text, and a
 * translation whose parameters are filled in.
 */
using System;
using UnityEngine.StandIn;
using Xunit;

public class LanguageTests : GameTest
{
    [Fact]
    public void GermanFromTheLanguageWindowChangesTheTextsAndIsKeptAfterARestart()
    {
        StartToMenu();
        Run("tap btnSettings");
        Wait(1);
        Assert.Equal("Language: English", SettingsWindow.Instance.txtLanguage.text);
        Run("tap btnLanguage");
        Wait(1);
        Run("tap btnGerman");
        Wait(1);
        var settings = SettingsWindow.Instance;
        Assert.True(settings.uiMyElement.isVisible);
        Assert.Equal("Sprache: Deutsch", settings.txtLanguage.text);
        Assert.Equal("Soundeffekte: Ja", settings.txtSFX.text);
        Run("tap settingsWindow/btnClose");
        Wait(1);
        // Closing settings rebuilds the free stars text in the new language.
        Assert.StartsWith("Nächster Stern in ", FreeStars.Instance.txtNext.text);

        // The program ends and starts again on the same data folder.
        Launch();
        StartToMenu();
        // After Launch the language comes from saved data, before any window is opened.
        Assert.Equal("German", I2.Loc.LocalizationManager.CurrentLanguage);
        Run("tap btnSettings");
        Wait(1);
        Assert.Equal("Sprache: Deutsch", SettingsWindow.Instance.txtLanguage.text);
    }

    [Fact]
    public void FreeStarsTextShowsTheMinutesToTheNextStarThroughItsLocalizeCallback()
    {
        StartToMenu();
        // One star waiting, 70.5 minutes since the last: back in the app, the next one in 50 minutes.
        FreeStars.SetStarCollectedTime(DateTime.Now.AddMinutes(-70.5).Ticks.ToString());
        // Pause and resume make FreeStars recompute from the stored time: 70.5 minutes back gives
        // one star waiting and 50 minutes to the next.
        Run("pause");
        Run("resume");
        Assert.Equal("Next star in 50 min", FreeStars.Instance.txtNext.text);
        Assert.Contains("freeStars/txtStarCount: 1", Show());
    }

    [Fact]
    public void TranslationWithParamsComesBackWithTheParametersInPlace()
    {
        StartToMenu();
        Run("tap btnEnergy");
        Wait(1);
        // The 10 minutes comes from a parameter placed into the translated sentence.
        Assert.Contains("confirmWindow/txtMsg: Every try uses energy. When you run out, it refills after 10 minutes.", Show("confirmWindow"));
    }
}
