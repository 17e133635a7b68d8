/*
 * Keeps the player's star, pass and energy counts, stores them in PlayerPrefs, mirrors stars and
 * passes to cloud key-value storage through NPBinding, and shows them in the HUD labels. Start
 * sets up the singleton, reads the energy tuning from RemoteSettings and wires the three HUD
 * buttons to a confirm window that leads to the shop. Energy is measured in seconds of play:
 * startCountingEnergyTime stamps the clock, deductEnergyTime subtracts the elapsed seconds, and
 * LevelStarted picks an ad to refill it when it reaches zero. Stars are awarded by pooled objects
 * that fly to the counter, each arrival adding one, and InitialCloudSync reconciles local and
 * cloud values by comparing lifetime totals.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using DoozyUI;
using DG.Tweening;
using I2.Loc;
using System;
using UnityEngine.Analytics;

/// <summary>
/// Only the first instance to run Start becomes Instance and wires the buttons; later instances
/// skip all setup.
/// </summary>
public class StoreItems : MonoBehaviour
{
    public TextMeshProUGUI txtPassCount;
    public TextMeshProUGUI txtStarCount;
    public TextMeshProUGUI txtEnergyCount;
    public TextMeshProUGUI txtStarDecrease;
    public RectTransform rectStarHolder;
    public RectTransform rectPassHolder;
    public RectTransform rectEnergyHolder;
    public Button btnStar;
    public Button btnEnergy;
    public Button btnPass;
    /// <summary>
    /// Counts stars requested by AnimateStarIncrease that have not arrived yet, across overlapping
    /// calls; input stays blocked until it drops back to 0.
    /// </summary>
    int starsBeingAddedTotal = 0;
    /// <summary>
    /// Counts stars launched but not yet arrived; it shortens both flight time and spawn spacing
    /// while many are in the air.
    /// </summary>
    int starsBeingAdded = 0;
    [HideInInspector]
    public int currentStarCount;
    /// <summary>
    /// Non-buyers are capped at 20 stars; buyers are capped at 999, as chosen by getMaxStar.
    /// </summary>
    const int STAR_MAX_LIMIT_BEFORE_PURCHASE = 20;
    public const int STAR_MAX_LIMIT_AFTER_PURCHASE = 999;
    /// <summary>
    /// The "Coin Added Master" clip plays at most once every 2 unscaled seconds.
    /// </summary>
    const float RECEVIED_STAR_CLIP_DELAY = 2f;
    /// <summary>
    /// Window after the master clip in which follow-up clips play; also the base spacing between
    /// star spawns.
    /// </summary>
    const float RECEVIED_STAR_CLIP_LENGTH = 0.4f;

    [HideInInspector]
    public int currentPassCount;
    public const int PASS_MAX_LIMIT_AFTER_PURCHASE = 99;

    [HideInInspector]
    public int currentEnergyCount;
    /// <summary>
    /// Time.time of the last energy stamp, used only for in-session deductions; the persisted
    /// wall-clock stamp drives the refill timer.
    /// </summary>
    public float energyTimeStartedAt;
    /// <summary>
    /// Seconds of energy granted after a reward video, and the starting amount for a fresh install.
    /// </summary>
    public static int MAX_ENERGY_VIDEO = 240;
    public static int MAX_ENERGY_INTERSTITIAL = 160;
    /// <summary>
    /// Seconds after the last energy stamp before energy refills to full.
    /// </summary>
    public static int ENERGY_REFILLS_AFTER = 600;
    public static int ENERGY_VIDEO_MIN_TIME_IN_REAL_SECOND = 240;
    public static int ENERGY_INTERSTITIAL_MIN_TIME_IN_REAL_SECOND = 160;
    public static bool ENERGY_TURN_OFF_VIDEO = false;
    public static bool ENERGY_TURN_OFF_INTERSTITIAL = false;
    /// <summary>
    /// Static, so once the energy window has been shown it stays set for the rest of the process,
    /// across scene loads.
    /// </summary>
    static bool ShowedEnergyWindowAlready = false;

    public PoolManager starPool;
    public UIElement storeElement;

    /// <summary>
    /// PlayerPrefs keys; the star and pass keys double as cloud keys.
    /// </summary>
    public const string STAR_COUNT = "star_count";
    public const string STAR_COUNT_TOTAL = "star_count_total";
    public const string PASS_COUNT = "pass_count";
    public const string PASS_COUNT_TOTAL = "pass_count_total";
    public const string ENERGY_COUNT = "energy_count";
    public const string ENERGY_COUNT_STARTED_AT = "energy_count_start";

    public static StoreItems Instance;

    void Start()
    {
        if (Instance == null)
        {
            Instance = this;
            currentStarCount = getStarCount();
            currentPassCount = getPassCount();

            // The remote key spelling must match the remote configuration exactly, and the
            // fallback is the literal 600 rather than the field's current value.
            ENERGY_REFILLS_AFTER = RemoteSettings.GetInt("EnergyRifillsAfter", 600);
            MAX_ENERGY_VIDEO = RemoteSettings.GetInt("MaxEnergyVideo", MAX_ENERGY_VIDEO);
            MAX_ENERGY_INTERSTITIAL = RemoteSettings.GetInt("MaxEnergyInterstitial", MAX_ENERGY_INTERSTITIAL);
            ENERGY_VIDEO_MIN_TIME_IN_REAL_SECOND = RemoteSettings.GetInt("EnergyWaitForVideo", ENERGY_VIDEO_MIN_TIME_IN_REAL_SECOND);
            ENERGY_INTERSTITIAL_MIN_TIME_IN_REAL_SECOND = RemoteSettings.GetInt("EnergyWaitForInterstitial", ENERGY_INTERSTITIAL_MIN_TIME_IN_REAL_SECOND);
            // Set here instead of read remotely; while it stays true, checkIfAdsShouldBeShown
            // takes its interstitial branch whenever energy is zero.
            ENERGY_TURN_OFF_VIDEO = true;
            ENERGY_TURN_OFF_INTERSTITIAL = RemoteSettings.GetBool("EnergyTurnOffInterstitial", false);

            // Runs before getEnergyCount so an expired refill timer rewrites the stored energy to
            // full before it is loaded.
            setInitialEnergy();
            // Buyers have no energy limit, so the counter is hidden and currentEnergyCount stays
            // at 0; checkIfAdsShouldBeShown returns early for them.
            if (ShopWindow.HasMadePurchase())
            {
                hideEnergyCount();
            }
            else
            {
                currentEnergyCount = getEnergyCount();
            }

            btnEnergy.onClick.AddListener(delegate
            {
                // Integer division turns seconds into whole minutes for the message: 600 becomes
                // "10", 90 becomes "1".
                ConfirmWindow.ShowMsg(Helper.GetTranslationWithParams("Energy Timer Text", new string[1] { (ENERGY_REFILLS_AFTER / 60).ToString() }), LocalizationManager.GetTranslation("Energy Timer"), LocalizationManager.GetTranslation("Shop"), LocalizationManager.GetTranslation("Close"), delegate
                {
                    // In the menu scene the menu's own shop button is reused; inside a level the
                    // level canvas is handed to the shop window before the shop opens.
                    if(MenuController.Instance != null)
                    {
                        MenuController.Instance.btnShop.onClick.Invoke();
                    }
                    else if (LevelController.Instance != null)
                    {
                        ShopWindow.Instance.addObjectThatNeedClosing(LevelController.Instance.canvas.gameObject);
                        ShopWindow.Instance.show();
                    }
                }, delegate
                {
                });
            });

            // Same shop flow as the energy button, with star texts.
            btnStar.onClick.AddListener(delegate
            {
                ConfirmWindow.ShowMsg(LocalizationManager.GetTranslation("Star Text"), LocalizationManager.GetTranslation("Star"), LocalizationManager.GetTranslation("Shop"), LocalizationManager.GetTranslation("Close"), delegate
                {
                    if (MenuController.Instance != null)
                    {
                        MenuController.Instance.btnShop.onClick.Invoke();
                    }
                    else if (LevelController.Instance != null)
                    {
                        ShopWindow.Instance.addObjectThatNeedClosing(LevelController.Instance.canvas.gameObject);
                        ShopWindow.Instance.show();
                    }
                }, delegate
                {
                });
            });

            // Same shop flow again, with pass texts.
            btnPass.onClick.AddListener(delegate
            {
                ConfirmWindow.ShowMsg(LocalizationManager.GetTranslation("Pass Text"), LocalizationManager.GetTranslation("Pass"), LocalizationManager.GetTranslation("Shop"), LocalizationManager.GetTranslation("Close"), delegate
                {
                    if (MenuController.Instance != null)
                    {
                        MenuController.Instance.btnShop.onClick.Invoke();
                    }
                    else if (LevelController.Instance != null)
                    {
                        ShopWindow.Instance.addObjectThatNeedClosing(LevelController.Instance.canvas.gameObject);
                        ShopWindow.Instance.show();
                    }
                }, delegate
                {
                });
            });
            // Fills the labels once the counts and energy state are loaded.
            updateInfo();
        }
    }
    /// <summary>
    /// On resume, refill energy if the timer expired, redraw and reset notifications; on pause,
    /// schedule a refill notification only for non-buyers who are out of energy.
    /// </summary>
    void OnApplicationPause(bool pauseState)
    {
        if (!pauseState)
        {
            setInitialEnergy();
            updateInfo();
            NotificationController.Reset();
        }
        else
        {
            if (!ShopWindow.HasMadePurchase())
            {
                if (currentEnergyCount == 0)
                {
                    NotificationController.CreateEnergyRefillNotification();
                }
            }
        }
    }
    public static void Show()
    {
        // Unlike Hide, this has no null check, so it needs a live Instance.
        Instance.storeElement.Show(false);
    }
    public static void Hide()
    {
        if(Instance == null)
        {
            return;
        }
        Instance.storeElement.Hide(false);
    }
    public static void AnimateStarIncrease(int starCount, Transform transAnimateFrom, float delay = 0, Action onComplete = null)
    {
        // The coroutine runs on the singleton, so it lives as long as that object rather than the
        // caller.
        Instance.StartCoroutine(Instance._AnimateStarIncrease(starCount, transAnimateFrom, delay, onComplete));
    }
    IEnumerator _AnimateStarIncrease(int starCount, Transform transAnimateFrom, float delay, Action onComplete = null)
    {
        // Input is blocked from the start and released only when the last outstanding star of all
        // overlapping calls lands.
        AllTimeCanvas.Instance.startBlockingAllActions();
        // Realtime waits and SetUpdate(true) tweens keep the animation running while timeScale is
        // 0.
        yield return new WaitForSecondsRealtime(delay);
        starsBeingAddedTotal += starCount;
        for (int i = 0; i < starCount; i++)
        {
            starsBeingAdded++;
            Transform star = starPool.retrieveObject().transform;
            star.position = transAnimateFrom.position;
            star.rotation = Quaternion.identity;
            star.gameObject.SetActive(true);
            MasterAudio.PlaySoundAndForget("Coin Appeared");
            HapticVibration.TriggerSelection();

            // Later stars fly faster so they arrive in close succession: with 1 star in flight the
            // duration is 1.6 s, with 3 it is 1.2 s.
            float duration = 1.8f - (starsBeingAdded * 0.2f);
            star.localScale = Vector3.one * 1.7f;
            star.DOMove(txtStarCount.transform.position, duration).SetUpdate(true).SetEase(Ease.InOutCubic).OnComplete(delegate
            {
                star.gameObject.SetActive(false);
                // Every arriving star adds and saves one star through increaseStarCount.
                increaseStarCount(1);
                HapticVibration.TriggerSelection();
                Helper.PopTransform(rectStarHolder.transform, 0f, 1.1f, 0.1f, 0.1f);
                // lastStarRecievedClipPlayed starts at -99, so the first arrival always plays the
                // master clip.
                if (Time.unscaledTime > lastStarRecievedClipPlayed + RECEVIED_STAR_CLIP_DELAY)
                {
                    lastStarRecievedClipPlayed = Time.unscaledTime;
                    MasterAudio.PlaySoundAndForget("Coin Added Master");
                }
                starsBeingAddedTotal--;
                starsBeingAdded--;
                // The final arrival plays the tail clip if the master clip started within 0.4 s,
                // releases input, runs the callback and resets the in-flight count.
                if (starsBeingAddedTotal == 0)
                {
                    if(Time.unscaledTime < lastStarRecievedClipPlayed + RECEVIED_STAR_CLIP_LENGTH)
                    {
                        MasterAudio.PlaySoundAndForget("Coin Tail");
                    }

                    AllTimeCanvas.Instance.stopBlockingAllActions();
                    if(onComplete != null)
                    {
                        onComplete();
                    }
                    starsBeingAdded = 0;
                }
                else
                {
                    if (Time.unscaledTime < lastStarRecievedClipPlayed + RECEVIED_STAR_CLIP_LENGTH)
                    {
                        MasterAudio.PlaySoundAndForget("Coin Added");
                    }
                }
            });
            star.DOLocalRotate(new Vector3(0, 0, 360), duration, RotateMode.LocalAxisAdd).SetUpdate(true).SetEase(Ease.Linear);
            star.transform.DOScale(0.4f, duration).SetUpdate(true);
            // Spawn spacing shrinks as more stars fly: with 2 in flight the wait is 0.4 - 0.1 =
            // 0.3 s.
            yield return new WaitForSecondsRealtime(RECEVIED_STAR_CLIP_LENGTH - (starsBeingAdded * 0.05f));
        }
        // Runs after the last star is launched, not after it lands.
        NotificationController.Reset();
    }

    public void updateInfo()
    {
        if (ShopWindow.HasMadePurchase())
        {
            txtStarCount.text = currentStarCount.ToString();
        }
        else
        {
            // Non-buyers see the limit in a smaller size, for example "12/20".
            txtStarCount.text = currentStarCount + "<size=26>/" + STAR_MAX_LIMIT_BEFORE_PURCHASE + "</size>";
        }
        txtPassCount.text = currentPassCount.ToString();
        // Energy is shown as zero-padded seconds followed by "s".
        txtEnergyCount.text = Helper.GetZeroPaddedNumber(currentEnergyCount) + "s";
    }
    /// <summary>
    /// Clamps to 0..getMaxStar(): a non-buyer at 18 adding 5 ends at 20, yet the lifetime total
    /// grows by the full 5 because it uses the raw value.
    /// </summary>
    public void increaseStarCount(int value, bool withPopTransform = false)
    {
        if (currentStarCount != STAR_MAX_LIMIT_AFTER_PURCHASE)
        {
            currentStarCount += value;
        }
        currentStarCount = Mathf.Clamp(currentStarCount, 0, getMaxStar());
        setStarCount(currentStarCount);
        updateInfo();
        // Negative values lower this sum, but setTotalStarEver ignores any decrease.
        setTotalStarEver(getTotalStarEver() + value);

        if (withPopTransform)
        {
            Helper.PopTransform(rectStarHolder.transform, 0f, 1.3f, 0.3f, 0.5f);
        }
    }

    /// <summary>
    /// Always returns 2, whatever the value.
    /// </summary>
    public static int AnimateStarDecrease(int value)
    {
        Instance.decreaseStarCount(value);
        HapticVibration.TriggerSelection();
        return 2;
    }

    /// <summary>
    /// Spends through increaseStarCount with a negative value, then floats a "-N" label: it resets
    /// to y -120, slides to -170 over 1 s after a 0.5 s delay, fades over 0.5 s and hides.
    /// </summary>
    public void decreaseStarCount(int value)
    {
        increaseStarCount(-value);

        Helper.PopTransform(rectStarHolder.transform, 0f, 1.3f, 0.3f, 0.5f);
        MasterAudio.PlaySoundAndForget("Coin Spent");
        txtStarDecrease.text = "-" + Helper.GetZeroPaddedNumber(value) + "<sprite=1>";
        txtStarDecrease.gameObject.SetActive(true);
        // Alpha and position are reset so a new spend restarts a label that is still fading.
        txtStarDecrease.alpha = 1f;
        txtStarDecrease.rectTransform.anchoredPosition = new Vector2(txtStarDecrease.rectTransform.anchoredPosition.x, -120);
        txtStarDecrease.rectTransform.DOAnchorPosY(-170, 1).SetUpdate(true).SetDelay(0.5f).SetEase(Ease.OutBack).OnComplete(delegate
        {
            txtStarDecrease.DOFade(0, 0.5f).SetUpdate(true).OnComplete(delegate
            {
                txtStarDecrease.gameObject.SetActive(false);
            });
        });
    }
    /// <summary>
    /// Writes locally and to the cloud; PlayerPrefs.Save flushes to disk right away.
    /// </summary>
    public void setStarCount(int count)
    {
        currentStarCount = count;
        PlayerPrefs.SetInt(STAR_COUNT, count);
        NPBinding.CloudServices.SetLong(STAR_COUNT, count);
        PlayerPrefs.Save();
    }
    public int getStarCount()
    {
        return PlayerPrefs.GetInt(STAR_COUNT, 0);
    }
    /// <summary>
    /// The lifetime total only rises; a lower value is ignored both locally and in the cloud.
    /// </summary>
    void setTotalStarEver(int total)
    {
        if (total >= getTotalStarEver())
        {
            PlayerPrefs.SetInt(STAR_COUNT_TOTAL, total);
            NPBinding.CloudServices.SetLong(STAR_COUNT_TOTAL, total);
        }
    }
    int getTotalStarEver()
    {
        return PlayerPrefs.GetInt(STAR_COUNT_TOTAL, 0);
    }

    public int getMaxStar()
    {
        return ShopWindow.HasMadePurchase() ? STAR_MAX_LIMIT_AFTER_PURCHASE : STAR_MAX_LIMIT_BEFORE_PURCHASE;
    }



    /// <summary>
    /// Same flow as stars, but the cap is always 99 whatever the purchase state, and negative
    /// values play the spend sound.
    /// </summary>
    public void increasePassCount(int value, bool withPopTransform = false)
    {
        if (currentPassCount != PASS_MAX_LIMIT_AFTER_PURCHASE)
        {
            currentPassCount += value;
        }

        if(value < 0)
        {
            MasterAudio.PlaySoundAndForget("Coin Spent");
        }

        currentPassCount = Mathf.Clamp(currentPassCount, 0, PASS_MAX_LIMIT_AFTER_PURCHASE);
        setPassCount(currentPassCount);
        updateInfo();
        setTotalPassEver(getTotalPassEver() + value);

        if (withPopTransform)
        {
            Helper.PopTransform(rectPassHolder.transform, 0f, 1.3f, 0.3f, 0.5f);
        }
    }

    public void setPassCount(int count)
    {
        currentPassCount = count;
        PlayerPrefs.SetInt(PASS_COUNT, count);
        NPBinding.CloudServices.SetLong(PASS_COUNT, count);
        PlayerPrefs.Save();
    }
    public int getPassCount()
    {
        // New players start with 3 passes.
        return PlayerPrefs.GetInt(PASS_COUNT, 3);
    }
    void setTotalPassEver(int total)
    {
        if (total >= getTotalPassEver())
        {
            PlayerPrefs.SetInt(PASS_COUNT_TOTAL, total);
            NPBinding.CloudServices.SetLong(PASS_COUNT_TOTAL, total);
        }
    }
    int getTotalPassEver()
    {
        return PlayerPrefs.GetInt(PASS_COUNT_TOTAL, 0);
    }
    /// <summary>
    /// Every call restarts both the in-session deduction clock and the persisted refill countdown.
    /// </summary>
    public void startCountingEnergyTime()
    {
        energyTimeStartedAt = Time.time;
        PlayerPrefs.SetString(ENERGY_COUNT_STARTED_AT, DateTime.Now.Ticks.ToString());
    }
    public void deductEnergyTime()
    {
        // Elapsed time is rounded up: 12.2 s deducts 13, and the restamp makes the next deduction
        // cover only the new interval.
        decreaseEnergyCount(Mathf.CeilToInt(Time.time - energyTimeStartedAt));
        startCountingEnergyTime();
    }

    void decreaseEnergyCount(int value)
    {
        updateEnergyCount(currentEnergyCount - value);
    }

    /// <summary>
    /// Floors at 0 with no upper cap; energy is never sent to the cloud.
    /// </summary>
    public void updateEnergyCount(int value, bool withPopTransform = false)
    {

        currentEnergyCount = value;
        currentEnergyCount = Mathf.Max(currentEnergyCount, 0);
        setEnergyCount(currentEnergyCount);
        updateInfo();

        if (withPopTransform)
        {
            Helper.PopTransform(rectEnergyHolder.transform, 0f, 1.3f, 0.3f, 0.5f);
        }
    }
    public void setEnergyCount(int count)
    {
        currentEnergyCount = count;
        // Stored locally without PlayerPrefs.Save, unlike stars and passes.
        PlayerPrefs.SetInt(ENERGY_COUNT, count);
    }
    public int getEnergyCount()
    {
        return PlayerPrefs.GetInt(ENERGY_COUNT, MAX_ENERGY_VIDEO);
    }

    /// <summary>
    /// With no stored stamp the remaining time is 0, which is not below 0, so no refill happens;
    /// the stamp is left unchanged, so later calls keep refilling until startCountingEnergyTime
    /// runs again.
    /// </summary>
    public void setInitialEnergy()
    {
        if (getRemainingTimeToRefilEnergy() < 0/*seconds*/)
        {
            setEnergyCount(MAX_ENERGY_VIDEO);
        }
    }

    /// <summary>
    /// The cast truncates toward zero: a stamp 700 s old gives 600 - 700 = -100 and triggers a
    /// refill, while 600.4 s old gives -0.4, which becomes 0 and does not yet.
    /// </summary>
    public long getRemainingTimeToRefilEnergy()
    {
        string ticksSTR = PlayerPrefs.GetString(ENERGY_COUNT_STARTED_AT, string.Empty);
        if (!ticksSTR.Equals(string.Empty))
        {
            // long.Parse throws if the stored text is not a number.
            DateTime originalTime = new DateTime(long.Parse(ticksSTR));
            return (long) (ENERGY_REFILLS_AFTER - (DateTime.Now - originalTime).TotalSeconds);
        }
        return 0;
    }

    public void hideEnergyCount()
    {
        rectEnergyHolder.gameObject.SetActive(false);
    }
    public void cacheAdBeforehand()
    {
        AdsController.PrepareAdsBeforehand();
    }

    /// <summary>
    /// Does nothing in tutorial levels or for buyers; with energy left it only preloads ads.
    /// </summary>
    public void checkIfAdsShouldBeShown()
    {
        if(TutorialController.Instance.isTutorialLevel())
        {
            return;
        }
        if (ShopWindow.HasMadePurchase())
        {
            return;
        }

        if (currentEnergyCount == 0)
        {
            if ((ENERGY_TURN_OFF_INTERSTITIAL == false && AdsController.LastShownAdType == AdsController.AdsType.Reward) || (ENERGY_TURN_OFF_VIDEO == true))
            {
                //show interstitial ads if reward ads was shown before
                if (LevelController.AttemptCount == 1 || AdsController.HasTimePassedForAd(ENERGY_INTERSTITIAL_MIN_TIME_IN_REAL_SECOND))
                {
                    // The first time, and sometimes again on a first attempt, the energy window is
                    // shown instead of an ad; the flag is set inside the delayed call, 1 s later.
                    if(ShowedEnergyWindowAlready == false || (LevelController.AttemptCount == 1 && Helper.RandomChance(25)))
                    {
                        Helper.DelayedFunc(delegate
                        {
                            ShowedEnergyWindowAlready = true;
                            EnergyRequiredWindow.Instance.show();
                        }, 1f);
                        return;
                    }
                    // On success, energy refills to the interstitial amount 1 s later, and 1.5 s
                    // after that the store hides, the game unpauses and the HUD returns; on
                    // failure the alert and energy window open together.
                    AdsController.ShowInterstitialAd(LocalizationManager.GetTranslation("Ads To Refill Energy"), delegate
                    {
                        Helper.DelayedFunc(delegate 
                        {
                            Instance.updateEnergyCount(MAX_ENERGY_INTERSTITIAL, true);

                            Helper.DelayedFunc(delegate
                            {
                                Hide();
                                LevelController.UnPauseGame();
                                LevelController.Instance.hudRect.gameObject.SetActive(true);
                            }, 1.5f);
                        }, 1f);

                        Analytics.CustomEvent("InterstitialAd", new Dictionary<string, object>());
                        SA.Analytics.Google.GA_Manager.Client.SendEventHit("Interstitial Ads", "Energy", string.Empty, -1);

                    }, delegate 
                    {
                        AlertWindow.ShowMsg(LocalizationManager.GetTranslation("No Ads Loaded Full"), LocalizationManager.GetTranslation("No Ads Loaded"), "Okay");
                        EnergyRequiredWindow.Instance.show();
                    });
                }
            }
            else if ((AdsController.LastShownAdType == AdsController.AdsType.Interstitial && ENERGY_TURN_OFF_VIDEO == false) || ENERGY_TURN_OFF_INTERSTITIAL == true)
            {
                //show reward ads if interstitial ads were shown before
                if (LevelController.AttemptCount == 1 || AdsController.HasTimePassedForAd(ENERGY_VIDEO_MIN_TIME_IN_REAL_SECOND))
                {
                    // Reward path: refills to MAX_ENERGY_VIDEO with the same delays, but on
                    // failure the energy window opens only after the alert is dismissed.
                    AdsController.ShowRewardVideo(LocalizationManager.GetTranslation("Ads To Refill Energy"), delegate
                    {
                        Helper.DelayedFunc(delegate 
                        {
                            Instance.updateEnergyCount(MAX_ENERGY_VIDEO, true);

                            Helper.DelayedFunc(delegate
                            {
                                Hide();
                                LevelController.UnPauseGame();
                                LevelController.Instance.hudRect.gameObject.SetActive(true);
                            }, 1.5f);
                        }, 1f);
                        
                        Analytics.CustomEvent("VideoAds", new Dictionary<string, object>
                        {
                            { "energy",  true }
                        });
                        SA.Analytics.Google.GA_Manager.Client.SendEventHit("Video Ads", "Energy", string.Empty, -1);

                    }, delegate 
                    {
                        AlertWindow.ShowMsg(LocalizationManager.GetTranslation("No Ads Loaded Full"), LocalizationManager.GetTranslation("No Ads Loaded"), "Okay", delegate
                        {
                            EnergyRequiredWindow.Instance.show();
                        });
                    });
                }
            }
        }
        else
        {
            cacheAdBeforehand();
        }
    }

    /// <summary>
    /// Static hook; does nothing before the singleton exists.
    /// </summary>
    public static void LevelStarted()
    {
        if (Instance != null)
        {
            Instance.checkIfAdsShouldBeShown();
        }
    }

    /// <summary>
    /// Only a true value restarts the energy clocks; false is ignored here.
    /// </summary>
    public static void PlayerActiveStateChanged(bool val)
    {
        if (Instance != null && val == true)
        {
            Instance.startCountingEnergyTime();
        }
    }

    float lastStarRecievedClipPlayed = -99f;
    /// <summary>
    /// Lifetime totals decide the sync: a larger local total keeps local values, a larger cloud
    /// total adopts cloud values, and equal totals with different counts keep the smaller count, so
    /// local 12 against cloud 15 writes 12 to both.
    /// </summary>
    public static void InitialCloudSync()
    {
        bool savedDataSoFarToCloud = false;
        if (Instance == null) return;
        // Cloud values are read as long and cast to int.
        int starValueOnCloud = (int) NPBinding.CloudServices.GetLong(STAR_COUNT);
        int passValueOnCloud = (int)NPBinding.CloudServices.GetLong(PASS_COUNT);
        int totalStarValueOnCloud = (int)NPBinding.CloudServices.GetLong(STAR_COUNT_TOTAL);
        int totalPassValueOnCloud = (int)NPBinding.CloudServices.GetLong(PASS_COUNT_TOTAL);

        //stars
        if (Instance.getTotalStarEver() > totalStarValueOnCloud)
        {
            // Rewrites the local values so they are pushed to the cloud as well.
            Instance.setStarCount(Instance.getStarCount());
            Instance.setTotalStarEver(Instance.getTotalStarEver());
        }
        else if (totalStarValueOnCloud == Instance.getTotalStarEver() && starValueOnCloud != Instance.getStarCount())
        {
            if (starValueOnCloud > Instance.getStarCount())
            {
                Instance.setStarCount(Instance.getStarCount());
            }
            else
            {
                Instance.setStarCount(starValueOnCloud);
            }
            savedDataSoFarToCloud = true;
        }
        else
        {
            Instance.setStarCount(starValueOnCloud);
            Instance.setTotalStarEver(totalStarValueOnCloud);
            savedDataSoFarToCloud = true;
        }

        //pass
        if (Instance.getTotalPassEver() > totalPassValueOnCloud)
        {
            Instance.setPassCount(Instance.getPassCount());
            Instance.setTotalPassEver(Instance.getTotalPassEver());
        }
        else if (totalPassValueOnCloud == Instance.getTotalPassEver() && passValueOnCloud != Instance.getPassCount())
        {
            if (passValueOnCloud > Instance.getPassCount())
            {
                Instance.setPassCount(Instance.getPassCount());
            }
            else
            {
                Instance.setPassCount(passValueOnCloud);
            }
            savedDataSoFarToCloud = true;
        }
        else
        {
            Instance.setPassCount(passValueOnCloud);
            Instance.setTotalPassEver(totalPassValueOnCloud);
            savedDataSoFarToCloud = true;
        }
        // Labels are redrawn only when the cloud branch or the equal-total branch ran.
        if (savedDataSoFarToCloud)
        {
            Instance.updateInfo();
        }
    }

    /// <summary>
    /// Clears only the four cloud keys; PlayerPrefs keep their values.
    /// </summary>
    public static void RemoveCloudSync()
    {
        NPBinding.CloudServices.RemoveKey(STAR_COUNT);
        NPBinding.CloudServices.RemoveKey(STAR_COUNT_TOTAL);
        NPBinding.CloudServices.RemoveKey(PASS_COUNT);
        NPBinding.CloudServices.RemoveKey(PASS_COUNT_TOTAL);
    }
}
