/*
 * Runs the results window shown when a level is finished. show() calls updateInfo() first, which
 * stores a new best time and the star grade it earns, fills in the labels, prices the next level
 * and decides whether the reward-ad button fits. When the window's in-animation ends,
 * onInAnimationFinished() schedules the best-time text, stars, earned-star transfers, button list
 * and share or recording button on one growing time offset. The button handlers in Awake share the
 * fields set by updateInfo and leave through hide(), adding the scene change to the
 * out-animation's finish event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using DarkTonic.MasterAudio;
using UnityEngine.Analytics;
using TMPro;
using I2.Loc;
using System;
using VoxelBusters.NativePlugins;

public class LevelCompletedWindow : MonoBehaviour {

	public UIElement uiElmWindow;
	public Button btnNext;
    public TextMeshProUGUI txtButtonNext;
	public Button btnRestart;
	public Button btnQuit;
	public Transform nextButtonHolder;

    public Button btnAds;
    public TextMeshProUGUI txtButtonAds;
    public Image imgWatchAds;
    /// <summary>
    /// Set the first time the reward prompt is shown, so it appears at most once for this window
    /// instance.
    /// </summary>
    private bool adsNagMsgShown;
	
	public Button btnShare;
	public Transform shareButtonHolder;
	
	public Button btnRecording;
	public Transform recordingButtonHolder;
	public Image imgRecordingButton;

	public UIElement elemStarMiddle;
	public UIElement elemStarLeft;
	public UIElement elemStarRight;
    /// <summary>
    /// Peak scale for the pop animation on the 2nd- and 3rd-star time labels.
    /// </summary>
    private const float TIME_ANIMATION_SCALE = 1.25f;

	public TextMeshProUGUI txtTimeFor2ndStar;
	public TextMeshProUGUI txtTimeFor3rdStar;

	public TextMeshProUGUI txtLevel;
	public TextMeshProUGUI txtAttempt;
	public TextMeshProUGUI txtCurrent;
	public TextMeshProUGUI txtBest;

	public UIElement elemTextBest;
	public UIElement elemButtonList;

	/// <summary>
	/// Window heights in UI units: MAX_HEIGHT when the reward-ad button is shown, MIN_HEIGHT when
	/// it is removed.
	/// </summary>
	private const int MIN_HEIGHT = 1120;
    private const int MAX_HEIGHT = 1270;

	private int currentWorld;
	private int currentLevel;

	private int nextWorld;
	private int nextLevel;
	/// <summary>
	/// Star price to unlock the next level; updateInfo sets it to 0 when no purchase is needed, and
	/// the Next handler then skips buying.
	/// </summary>
	private int nextLevelCost;

	/// <summary>
	/// True only when this run beat or set the stored best time; it picks the animated-reveal
	/// branch in onInAnimationFinished.
	/// </summary>
	private bool setNewBestTime = false;

	/// <summary>
	/// Star grade for this run's time, 1 to 3; stays 0 when the run is not a new best.
	/// </summary>
	private int receivedStar = 0;
	/// <summary>
	/// receivedStar minus the stars stored before this run, so only newly earned stars count; zero
	/// or negative means none were earned.
	/// </summary>
	private int receivedStarOnThisSession = 0;

	void Awake(){

		btnShare.gameObject.SetActive(false);
		btnRecording.gameObject.SetActive(false);

		btnQuit.onClick.AddListener(() => {
            // Before leaving, offers the reward ad once if stars were earned, the ad button is
            // live and nothing was bought. Declining re-invokes this same click, which now skips
            // the prompt because adsNagMsgShown is already true.
            if(receivedStarOnThisSession > 0 && btnAds.interactable  && !adsNagMsgShown && !ShopWindow.HasMadePurchase()){
                adsNagMsgShown = true;
                // The text from getPassUpMsg goes through string.Format with the session star
                // count, so a {0} in the translation receives that number.
                ConfirmWindow.ShowMsg(string.Format(getPassUpMsg(), receivedStarOnThisSession), LocalizationManager.GetTranslation("Get Reward?"), LocalizationManager.GetTranslation("Watch Ad"), LocalizationManager.GetTranslation("Main Menu"), () => {
                        btnAds.onClick.Invoke();
                    }, () => {
                        btnQuit.onClick.Invoke();
                    }
                );
            }else{
                // The scene change waits for the out-animation, so the window visibly closes
                // first.
                hide();
                uiElmWindow.OnOutAnimationsFinish.AddListener(() => {
                    SceneController.LoadScene("Main");
                });
            }
		});

		btnRestart.onClick.AddListener(() => {
            // Same once-only reward prompt as Quit, with Restart as the decline choice.
            if(receivedStarOnThisSession > 0 && btnAds.interactable && !adsNagMsgShown && !ShopWindow.HasMadePurchase()){
                adsNagMsgShown = true;
                ConfirmWindow.ShowMsg(string.Format(getPassUpMsg(), receivedStarOnThisSession), LocalizationManager.GetTranslation("Get Reward?"), LocalizationManager.GetTranslation("Watch Ad"), LocalizationManager.GetTranslation("Restart"), () => {
                        btnAds.onClick.Invoke();
                    }, () => {
                        btnRestart.onClick.Invoke();
                    }
                );
            }else{
                hide();
                uiElmWindow.OnOutAnimationsFinish.AddListener(() => {
					LevelController.RestartLevel();
				});
            }
		});

        btnAds.onClick.AddListener(() => {
            // Does nothing unless stars were earned this run, since the reward doubles those
            // stars.
            if(receivedStarOnThisSession > 0){
                // All buttons are locked while the video plays, so the player cannot leave
                // mid-reward.
                btnAds.interactable = false;
                btnNext.interactable = false;
                btnQuit.interactable = false;
                btnRestart.interactable = false;
                imgWatchAds.gameObject.SetActive(false);

                // The second callback runs on success, the third when no ad could be shown.
                AdsController.ShowRewardVideo(LocalizationManager.GetTranslation("Ads To Retrieve Reward"), () => {

                    // Blocks all input until the reward animation has played.
                    AllTimeCanvas.Instance.startBlockingAllActions();

                    Helper.DelayedFunc(()=>{

                        // Extra reward: energy is changed by MAX_ENERGY_VIDEO as well as the stars
                        // below.
                        StoreItems.Instance.updateEnergyCount(StoreItems.MAX_ENERGY_VIDEO, true);

                        // Grants the session's stars again, flying from the ad button. Only Next,
                        // Quit and Restart are re-enabled afterward, so the ad cannot be watched
                        // twice.
                        StoreItems.AnimateStarIncrease(receivedStarOnThisSession, btnAds.transform, 0, () => {
                            btnNext.interactable = true;
                            btnQuit.interactable = true;
                            btnRestart.interactable = true;

                            // On Android, once the reward lands, asks for notification permission
                            // if it was never asked.
                            if(Application.platform == RuntimePlatform.Android && !NotificationController.HasAskedForPermission()){
                                
                                AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Enable Notification Text"), LocalizationManager.GetTranslation("Enable Notification"), "Okay", () => {
                                    NotificationController.AskForPermission();
                                });
                            }
                        });

                    }, 1);

                    var data = new Dictionary<string,object>();
                    data.Add("level", currentWorld + "-" + currentLevel);
                    data.Add("session_stars", receivedStarOnThisSession);
                                     
                    Analytics.CustomEvent("VideoAds", data);
                    SA.Analytics.Google.GA_Manager.Client.SendEventHit("VideoAds", "Level Completed", currentWorld + "-" + currentLevel);

                }, () => {
                    // On failure every button is re-enabled, including Ads, so the player can try
                    // again.
                    AlertWindow.ShowMsg(LocalizationManager.GetTranslation("No Ads Loaded Full"), LocalizationManager.GetTranslation("No Ads Loaded"), "Okay", null);
                    btnAds.interactable = true;
                    btnNext.interactable = true;
                    btnQuit.interactable = true;
                    btnRestart.interactable = true;
                });
            }
		});

		btnShare.onClick.AddListener(() => {

			// Registers this window and the star counter so the share window closes them when it
			// opens.
			ShareWindow.Instance.addObjectThatNeedClosing(gameObject);
			ShareWindow.Instance.addObjectThatNeedClosing(StoreItems.Instance.gameObject);
			ShareWindow.Instance.show();

			var data = new Dictionary<string,object>();
			data.Add("stars", receivedStar);
			data.Add("level", currentWorld + "-" + currentLevel);
			Analytics.CustomEvent("Share", data);

            SA.Analytics.Google.GA_Manager.Client.SendEventHit("Share", currentWorld + "-" + currentLevel, "Stars", receivedStar);
		});

		btnRecording.onClick.AddListener(() => {

            // A recording still running is stopped before the last record is shown.
            if(RecordingController.IsRecording()){
                RecordingController.StopRecording();
            }
            RecordingController.ShowLastRecord();

			var data = new Dictionary<string,object>();
			data.Add("stars", receivedStar);
			data.Add("level", currentWorld + "-" + currentLevel);
			Analytics.CustomEvent("Share Video", data);

            SA.Analytics.Google.GA_Manager.Client.SendEventHit("Share Video", currentWorld + "-" + currentLevel, "Stars", receivedStar);
		});

		btnNext.onClick.AddListener(() => {
            // Same once-only reward prompt, with Next as the decline choice.
            if(receivedStarOnThisSession > 0 && btnAds.interactable  && !adsNagMsgShown && !ShopWindow.HasMadePurchase()){
                adsNagMsgShown = true;
                ConfirmWindow.ShowMsg(string.Format(getPassUpMsg(), receivedStarOnThisSession), LocalizationManager.GetTranslation("Get Reward?"), LocalizationManager.GetTranslation("Watch Ad"), LocalizationManager.GetTranslation("Next"), () => {
                        btnAds.onClick.Invoke();
                    }, () => {
                        btnNext.onClick.Invoke();
                    }
                );
            }else
            if(SceneController.NextWorldRequiresPlaying(currentWorld, currentLevel)){
                AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Next World Unlocked Full"), Helper.GetTranslationWithParams("World Number Unlocked", (currentWorld + 1).ToString()), "Okay", () => {
                    hide();
                    GameController.Instance.newWorldUnlockNumber = currentWorld + 1;
                    uiElmWindow.OnOutAnimationsFinish.AddListener(() => {
                        SceneController.LoadScene("Main");
                    });
                });
            }else{
                bool shouldChangeLevel = false;
                float delayToChange = 0;
                // Disabled at once so repeated taps cannot buy the level twice.
                btnNext.interactable = false;

                // nextWorld 0 means no next level; updateInfo already disables Next in that case.
                if(nextWorld != 0){
                    int unlockedLevel = SceneController.GetLevelUnlockedInWorld(nextWorld);

                    // A purchase is needed only if the next level is still locked and has a
                    // nonzero cost. For example, with 12 stars and a cost of 10, the level is
                    // unlocked, the counter animates down and the other buttons lock until the
                    // level changes.
                    if(unlockedLevel < nextLevel && nextLevelCost != 0){
                        if(StoreItems.Instance.currentStarCount >= nextLevelCost){
                            SceneController.SetLevelUnlockedInWorld(nextWorld, nextLevel, true, true);
                            // The decrease animation returns its duration, used below to delay the
                            // level change until it ends.
                            delayToChange = StoreItems.AnimateStarDecrease(nextLevelCost);
                            shouldChangeLevel = true;

                            btnQuit.interactable = false;
                            btnRestart.interactable = false;
                            btnAds.interactable = false;
                            btnShare.interactable = false;
                        }else{
                            // Too few stars: the alert leads to the shop, which is told to close
                            // this window, and Next is re-enabled.
                            AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Insufficient Stars Full"), LocalizationManager.GetTranslation("Insufficient Stars"), "Okay", ()=>{
                                ShopWindow.Instance.addObjectThatNeedClosing(gameObject);
                                ShopWindow.Instance.show();
							});
                            btnNext.interactable = true;
                        }
                    }else{
                        // Level already unlocked or free: move on without delay.
                        shouldChangeLevel = true;
                    }
                }

                if(shouldChangeLevel){
					Helper.DelayedFunc(()=>{
                        hide();
                        uiElmWindow.OnOutAnimationsFinish.AddListener(() => {
                            LevelController.StartNextLevel();
                        });
                    }, delayToChange);
                }
            }
		});

        // Each star and the best-time text give a light haptic tap as they land.
        elemTextBest.OnInAnimationsFinish.AddListener(() => {
            HapticVibration.TriggerLightImpact();
        });

        elemStarLeft.OnInAnimationsFinish.AddListener(() => {
            HapticVibration.TriggerLightImpact();        
        });

        elemStarMiddle.OnInAnimationsFinish.AddListener(() => {
            HapticVibration.TriggerLightImpact();        
        });

        elemStarRight.OnInAnimationsFinish.AddListener(() => {
            HapticVibration.TriggerLightImpact();
        });

        // The reveal sequence starts only after the window has fully animated in.
        uiElmWindow.OnInAnimationsFinish.AddListener(() => {
            onInAnimationFinished();
        });
	}

    /// <summary>
    /// Builds the reward prompt from the session star count followed by a star sprite tag.
    /// </summary>
    private string getPassUpMsg(){
        return Helper.GetTranslationWithParams("Pass Up Star", receivedStarOnThisSession + "<sprite=1>");
    }

    /// <summary>
    /// Schedules each reveal with Helper.DelayedFunc at a running timeOffset in seconds. For
    /// example, with no stars before and a new 2-star time: best text at 0.5, middle star at 1.5,
    /// left star at 2.0, 3rd-star time pop at 2.9, star transfers at 3.0 and 3.4, button list and
    /// share button at 5.5.
    /// </summary>
    private void onInAnimationFinished(){
        float timeOffset = 0.5f;
        if(setNewBestTime){
            
            Helper.DelayedFunc(() => {
                elemTextBest.Show(false);
            }, timeOffset);
            timeOffset += 1;

            // Only stars hidden by updateInfo are revealed; stars from earlier runs are already
            // shown.
            if(!elemStarMiddle.isVisible){
                Helper.DelayedFunc(() => {
                    elemStarMiddle.Show(false);
                }, timeOffset);
                timeOffset += 0.5f;
            }

            if(!elemStarLeft.isVisible && receivedStar > 1){
                Helper.DelayedFunc(() => {
                    elemStarLeft.Show(false);
                }, timeOffset);
                timeOffset += 0.4f;
            }

            if(!elemStarRight.isVisible && receivedStar == 3){
                Helper.DelayedFunc(() => {
                    elemStarRight.Show(false);
                }, timeOffset);
                timeOffset += 0.5f;
            }

            // Points the player at the next time goal: the 2nd-star time after one star, the
            // 3rd-star time after two.
            if(receivedStar == 1){
                Helper.DelayedFunc(()=>{
                    Helper.PopTransform(txtTimeFor2ndStar.transform, 0, TIME_ANIMATION_SCALE, 0.25f, 0.5f);
                }, timeOffset + 0.5f);
            }else if(receivedStar == 2){
                Helper.DelayedFunc(()=>{
                    Helper.PopTransform(txtTimeFor3rdStar.transform, 0, TIME_ANIMATION_SCALE, 0.25f, 0.5f);
                }, timeOffset + 0.5f);
            }

            if(receivedStarOnThisSession > 0){
                timeOffset += 0.2f;

                // Maps each new star to its on-screen slot; stars fill middle, then left, then
                // right. With receivedStar 2 and one new star, starIndex is 2 - 1 + 0 = 1, the
                // left star.
                for(int i = 0; i < receivedStarOnThisSession; i++){
                    Transform t = elemStarMiddle.transform;

                    int starIndex = receivedStar - receivedStarOnThisSession + i;
                    if(starIndex == 0){
                        t = elemStarMiddle.transform;
                    }else if(starIndex == 1){
                        t = elemStarLeft.transform;
                    }else if(starIndex == 2){
                        t = elemStarRight.transform;
                    }

                    timeOffset += 0.4f;
                    StoreItems.AnimateStarIncrease(1, t, timeOffset);
                }

                // A single transfer gets an extra half second before the buttons.
                if(receivedStarOnThisSession == 1){
                    timeOffset += 0.5f;    
                }
                
                // Gives the star transfers time to finish before the button list appears.
                timeOffset += 2;
            }

            Helper.DelayedFunc(() => {
                elemButtonList.Show(false);
            }, timeOffset);
            timeOffset += 0.1f;
        }else{
            if(!elemStarLeft.isVisible){
                Helper.DelayedFunc(()=>{
                    Helper.PopTransform(txtTimeFor2ndStar.transform, 0, TIME_ANIMATION_SCALE, 0.25f, 0.5f);
                }, timeOffset + 1f);
            }else if(!elemStarRight.isVisible){
                Helper.DelayedFunc(()=>{
                    Helper.PopTransform(txtTimeFor3rdStar.transform, 0, TIME_ANIMATION_SCALE, 0.25f, 0.5f);
                }, timeOffset + 1f);
            }
        }

		// When recording was requested, the recording button takes the share button's place.
		if(RecordingController.HasRequestedRecording()){
			recordingButtonHolder.localScale = Vector3.zero;
			recordingButtonHolder.gameObject.SetActive(true);

			Helper.DelayedFunc(()=>{
				btnRecording.gameObject.SetActive(true);
			    Helper.PopTransform(recordingButtonHolder, 0.5f, 1.2f, 0.25f, 0.5f);
			    MasterAudio.PlaySoundAndForget("MouthPop", 1f, 1f, 0.5f);

			    // Recording stops one second after the button appears, then the level and run time
			    // are attached as metadata.
			    Helper.DelayedFunc(()=>{
			    	RecordingController.StopRecording();
					RecordingController.AddMetaData("world", currentWorld + "-" + currentLevel);
					RecordingController.AddMetaData("end", " Within " + Helper.GetFormattedTime(LevelController.Instance.timeSinceStart));
			    }, 1);
			}, timeOffset);
		}else{
		    Helper.DelayedFunc(()=>{
		    	shareButtonHolder.localScale = Vector3.zero;
		        btnShare.gameObject.SetActive(true);
		        Helper.PopTransform(shareButtonHolder, 0.5f, 1.2f, 0.25f, 0.5f);
		        MasterAudio.PlaySoundAndForget("MouthPop", 1f, 1f, 0.5f);
		    }, timeOffset);
		}
    }

	/// <summary>
	/// Reads the finished level's index and results, updates stored best time and stars, and sets
	/// every field the buttons and reveal sequence rely on, so show() must call it before the
	/// window animates in.
	/// </summary>
	private void updateInfo(){
		int currentLevelIndex = SceneController.GetCurrentSceneIndex();

		// GetLevelInfo is expected to fail for scenes outside the level list; then currentWorld
		// stays 0, which also skips the analytics below.
		try{
			int[] info = SceneController.GetLevelInfo(currentLevelIndex);
			txtLevel.text = Helper.GetTranslationWithParams("World Completed", info[0] + "-" + info[1]);

			currentWorld = info[0];
			currentLevel = info[1];
		}catch(Exception){
			txtLevel.text = "Test World Completed";
            btnNext.interactable = false;
		}

        txtAttempt.text = LocalizationManager.GetTranslation("Attempt") + ": " + LevelController.AttemptCount;
        txtCurrent.text = LocalizationManager.GetTranslation("Current") + ": " + Helper.GetFormattedTime(LevelController.Instance.timeSinceStart);

		imgRecordingButton.sprite = SceneController.GetScreenshotForLevelByBuildIndex(currentLevelIndex);

		// Stored star count before this run. Counts 0 to 2 set the starting stars at once; new
		// ones are revealed later.
		int currentStatus = SceneController.GetLevelCompletionStat(currentLevelIndex);

		if(currentStatus == 0){
			elemStarMiddle.Hide(true);
			elemStarLeft.Hide(true);
			elemStarRight.Hide(true);
		}else if(currentStatus == 1){
			elemStarMiddle.Show(true);
            elemStarLeft.Hide(true);
            elemStarRight.Hide(true);
		}else if(currentStatus == 2){
			elemStarMiddle.Show(true);
            elemStarLeft.Show(true);
            elemStarRight.Hide(true);
		}

		float bestTime = SceneController.GetBestTimeForLevel(currentLevelIndex);

		// A stored best of 0 means none yet, so the first finish always counts as a new best.
		if(bestTime == 0 || bestTime > LevelController.Instance.timeSinceStart){
			bestTime = LevelController.Instance.timeSinceStart;
			SceneController.SetBestTimeForLevel(currentLevelIndex, bestTime);

			//receiving star
			elemTextBest.Hide(true);

            setNewBestTime = true;

            elemButtonList.Hide(true);

			// Grading compares the new best against the level's thresholds, and near-equal times
			// earn the higher star.
			if(bestTime <= LevelSpecifics.Instance.thirdStarTime || Helper.ApproximatelyEqual(bestTime, LevelSpecifics.Instance.thirdStarTime)){
				receivedStar = 3;
				SceneController.SetLevelCompletionStat(currentLevelIndex, SceneController.LEVEL_STAT_3_STAR);
			}else if(bestTime <= LevelSpecifics.Instance.secondStarTime || Helper.ApproximatelyEqual(bestTime, LevelSpecifics.Instance.secondStarTime)){
				receivedStar = 2;
				SceneController.SetLevelCompletionStat(currentLevelIndex, SceneController.LEVEL_STAT_2_STAR);
			}else{
				receivedStar = 1;
				SceneController.SetLevelCompletionStat(currentLevelIndex, SceneController.LEVEL_STAT_1_STAR);
			}
		}

        txtBest.text = LocalizationManager.GetTranslation("Best") + ": " + Helper.GetFormattedTime(bestTime);

		txtTimeFor2ndStar.text = Helper.GetFormattedTime(LevelSpecifics.Instance.secondStarTime);
		txtTimeFor3rdStar.text = Helper.GetFormattedTime(LevelSpecifics.Instance.thirdStarTime);

		// The next build index gives world, level and star cost.
		int[] nextLevelInfo = SceneController.GetLevelInfo(currentLevelIndex + 1);
		nextWorld = nextLevelInfo[0];
		nextLevel = nextLevelInfo[1];
		nextLevelCost = nextLevelInfo[2];

		if(nextLevelInfo[0] == 0){
            btnNext.interactable = false;
        }else{
            int unlockedLevel = SceneController.GetLevelUnlockedInWorld(nextLevelInfo[0]);

            // Shows the price only when the next level is locked and its world was not unlocked
            // with a pass; otherwise the cost is cleared.
            if(unlockedLevel < nextLevelInfo[1] && !SceneController.GetWorldUnlockedWithPass(nextWorld)){
                txtButtonNext.text = LocalizationManager.GetTranslation("Unlock Next") + ": " + Helper.GetZeroPaddedNumber(nextLevelCost) + "<sprite=1>";
            }else{
                nextLevelCost = 0;
                
                txtButtonNext.text = LocalizationManager.GetTranslation("Next");
            }
        }

		// For example, 1 star stored and a new 3-star time give 3 - 1 = 2 session stars.
		receivedStarOnThisSession = receivedStar - currentStatus;

        // The ad offer fits only when exactly one star was earned, the level index is above 10,
        // and the player has bought something or the star total plus that star stays under 14.
        if(receivedStarOnThisSession > 0 && receivedStarOnThisSession < 2 && currentLevelIndex > 10 && (ShopWindow.HasMadePurchase() || StoreItems.Instance.getStarCount() + receivedStarOnThisSession < 14)){
            uiElmWindow.RectTransform.sizeDelta = new Vector2(uiElmWindow.RectTransform.sizeDelta.x, MAX_HEIGHT);
            txtButtonAds.text = Helper.GetTranslationWithParams("Watch Ad For", receivedStarOnThisSession + "<sprite=1>");
        }else{
            uiElmWindow.RectTransform.sizeDelta = new Vector2(uiElmWindow.RectTransform.sizeDelta.x, MIN_HEIGHT);
            // Without the ad button, the button list is shortened by 150 units to match the
            // smaller window.
            elemButtonList.RectTransform.sizeDelta = new Vector2(elemButtonList.RectTransform.sizeDelta.x, elemButtonList.RectTransform.sizeDelta.y - 150);
            btnAds.interactable = false;
            btnAds.gameObject.SetActive(false);
        }

        // Sends completion, first-completion and death-count events to both analytics services.
        if(currentWorld != 0){
            //analytics

            var data = new Dictionary<string,object>();
            data.Add("stars", receivedStar);
            data.Add("attempts", LevelController.AttemptCount);
            data.Add("time", LevelController.Instance.timeSinceStart);
                 
            Analytics.CustomEvent("Completed " + currentWorld + "-" + currentLevel, data); 

            SA.Analytics.Google.GA_Manager.Client.SendEventHit("Completed", currentWorld + "-" + currentLevel, "Stars", receivedStar);

            if(currentStatus == 0){
                data = new Dictionary<string,object>();
                data.Add("stars", receivedStar);
                data.Add("attempts", LevelController.AttemptCount);
                      
                Analytics.CustomEvent("CompletedFT: " + currentWorld + "-" + currentLevel, data);
                SA.Analytics.Google.GA_Manager.Client.SendEventHit("Completed First Time", currentWorld + "-" + currentLevel, "Attempts", LevelController.AttemptCount);
            }

            if(LevelController.AttemptCount > 1){
                data = new Dictionary<string,object>();
                data.Add("attempts", LevelController.AttemptCount);
                     
                Analytics.CustomEvent("Died " + currentWorld + "-" + currentLevel, data);

                data = new Dictionary<string,object>();
                data.Add("attempts", LevelController.AttemptCount);
                     
                Analytics.CustomEvent("Died", data);
                SA.Analytics.Google.GA_Manager.Client.SendEventHit("Died", currentWorld + "-" + currentLevel, "Attempt", LevelController.AttemptCount);
            }
        }

        // When this finish starts unlocking the next world, the button reads Next instead of a
        // price.
        if(SceneController.StartUnlockingNextWorld(currentWorld, currentLevel)){
            txtButtonNext.text = LocalizationManager.GetTranslation("Next");

            var data = new Dictionary<string,object>();
            data.Add("world", currentWorld + 1);
                 
            Analytics.CustomEvent("UnlockedWorld", data);

            SA.Analytics.Google.GA_Manager.Client.SendEventHit("Unlocked World", "World " + (currentWorld + 1), string.Empty);
        }
	}

	/// <summary>
	/// Entry point for showing results: fills data, pauses the level, swaps the HUD for the modal,
	/// muffles the music and draws the window above its siblings.
	/// </summary>
	public void show(){
		updateInfo();

        StoreItems.Instance.deductEnergyTime();
        
		GameController.Instance.setLowpassMusicFilter(true);
		LevelController.PauseGame();
		LevelController.Instance.hudRect.gameObject.SetActive(false);
		LevelController.Instance.modal.gameObject.SetActive(true);
		InputController.Instance.setJoystickVisibility(false);

		uiElmWindow.transform.SetAsLastSibling();
		uiElmWindow.Show(false);

		StoreItems.Show();
	}

	/// <summary>
	/// Undoes the modal, music filter and star counter from show(); callers attach their scene
	/// change to the out-animation finish.
	/// </summary>
	public void hide(){

		LevelController.Instance.modal.gameObject.SetActive(false);
		uiElmWindow.Hide(false);

		GameController.Instance.setLowpassMusicFilter(false);

		StoreItems.Hide();
	}

}
