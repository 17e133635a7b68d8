/*
 * Runs the in-level pause menu. show() refreshes the level, attempt, time, star and recording
 * info, pauses the game and opens the panel; hide() closes it and restores music, store, settings,
 * joystick and back-button state. The button handlers wired in Awake pick what happens after the
 * panel's out-animation by swapping the listeners on OnOutAnimationsFinish: a resume countdown, a
 * level restart, or loading the Main scene. The countdown keeps the game paused while it animates,
 * then unpauses and starts any requested recording.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using TMPro;
using DoozyUI;
using DG.Tweening;
using System;
using I2.Loc;
using System.Collections.Generic;
using SA.Analytics.Google;

public class PauseWindow : MonoBehaviour
{
    public UIElement uiElmPause;
    public Button btnResume;
    public Button btnRestart;
    public Button btnQuit;

    //Recording Specific
    public Transform recordingButtonHolder;
    public Button btnRecording;
    public Image imgRecording;
    public Image imgRecordingDot;
    public Color clrRecordingOn;
    public Color clrRecordingOff;
    public Color clrRecordingDotOn;
    public Color clrRecordingDotOff;

    public TextMeshProUGUI txtLevel;
    public TextMeshProUGUI txtAttempt;
    public TextMeshProUGUI txtStarInfo;
    public TextMeshProUGUI txtScore;
    public Image imgLevel;
    public Image img1stStar;
    public Image img2ndStar;
    public Image img3rdStar;
    public Image img1stStarOutline;
    public Image img2ndStarOutline;
    public Image img3rdStarOutline;

    /// <summary>
    /// Filled by updateInfo from the current scene's level info. They stay at 0, or at their last
    /// values, if that lookup throws, and the quit analytics only fire when currentWorld is above
    /// 0.
    /// </summary>
    public int currentWorld = 0;
    public int currentLevel = 0;

    public TextMeshProUGUI txtUnpauseTimer;
    public CanvasGroup cgUnpauseTimer;
    /// <summary>
    /// Countdown value read by animateUnpauseTimer and decremented after each step, where 0 shows
    /// the translated "Go". startUnpauseTimer resets it to 0, so only "Go" appears; a start of 3
    /// would show 3, 2, 1, then Go.
    /// </summary>
    int unPauseTimer = 0;    

    // Use this for initialization
    void Awake()
    {
        btnQuit.onClick.AddListener(() =>
        {
            // Clears every out-animation listener, including the resume countdown added below, so
            // quitting never unpauses the game before the scene loads.
            uiElmPause.OnOutAnimationsFinish.RemoveAllListeners();
            hide();
            // Comes after hide(), because hide() calls updateJoystickVisibility and would
            // otherwise show the joystick again during the out-animation.
            InputController.Instance.setJoystickVisibility(false);

            uiElmPause.OnOutAnimationsFinish.AddListener(() =>
            {
                SceneController.LoadScene("Main");         
                //Analytics
                if (LevelController.AttemptCount > 1 && currentWorld > 0)
                {
                    // The event name holds the world and level, so world 2 level 5 sends "Died
                    // 2-5".
                    Analytics.CustomEvent("Died " + currentWorld + "-" + currentLevel, new Dictionary<string, object>() { { "attempts", LevelController.AttemptCount } });
                    Analytics.CustomEvent("Died", new Dictionary<string, object>() { { "attempts", LevelController.AttemptCount } });
                    GA_Manager.Client.SendEventHit("Died", currentWorld + "-" + currentLevel, "Attempt", LevelController.AttemptCount);
                }
            });
        });
        // Only hides the panel; the OnOutAnimationsFinish listener added in Awake then runs the
        // countdown and shows the HUD again.
        btnResume.onClick.AddListener(() =>
        {
            hide();
        });
        btnRestart.onClick.AddListener(() =>
        {
            // Replaces the resume countdown with a restart, so the restart runs only after the
            // panel has finished animating out.
            uiElmPause.OnOutAnimationsFinish.RemoveAllListeners();
            hide();
            uiElmPause.OnOutAnimationsFinish.AddListener(() =>
            {
                LevelController.RestartLevel();
            });  
        });
        // Default finish action, used by resume and the back button. It stays in place until quit
        // or restart removes all listeners.
        uiElmPause.OnOutAnimationsFinish.AddListener(() =>
        {
            startUnpauseTimer(0.5f);            
            LevelController.Instance.hudRect.gameObject.SetActive(true);   
        });
        uiElmPause.OnInAnimationsFinish.AddListener(() =>
        {
            // Pops the recording button holder to draw the eye to it, but only while nothing is
            // recording.
            if (!RecordingController.IsRecording())
            {
                Helper.PopTransform(recordingButtonHolder, 1, 1.1f);
            }
        });
        btnRecording.onClick.AddListener(() =>
        {
            if (!RecordingController.IsRecordingSupported())
            {                
                AlertWindow.ShowMsg
                    ( I2.Loc.LocalizationManager.GetTranslation("Recording Not Supported Full")
                    , I2.Loc.LocalizationManager.GetTranslation("Recording Not Supported")
                    , "Okay"
                    , null
                    );        
                return;
            }

            // A request that has not started yet is simply cancelled. An active recording is
            // stopped, tagged with its world-level and an end marker, and the player is offered a
            // preview or a discard.
            if (RecordingController.HasRequestedRecording())
            {
                bool wasRecording = RecordingController.IsRecording();
                RecordingController.StopRecording();

                if (wasRecording)
                {
                    RecordingController.AddMetaData("world", currentWorld + "-" + currentLevel);
                    RecordingController.AddMetaData("end", string.Empty);


                    ConfirmWindow.ShowMsg
                        (I2.Loc.LocalizationManager.GetTranslation("Recording Preview Full")
                        , I2.Loc.LocalizationManager.GetTranslation("Recording Preview")
                        , I2.Loc.LocalizationManager.GetTranslation("Watch")
                        , I2.Loc.LocalizationManager.GetTranslation("Discard")
                        , () =>
                        {
                            RecordingController.ShowLastRecord();                            
                        }
                        , () =>
                        {
                            RecordingController.DiscardRecording();
                        }
                        );
                }
            }
            else
            {
                // Only marks the request; the recording starts at the end of the unpause
                // countdown.
                RecordingController.RequestRecording();
            }

            // Refreshes the panel so the recording colours and the HUD recording label match the
            // new state.
            updateInfo();
        });        
    }

    public void startUnpauseTimer(float delay = 1.5f)
    {
        // Once the level's end point is reached, nothing here unpauses the game.
        if (PlayerController.EndPointReached) return;

        if (PlayerController.IsDead)
        {
            // A dead player skips the countdown and resumes at once.
            LevelController.UnPauseGame();
        }
        else
        {
            unPauseTimer = 0;
            LevelController.Instance.txtLevel.gameObject.SetActive(false);
            LevelController.Instance.txtAttempt.gameObject.SetActive(false);
            // Keeps the game paused while the countdown plays, with input enabled again and the
            // level and attempt labels hidden.
            LevelController.PauseGame();
            InputController.InputDisabled = false;
            Helper.DelayedFunc(() =>
            {
                animateUnpauseTimer();
            }, delay);
        }
    }

    /// <summary>
    /// Shows one countdown step and calls itself until unPauseTimer reaches -1. Every tween uses
    /// SetUpdate(true), so it advances regardless of Time.timeScale while the game is paused.
    /// </summary>
    void animateUnpauseTimer()
    {
        txtUnpauseTimer.text = unPauseTimer==0? I2.Loc.LocalizationManager.GetTranslation("Go") : unPauseTimer.ToString();
        txtUnpauseTimer.gameObject.SetActive(true);

        cgUnpauseTimer.alpha = 0;
        cgUnpauseTimer.DOFade(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
        // Enlarges the text by 1.5, and the scale tween below then eases the canvas group's
        // transform back to one.
        txtUnpauseTimer.transform.localScale *= 1.5f;
        cgUnpauseTimer.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutSine).SetUpdate(true).OnComplete(()=> {            
            // Holds the value for 0.5 s, fades it out, then moves to the next step.
            cgUnpauseTimer.DOFade(0, 0.4f).SetEase(Ease.OutBack).SetUpdate(true).SetDelay(0.5f).OnComplete(() =>
            {
                unPauseTimer--;

                if (unPauseTimer == -1)
                {                    
                    txtUnpauseTimer.gameObject.SetActive(false);

                    // A recording requested from the pause menu starts here, just before play
                    // resumes, and only if it is not already running.
                    if (RecordingController.HasRequestedRecording() && !RecordingController.IsRecording())
                    {
                        RecordingController.StartRecording();
                    }
                    LevelController.UnPauseGame();
                }
                else
                {
                    animateUnpauseTimer();
                }
            }); 
        });        
    }

    /// <summary>
    /// Rebuilds every label and image on the panel from the scene, level and recording state. It
    /// runs on show, on a recording toggle and on a language change.
    /// </summary>
    void updateInfo()
    {
        try
        {
            int[] levelInfo = SceneController.GetLevelInfo(SceneController.GetCurrentSceneIndex());
            txtLevel.text = LocalizationManager.GetTranslation("World") + " " + levelInfo[0] + "-" + levelInfo[1];
            currentWorld = levelInfo[0];
            currentLevel = levelInfo[1];
        }
        catch (System.Exception)
        {
            // Scenes without level info land here, so currentWorld and currentLevel are not
            // updated.
            txtLevel.text = "Test World";
        }

        txtAttempt.text = LocalizationManager.GetTranslation("Attempt") + ": " + LevelController.AttemptCount;
        imgLevel.sprite = SceneController.GetScreenshotForLevelByBuildIndex(SceneController.GetCurrentSceneIndex());

        // Lists the time targets for the second and third stars.
        txtStarInfo.text = "▲: " + Helper.GetFormattedTime(LevelSpecifics.Instance.secondStarTime, true) + "\n▲: " + Helper.GetFormattedTime(LevelSpecifics.Instance.thirdStarTime, true);
        float bestScore = SceneController.GetBestTimeForLevel(SceneController.GetCurrentSceneIndex());

        // A best time of 0 means none is stored yet, and dashes are shown in its place.
        txtScore.text = LocalizationManager.GetTranslation("Current") + ": " + Helper.GetFormattedTime(LevelController.Instance.timeSinceStart, true) + "\n" + LocalizationManager.GetTranslation("My Best") + ": " + (bestScore == 0 ? "--:--:---" : Helper.GetFormattedTime(bestScore, true));

        // Star count earned so far. Earned stars show their image and unearned stars show only an
        // outline; a value outside 0–3 turns every outline off and leaves the star images as they
        // were.
        int stat = SceneController.GetLevelCompletionStat(SceneController.GetCurrentSceneIndex());
        img1stStarOutline.enabled = false;
        img2ndStarOutline.enabled = false;
        img3rdStarOutline.enabled = false;

        if(stat == 0)
        {
            img1stStar.gameObject.SetActive(false);
            img2ndStar.gameObject.SetActive(false);
            img3rdStar.gameObject.SetActive(false);
            img1stStarOutline.enabled = true;
            img2ndStarOutline.enabled = true;
            img3rdStarOutline.enabled = true;
        }
        else if(stat == 1)
        {
            img1stStar.gameObject.SetActive(true);
            img2ndStar.gameObject.SetActive(false);
            img3rdStar.gameObject.SetActive(false);
            img2ndStarOutline.enabled = true;
            img3rdStarOutline.enabled = true;
        }
        else if (stat == 2)
        {
            img1stStar.gameObject.SetActive(true);
            img2ndStar.gameObject.SetActive(true);
            img3rdStar.gameObject.SetActive(false);
            img3rdStarOutline.enabled = true;
        }
        else if (stat == 3)
        {
            img1stStar.gameObject.SetActive(true);
            img2ndStar.gameObject.SetActive(true);
            img3rdStar.gameObject.SetActive(true);
        }

        if (SettingsWindow.IsLeftHanded())
        {
            // Mirrors the screenshot horizontally for left-handed play. Using Abs makes repeated
            // calls land on the same sign instead of flipping it each time.
            imgLevel.transform.localScale = new Vector3(-Mathf.Abs(imgLevel.transform.localScale.x), imgLevel.transform.localScale.y, imgLevel.transform.localScale.z);
        }
        else
        {
            imgLevel.transform.localScale = new Vector3(Mathf.Abs(imgLevel.transform.localScale.x), imgLevel.transform.localScale.y, imgLevel.transform.localScale.z);
        }

        //Recording stuff
        if (RecordingController.HasRequestedRecording())
        {            
            imgRecording.color = clrRecordingOn;
            imgRecordingDot.color = clrRecordingDotOn;
            LevelController.Instance.txtRecording.gameObject.SetActive(true);
        }
        else
        {
            imgRecording.color = clrRecordingOff;
            imgRecordingDot.color = clrRecordingDotOff;
            LevelController.Instance.txtRecording.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the pause panel. Info is refreshed first so the panel opens already filled in.
    /// </summary>
    public void show()
    {
        updateInfo();

        GameController.Instance.setLowpassMusicFilter(true);
        StoreItems.Instance.deductEnergyTime();
        LevelController.PauseGame();
        LevelController.Instance.modal.gameObject.SetActive(true);
        // Moves the panel to last sibling so it draws above the other UI in its parent.
        uiElmPause.transform.SetAsLastSibling();
        uiElmPause.Show(false);
        txtUnpauseTimer.gameObject.SetActive(false);
        LevelController.Instance.hudRect.gameObject.SetActive(false);
        StoreItems.Show();
        SettingsButton.Instance.addObjectThatNeedClosing(gameObject);
        SettingsButton.Instance.show();

        // The back button hides the panel the same way Resume does; hide() removes this callback
        // again.
        GameController.StackBackButtonCallback(() =>
        {
            hide();
        });
    }

    /// <summary>
    /// Closes the panel and undoes what show() set up. Unpausing is left to whichever
    /// OnOutAnimationsFinish listener is attached at the time.
    /// </summary>
    public void hide()
    {
        LevelController.Instance.modal.gameObject.SetActive(false);
        uiElmPause.Hide(false);
        GameController.Instance.setLowpassMusicFilter(false);
        StoreItems.Hide();
        SettingsButton.Instance.hide();

        //restore joystick visibility
        InputController.Instance.updateJoystickVisibility();

        GameController.RemoveBackButtonCallback();
    }

    /// <summary>
    /// Called on a language change. It re-renders the translated text, but only while a level
    /// controller exists.
    /// </summary>
    public static void OnLanguageChanged(string language)
    {
        if (LevelController.Instance != null)
        {
            LevelController.Instance.pauseWindow.updateInfo();
        }
    }
}
