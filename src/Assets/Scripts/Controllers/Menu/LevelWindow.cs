/*
 * Shows a paged level-detail popup in the menu, built from two panels that take turns being
 * visible so the neighbouring level can be filled into the hidden panel while the visible one
 * slides out. show() opens the window on a build index, setInnerPart fills a panel with title,
 * unlock price, best time, stars and screenshot, and switchUI swaps the current/other references
 * when an animation ends. Play either spends stars or records the unlock, then loads the level's
 * scene once the window's hide animation finishes. A transition flag blocks paging and closing
 * while panels move.
 */
using UnityEngine;
using DoozyUI;
using TMPro;
using I2.Loc;
using System;
using UnityEngine.UI;

public class LevelWindow : MonoBehaviour
{
    public UIElement myOwnUI;
    public UIElement uiFirst;
    public UIElement uiSecond;
    public LevelWindowInner uiFirstInner;
    public LevelWindowInner uiSecondInner;
    /// <summary>
    /// Inner panel paired with currentUI; init and switchUI keep the two in step.
    /// </summary>
    LevelWindowInner uiCurrentInner;

    /// <summary>
    /// currentUI is the visible panel and otherUI the one prepared for the next slide; they always
    /// hold uiFirst and uiSecond in opposite order.
    /// </summary>
    UIElement currentUI;
    UIElement otherUI;
    /// <summary>
    /// Window heights: MAX_SIZE when the panel's extra info line is shown, MIN_SIZE when it is
    /// hidden.
    /// </summary>
    const float MAX_SIZE = 725f;
    const float MIN_SIZE = 665f;
    /// <summary>
    /// Set when a paging slide starts; cleared by switchUI or reset, and while set, paging clicks
    /// and hide() are ignored.
    /// </summary>
    bool inTransition;

    public Button btnNext;
    public Button btnPrevious;
    public TextMeshProUGUI txtNext;
    public TextMeshProUGUI txtPrev;
    public Button btnClose;
    public Button btnPlay;
    public TextMeshProUGUI txtPlayButton;


    /// <summary>
    /// These four describe the level last passed to setInnerPart, so during a slide they already
    /// refer to the target level.
    /// </summary>
    int currentWorldNo;
    int currentLevelNo;
    int currentLevelBuildIndex;
    int currentLevelCost;

    /// <summary>
    /// True from show() until the first paging click or switchUI call, so the finish event of the
    /// opening animation does not swap panels.
    /// </summary>
    bool justOpened;

    void init()
    {
        // Runs only once, while currentUI is still null. Only uiFirst's events are hooked: paging
        // away from uiFirst fires its out-finish, paging back fires its in-finish, so each slide
        // calls switchUI once.
        if (currentUI == null)
        {
            currentUI = uiFirst;
            otherUI = uiSecond;
            uiCurrentInner = uiFirstInner;
            uiFirst.OnOutAnimationsFinish.AddListener(() => {
                switchUI();
            });
            uiFirst.OnInAnimationsFinish.AddListener(() => {
                if (justOpened)
                    return;
                switchUI();
            });
        }
    }

    void Awake()
    {
        // Next slides the current panel out to the left and the other in from the right; both
        // paging buttons stay disabled until switchUI calls setPagination.
        btnNext.onClick.AddListener(() => {
            if (inTransition)
                return;
            inTransition = true;
            justOpened = false;

            btnPrevious.interactable = false;
            btnNext.interactable = false;
            currentUI.outAnimations.move.moveDirection = Move.MoveDirection.Left;
            otherUI.inAnimations.move.moveDirection = Move.MoveDirection.Right;

            // The hidden panel is filled before it is shown, so the incoming slide already
            // displays the next level.
            setInnerPart(getOtherUIInner(), currentLevelBuildIndex + 1);
            currentUI.Hide(false);
            otherUI.gameObject.SetActive(true);
            otherUI.Show(false);
            
        });

        // Mirror of Next: slides the other way and loads the previous build index.
        btnPrevious.onClick.AddListener(() => {
            if (inTransition)
                return;
            inTransition = true;
            justOpened = false;

            btnPrevious.interactable = false;
            btnNext.interactable = false;
            currentUI.outAnimations.move.moveDirection = Move.MoveDirection.Right;
            otherUI.inAnimations.move.moveDirection = Move.MoveDirection.Left;

            setInnerPart(getOtherUIInner(), currentLevelBuildIndex - 1);
            currentUI.Hide(false);
            otherUI.gameObject.SetActive(true);
            otherUI.Show(false);
        });

        btnClose.onClick.AddListener(() =>
        {
            hide();
        });

        // Closing handler; onPlayButtonClicked removes it and replaces it with a scene load, so
        // after Play this reactivation no longer runs.
        myOwnUI.OnOutAnimationsFinish.AddListener(() =>
        {
            uiFirst.Hide(true);
            uiSecond.Hide(true);

            MenuController.Instance.reactivate();
        });

        btnPlay.onClick.AddListener(() =>
        {
            onPlayButtonClicked();
        });
    }

    void reset()
    {
        inTransition = false;
        init();
    }

    /// <summary>
    /// A positive cost means the level is still locked and priced in stars. Example: cost 20 with
    /// 25 stars unlocks it, animates the decrease and uses the returned delay; with 15 stars an
    /// alert offers the shop and Play is re-enabled.
    /// </summary>
    void onPlayButtonClicked()
    {
        btnPlay.interactable = false;
        bool ok = false;
        float delay = 0;
        if (currentLevelCost > 0)
        {
            if (StoreItems.Instance.currentStarCount >= currentLevelCost)
            {
                ok = true;
                SceneController.SetLevelUnlockedInWorld(currentWorldNo, currentLevelNo, true, true);
                delay = StoreItems.AnimateStarDecrease(currentLevelCost);
                // Close and paging stay disabled so the window cannot be left during the star
                // animation.
                btnClose.interactable = false;
                btnNext.interactable = false;
                btnPrevious.interactable = false;
            }
            else
            {
                AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Insufficient Stars Full"), LocalizationManager.GetTranslation("Insufficient Stars"), "Okay", () =>
                {
                    MenuController.Instance.btnShop.onClick.Invoke();
                });
                btnPlay.interactable = true;
            }
        }
        else
        {
            ok = true;
            delay = 0;
            // Cost 0 covers both unlocked levels and free unlocks; the unlock is only written when
            // the stored count is below this level.
            if (SceneController.GetLevelUnlockedInWorld(currentWorldNo) < currentLevelNo)
                SceneController.SetLevelUnlockedInWorld(currentWorldNo, currentLevelNo, true, true);
        }

        if (ok)
        {
            // All listeners are removed first so the hide animation now starts the level instead
            // of reactivating the menu.
            myOwnUI.OnOutAnimationsFinish.RemoveAllListeners();
            myOwnUI.OnOutAnimationsFinish.AddListener(() =>
            {
                LevelController.StartingFresh();
                SceneController.LoadSceneByIndex(currentLevelBuildIndex);
            });

            // The delay lets the star decrease animation play before the window hides.
            Helper.DelayedFunc(() => {
                btnPlay.interactable = true;
                myOwnUI.Hide(false);
                StoreItems.Hide();
            }, delay);
        }
    }
    /// <summary>
    /// Called when a slide ends; the first call after show() only clears justOpened.
    /// </summary>
    void switchUI()
    {
        inTransition = false;
        if (justOpened)
        {
            justOpened = false;
            return;
        }
        if (currentUI == uiFirst)
        {
            currentUI = uiSecond;
            uiCurrentInner = uiSecondInner;
            otherUI = uiFirst;
        }
        else
        {
            currentUI = uiFirst;
            uiCurrentInner = uiFirstInner;
            otherUI = uiSecond;
        }
        setPagination();
    }
    LevelWindowInner getOtherUIInner()
    {
        if (currentUI == uiFirst)
        {
            return uiSecondInner;
        }
        else
        {
            return uiFirstInner;
        }
    }

    /// <summary>
    /// levelInfo is read as world, level within the world, and star cost. Three cases: already
    /// unlocked (free), the very next level after an unlocked one and not the first in its world
    /// (buyable), or further ahead (Play disabled).
    /// </summary>
    void setInnerPart(LevelWindowInner inner, int buildIndex)
    {
        var levelInfo = SceneController.GetLevelInfo(buildIndex);
        inner.txtTitle.text = LocalizationManager.GetTranslation("World") + " " + levelInfo[0] + "-" + levelInfo[1];
        currentWorldNo = levelInfo[0];
        currentLevelNo = levelInfo[1];
        currentLevelCost = levelInfo[2];

        var currentUnlocked = SceneController.GetLevelUnlockedInWorld(levelInfo[0]);
        if (currentUnlocked >= levelInfo[1])
        {
            currentLevelCost = 0;
            btnPlay.interactable = true;
            txtPlayButton.text = LocalizationManager.GetTranslation("Play");
            inner.txtExtraInfo.gameObject.SetActive(false);
            myOwnUI.RectTransform.sizeDelta = new Vector2(myOwnUI.RectTransform.sizeDelta.x, MIN_SIZE);
        }
        else if (currentUnlocked == levelInfo[1] - 1 && levelInfo[1] > 1)
        {
            // Star count of the previous build index; 0 means it has not been completed.
            int prevLevelStat = SceneController.GetLevelCompletionStat(buildIndex - 1);
            if (prevLevelStat == 0)
            {
                btnPlay.interactable = true;
                // An uncompleted previous level doubles the price, e.g. 10 becomes 20.
                currentLevelCost *= 2;
                txtPlayButton.text = LocalizationManager.GetTranslation("Unlock") + ": " + Helper.GetZeroPaddedNumber(currentLevelCost) + "<sprite=1>";

                if (SceneController.GetWorldUnlockedWithPass(currentWorldNo))
                {
                    inner.txtExtraInfo.text = LocalizationManager.GetTranslation("Complete Previous to Unlock Without Star");
                }
                else
                {
                    inner.txtExtraInfo.text = LocalizationManager.GetTranslation("Complete Previous to Half");
                }
                inner.txtExtraInfo.gameObject.SetActive(true);
                myOwnUI.RectTransform.sizeDelta = new Vector2(myOwnUI.RectTransform.sizeDelta.x, MAX_SIZE);
            }
            else
            {
                btnPlay.interactable = true;
                if (SceneController.GetWorldUnlockedWithPass(currentWorldNo))
                {
                    txtPlayButton.text = LocalizationManager.GetTranslation("Unlock");
                    // With a world pass, completing the previous level makes the unlock free.
                    currentLevelCost = 0;
                }
                else
                {
                    txtPlayButton.text = LocalizationManager.GetTranslation("Unlock") + ": " + Helper.GetZeroPaddedNumber(currentLevelCost) + "<sprite=1>";
                }

                inner.txtExtraInfo.gameObject.SetActive(false);
                myOwnUI.RectTransform.sizeDelta = new Vector2(myOwnUI.RectTransform.sizeDelta.x, MIN_SIZE);
            }
        }
        else
        {
            btnPlay.interactable = false;
            txtPlayButton.text = LocalizationManager.GetTranslation("Unlock");
            inner.txtExtraInfo.text = LocalizationManager.GetTranslation("Complete Previous to Unlock With Star");
            inner.txtExtraInfo.gameObject.SetActive(true);
            myOwnUI.RectTransform.sizeDelta = new Vector2(myOwnUI.RectTransform.sizeDelta.x, MAX_SIZE);
        }
        string timeTxt = string.Empty;
        var levelBestTime = SceneController.GetBestTimeForLevel(buildIndex);
        // A stored best time of 0 means no record, shown as a blank time.
        if (levelBestTime == 0)
        {
            timeTxt = "--:--:---";
        }
        else
        {
            timeTxt = Helper.GetFormattedTime(levelBestTime, true);
        }

        inner.imgLevel.sprite = SceneController.GetScreenshotForLevelByBuildIndex(buildIndex);
        inner.txtTime.text = LocalizationManager.GetTranslation("Best") + ": " + timeTxt;
        currentLevelBuildIndex = buildIndex;

        // Earned stars show filled images and missing ones show outlines; a stat outside 0..3
        // leaves the star images as they were and all outlines hidden.
        int stat = SceneController.GetLevelCompletionStat(buildIndex);
        inner.img1stStarOutline.enabled = false;
        inner.img2ndStarOutline.enabled = false;
        inner.img3rdStarOutline.enabled = false;
        if (stat == 0)
        {
            inner.img1stStar.gameObject.SetActive(false);
            inner.img2ndStar.gameObject.SetActive(false);
            inner.img3rdStar.gameObject.SetActive(false);

            inner.img1stStarOutline.enabled = true;
            inner.img2ndStarOutline.enabled = true;
            inner.img3rdStarOutline.enabled = true;
        }
        else if (stat == 1)
        {
            inner.img1stStar.gameObject.SetActive(true);
            inner.img2ndStar.gameObject.SetActive(false);
            inner.img3rdStar.gameObject.SetActive(false);

            inner.img2ndStarOutline.enabled = true;
            inner.img3rdStarOutline.enabled = true;
        }
        else if (stat == 2)
        {
            inner.img1stStar.gameObject.SetActive(true);
            inner.img2ndStar.gameObject.SetActive(true);
            inner.img3rdStar.gameObject.SetActive(false);

            inner.img3rdStarOutline.enabled = true;
        }
        else if (stat == 3)
        {
            inner.img1stStar.gameObject.SetActive(true);
            inner.img2ndStar.gameObject.SetActive(true);
            inner.img3rdStar.gameObject.SetActive(true);
        }

        // Mirrors the screenshot for left-handed play; using Mathf.Abs sets the sign directly, so
        // repeated calls never flip it back.
        if (SettingsWindow.IsLeftHanded())
        {
            inner.imgLevel.transform.localScale = new Vector3(-Mathf.Abs(inner.imgLevel.transform.localScale.x), inner.imgLevel.transform.localScale.y, inner.imgLevel.transform.localScale.z);
        }
        else
        {
            inner.imgLevel.transform.localScale = new Vector3(Mathf.Abs(inner.imgLevel.transform.localScale.x), inner.imgLevel.transform.localScale.y, inner.imgLevel.transform.localScale.z);
        }
    }
    void setPagination()
    {
        btnPrevious.interactable = currentLevelBuildIndex != 2; // 1st is home menu
        // Levels occupy build indices 2 to TotalLevelsCount()+1, e.g. with 30 levels Next is
        // disabled at index 31.
        btnNext.interactable = SceneController.TotalLevelsCount() != currentLevelBuildIndex - 1;
        // Labels are dimmed to half alpha when their button is disabled.
        txtNext.alpha = btnNext.interactable ? 1 : 0.5f;
        txtPrev.alpha = btnPrevious.interactable ? 1 : 0.5f;
    }

    /// <summary>
    /// justOpened is set before reset so the opening Show does not trigger a panel swap; reset also
    /// clears any stuck transition.
    /// </summary>
    public void show(int buildIndexOfLevel)
    {
        justOpened = true;
        reset();
        setInnerPart(uiCurrentInner, buildIndexOfLevel);
        setPagination();
        currentUI.gameObject.SetActive(true);
        currentUI.Show(true);
        myOwnUI.gameObject.SetActive(true);
        myOwnUI.Show(false);

        // Pushes a back-button handler that hide() pops again.
        GameController.StackBackButtonCallback(() => {
            hide();
        });
    }

    /// <summary>
    /// Ignored mid-slide so the window cannot close between the two panel animations.
    /// </summary>
    public void hide()
    {
        if (inTransition)
            return;
        myOwnUI.Hide(false);

        GameController.RemoveBackButtonCallback();
    }
}

#region Classes
/// <summary>
/// Holds one panel's text, screenshot and star images; LevelWindow keeps two of these and fills
/// them through setInnerPart.
/// </summary>
public class LevelWindowInner : MonoBehaviour
{
    public TextMeshProUGUI txtTitle;
    public TextMeshProUGUI txtTime;
    public TextMeshProUGUI txtExtraInfo;
    public Image imgLevel;
    public Image img1stStar;
    public Image img2ndStar;
    public Image img3rdStar;

    public Image img1stStarOutline;
    public Image img2ndStarOutline;
    public Image img3rdStarOutline;
}
#endregion
