/*
 * Exercises the shop, purchases, ads, energy and free stars through fake store and ad services.
 * FakeStore approves purchases on demand and FakeAds can report no fill. Other tests rewrite saved
 * timestamps to move the real clock's effect forward, and pause and resume commands make the
 * time-based refills recompute from them. Counts are read from StoreItems and compared with its
 * limit constants and with the text the windows show.
 */
using System;
using System.IO;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Shop, ads, energy, free stars and the discount (JOBS 12's ad, 16-21).</summary>
public class ShopTests : GameTest
{
    StoreItems Items { get { return StoreItems.Instance; } }

    [Fact]
    public void BuyingInTheShopIsAnsweredUnpaidAndGivesNothing()
    {
        StartToMenu();
        Run("tap btnShop");
        Assert.Contains("txtStarPrice: 0.99 USD", Show("shopWindow"));
        // Without an approval from the fake store, a purchase ends in a Purchase Failed alert,
        // leaving stars at 0 and no purchase recorded.
        Run("tap btnPurchaseStar");
        Wait(1);
        Assert.Contains("alertWindow/txtTitle: Purchase Failed", Show("alertWindow"));
        Assert.Equal(0, Items.getStarCount());
        Assert.False(ShopWindow.HasMadePurchase());
    }

    [Fact]
    public void ApprovedPurchasesGiveTheirItemsAndUnlimitedLiftsTheLimitAndHidesEnergy()
    {
        StartToMenu();
        Run("tap btnShop");
        // Approving the 20-star product gives 20 stars, and after it the energy holder is hidden.
        FakeStore.ApprovePurchase(IAPManager.IAP_20_STARS);
        Wait(1);
        Assert.Contains("alertWindow/txtTitle: Purchase Complete", Show("alertWindow"));
        Assert.Equal(20, Items.getStarCount());
        Assert.Equal("20", Items.txtStarCount.text);
        Assert.False(Items.rectEnergyHolder.gameObject.activeSelf);

        // The unlimited product raises stars and passes to their after-purchase maximums.
        FakeStore.ApprovePurchase(IAPManager.IAP_UNLIMITED_DISCOUNT);
        Assert.Equal(StoreItems.STAR_MAX_LIMIT_AFTER_PURCHASE, Items.getStarCount());
        Assert.Equal(StoreItems.PASS_MAX_LIMIT_AFTER_PURCHASE, Items.getPassCount());
    }

    [Fact]
    public void EnergyAtZeroShowsTheWindowWhoseAdRefillsItThenAnInterstitialRefillsIt()
    {
        StartLevel(1, 5);
        // Energy is set to 0 before a reload so the restart finds none and pauses on the energy
        // window. Its countdown starts at 09:5x, just under ten minutes.
        Items.updateEnergyCount(0);
        Run("tap btnReload"); // the level starts again with no energy left
        Wait(3);
        var window = EnergyRequiredWindow.Instance;
        Assert.True(window.myElement.isVisible);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("Energy refills in <color=#D25353>09:5", Show("energyRequiredWindow"));

        // The window's ad refills energy to MAX_ENERGY_VIDEO, hides the window and sets time scale
        // back to 1.
        Run("tap energyRequiredWindow/btnWatchAds");
        Wait(5);
        Assert.Equal(StoreItems.MAX_ENERGY_VIDEO, Items.currentEnergyCount);
        Assert.False(window.myElement.isVisible);
        Assert.Equal(1f, Time.timeScale);

        // at zero again at a restart five minutes (of the real clock) after that ad: an interstitial refills it
        AdsController.LastShowedAdsAt = DateTime.Now.AddMinutes(-5);
        Items.updateEnergyCount(0);
        Run("tap btnReload");
        // With the last ad five minutes back, the next empty restart plays an interstitial instead
        // of showing the window. It fills energy to MAX_ENERGY_INTERSTITIAL.
        Wait(8);
        Assert.True(Saw("[Ads] showing interstitial"));
        Assert.False(EnergyRequiredWindow.Instance.myElement.isVisible);
        Assert.Equal(StoreItems.MAX_ENERGY_INTERSTITIAL, Items.currentEnergyCount);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void EnergyRefillsByTimeAndANotificationSaysWhen()
    {
        StartToMenu();
        Items.updateEnergyCount(0);
        // Starting the energy clock and then pausing schedules the Energy Refilled notification.
        Items.startCountingEnergyTime();
        Run("pause");
        Assert.True(Saw("scheduled \"Energy Refilled\""));
        // eleven minutes away
        PlayerPrefs.SetString(StoreItems.ENERGY_COUNT_STARTED_AT, DateTime.Now.AddMinutes(-11).Ticks.ToString());
        // The start time has been moved 11 minutes back, past the ten-minute countdown, so resume
        // refills energy to MAX_ENERGY_VIDEO.
        Run("resume");
        Assert.Equal(StoreItems.MAX_ENERGY_VIDEO, Items.getEnergyCount());
        Assert.Contains("hud/rectEnergyHolder/txtEnergyCount: 240s", Show("hud"));
    }

    [Fact]
    public void TheShopsAdGivesTheFreeStarsAndRestartsTheirClockWithTheMusicMutedMeanwhile()
    {
        StartToMenu();
        // The ad mutes the music (-80) while it plays and restores the earlier volume afterwards.
        float music = SettingsWindow.GetMusicVolume();
        Assert.Equal(2, FreeStars.GetCurrentStarCount());
        Run("tap btnShop");
        Run("tap shopWindow/btnWatchAds");
        Wait(1);
        Assert.Equal(-80f, SettingsWindow.GetMusicVolume());
        Wait(8);
        Assert.Equal(music, SettingsWindow.GetMusicVolume());
        // The two waiting free stars move into the star count, and the free-star count and badge
        // drop to zero. The ad button stays disabled until the next star.
        Assert.Equal(2, Items.getStarCount());
        Assert.Equal(0, FreeStars.GetCurrentStarCount());
        Assert.False(FreeStars.Instance.starCountBadge.activeSelf);
        Assert.Contains("shopWindow/txtFreeStarNextTime: Next star in 35 min", Show("shopWindow"));
        Assert.False(ShopWindow.Instance.btnWatchAds.interactable);
    }

    [Fact]
    public void FreeStarsComeOneAnHourUpToFiveWithTheBadgeAndTheTimeToTheNext()
    {
        StartToMenu();
        var free = FreeStars.Instance;
        Assert.True(free.starCountBadge.activeSelf);
        Assert.Equal("2", free.txtStarCount.text);
        Assert.Contains("freeStars/txtNext: Next star in 35 min", Show("freeStars"));
        // Stars come one per full hour since the collected time. 3 h 50 min back gives 3 stars,
        // with 10 min left to the 4-hour mark.
        FreeStars.SetStarCollectedTime(DateTime.Now.AddHours(-3).AddMinutes(-50).Ticks.ToString());
        Run("pause");
        Run("resume");
        Assert.Equal("3", free.txtStarCount.text);
        Assert.Contains("freeStars/txtNext: Next star in 10 min", Show("freeStars"));
        // Nine hours would give 9, but the count stops at 5, and once the cap is reached no
        // next-star time is shown. Here pause alone updates it.
        FreeStars.SetStarCollectedTime(DateTime.Now.AddHours(-9).Ticks.ToString());
        Run("pause");
        Assert.Equal("5", free.txtStarCount.text);
        Assert.Equal(string.Empty, free.txtNext.text);
    }

    [Fact]
    public void DuringTheSignUpOfferThePricesAreDiscountedAndRestoreFindsNothing()
    {
        StartToMenu();
        Run("tap btnShop");
        string shop = Show("shopWindow");
        // During the sign-up offer, each discounted product shows its full price next to a lower
        // one.
        Assert.Contains("txt4PassesPriceBeforeDiscount: 2.99 USD", shop);
        Assert.Contains("txt4PassesPrice: 1.49 USD", shop);
        Assert.Contains("txtUnlimitedPriceBeforeDiscount: 5.99 USD", shop);
        Assert.Contains("txtUnlimitedPrice: 2.99 USD", shop);
        // Right after launch the offer shows 23h 59m left.
        Assert.Contains("txtOfferEndsInPass: Offer ends in 23h 59m", shop);
        Run("tap btnPurchase4Pass");
        // Tapping the four-pass product asks for its discounted product id. The fake store does
        // not approve it, so no passes arrive.
        Assert.True(Saw("purchase of " + IAPManager.IAP_4_PASSES_DISCOUNT + " asked"));
        Run("tap alertWindow/btnOkay");
        Run("tap btnRestore");
        Wait(1);
        Assert.True(Saw("nothing to restore"));
        Assert.Equal(0, Items.getPassCount());
    }

    [Fact]
    public void AnEventOfferFromRemoteSettingsShowsItsTimeLeftAndTheMenuNagsAboutIt()
    {
        // The end time is written to the minute, so a little under 72 h remain, shown as 2d 23h.
        // The \\n in the expected text is a literal backslash and n, not a line break.
        File.WriteAllText(Path.Combine(DataPath, "remote-settings.txt"),
            "DiscountEndsIn=" + DateTime.Now.AddDays(3).ToString("yyyy-MM-dd HH:mm") + "\n");
        StartToMenu();
        Assert.Contains("discountOffer/txtOfferEndsIn: Offer ends in \\n2d 23h", Show("discountOffer"));
        // the nag comes once world 1 is past its tenth level
        SceneController.SetLevelUnlockedInWorld(1, 11, false, false);
        SceneController.LoadScene("Main");
        Wait(2);
        Assert.Contains("confirmWindow/txtTitle: Discount Available", Show("confirmWindow"));
        Run("tap confirmWindow/btnOkay");
        Wait(1);
        Assert.True(ShopWindow.Instance.uiMyElement.isVisible);
    }

    [Fact]
    public void WithNoAdLoadedTheShopsAdGivesAMessageAndNothingElse()
    {
        // With no ad fill, the shop's ad gives up after waiting and shows No Ads Available,
        // leaving stars at 0 and the button usable.
        FakeAds.NoFill = true;
        StartToMenu();
        Run("tap btnShop");
        Run("tap shopWindow/btnWatchAds");
        Wait(16);
        Assert.Contains("alertWindow/txtTitle: No Ads Available", Show("alertWindow"));
        Assert.Equal(0, Items.getStarCount());
        Assert.True(ShopWindow.Instance.btnWatchAds.interactable);
    }

    [Fact]
    public void TheCompletedWindowsAdGivesTheLevelsStarsAgain()
    {
        StartLevel(1, 10);
        // a slow run (a stop on the way) wins one star
        Run("touch began 300 500");
        Run("touch moved 700 500");
        Wait(0.3f);
        // Lifting the finger stops the run for four seconds, so the finishing time misses the
        // faster star times.
        Run("touch ended 700 500");
        Wait(4);
        Run("touch began 300 500");
        Run("touch moved 700 500");
        Wait(8);
        // The completed window offers an ad for the stars won, here 1. Watching it adds that many
        // and refills energy to MAX_ENERGY_VIDEO.
        Assert.Contains("btnAds/txtButtonAds: Watch Ad for 1<sprite=1>", Show("levelCompletedWindow"));
        int stars = Items.getStarCount();
        Run("tap btnAds");
        Wait(8);
        Assert.Equal(stars + 1, Items.getStarCount());
        Assert.Equal(StoreItems.MAX_ENERGY_VIDEO, Items.currentEnergyCount);
    }
}
