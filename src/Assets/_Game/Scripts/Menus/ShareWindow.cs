/*
 * Shows a level-completion summary window, captures the screen once the window has animated in,
 * plays a camera flash, hides the window and then opens the native share sheet with the captured
 * image. show() fills the labels and images through updateInfo before the window animates in. The
 * in-animation's finish event starts takeScreenShot, whose flash ends by calling hide(). The
 * out-animation's finish event shares the texture and reactivates the objects that
 * addObjectThatNeedClosing turned off. The tex field links capture and sharing, so sharing only
 * has an image after a capture has run.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class ShareWindow : MonoBehaviour
{
    public DoozyUI.UIElement uiElmWindow;
    public TextMeshProUGUI txtLevel;
    public Image imgLevel;
    public TextMeshProUGUI txtTimeFor2ndStar;
    public TextMeshProUGUI txtTimeFor3rdStar;
    public Image img2ndStar, img3rdStar;
    public TextMeshProUGUI txtBest;
    public Image imgCameraFlush;
    /// <summary>
    /// Holds the latest capture; it is replaced on each capture and attached to the share sheet
    /// when the window finishes hiding.
    /// </summary>
    Texture2D tex;

    public static ShareWindow Instance;

    [HideInInspector]
    public List<GameObject> closedForThis = new List<GameObject>();

    private void Awake()
    {
        // Each Awake overwrites Instance, so it points at the most recently awoken window.
        Instance = this;
        uiElmWindow.OnInAnimationsFinish.AddListener(delegate
        {
            onInAnimationFinished();
        });
        uiElmWindow.OnOutAnimationsFinish.AddListener(delegate
        {
            onOutAnimationFinished();
        });
    }

    void onInAnimationFinished()
    {
        StartCoroutine(takeScreenShot());
    }

    void onOutAnimationFinished()
    {
        ShareScreenShotUsingShareSheet();
        foreach (GameObject go in closedForThis)
        {
            go.SetActive(true);
        }
        closedForThis.Clear();
    }

    public IEnumerator takeScreenShot()
    {
        // Waiting three frame ends gives the shown window time to render before its pixels are
        // read.
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        // Destroying the previous capture keeps repeated shares from piling up textures.
        if (tex != null)
            Destroy(tex);
        tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex.Apply();

        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        MasterAudio.PlaySoundAndForget("Camera Shutter");
        imgCameraFlush.gameObject.SetActive(true);
        imgCameraFlush.transform.SetAsLastSibling();
        // SetUpdate(true) runs the flash on unscaled time so it still plays while timeScale is
        // zero; the flash waits 0.2s, fades in over 0.2s and fades out over 0.2s, then hides the
        // window, which leads to sharing.
        imgCameraFlush.DOFade(1f, 0.2f).SetUpdate(true).SetEase(Ease.Flash).SetDelay(0.2f).OnComplete(delegate
        {
            imgCameraFlush.DOFade(0f, 0.2f).SetUpdate(true).OnComplete(delegate
            {
                imgCameraFlush.gameObject.SetActive(false);
                hide();
            });
        });
    }

    void ShareScreenShotUsingShareSheet()
    {
        ShareSheet _shareSheet = new ShareSheet();

        _shareSheet.Text            =   "Test";
        _shareSheet.AttachImage(tex);
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
    }

    void FinishedSharing(eShareResult _result)
    {
        Debug.Log("Finished sharing");
        Debug.Log("Share Result = " + _result);
    }

    void updateInfo()
    {
        int buildIndex = SceneController.GetCurrentSceneIndex();
        //Level number
        try
        {
            int[] levelNumbers = SceneController.GetLevelInfo(buildIndex);
            txtLevel.text = Helper.GetTranslationWithParams("World Completed", levelNumbers[0] + "-" + levelNumbers[1]);
        }
        catch (Exception)
        {
            txtLevel.text = "Test World Completed";
        }
        //Level icon
        imgLevel.sprite = SceneController.GetScreenshotForLevelByBuildIndex(SceneController.GetCurrentSceneIndex());
        //Stars
        txtTimeFor2ndStar.text = Helper.GetFormattedTime(LevelSpecifics.Instance.secondStarTime);
        txtTimeFor3rdStar.text = Helper.GetFormattedTime(LevelSpecifics.Instance.thirdStarTime);
        int stats = SceneController.GetLevelCompletionStat(buildIndex);
        // The completion stat picks the visible stars: 1 hides both, 2 shows the second only, 3
        // shows both, and any other value leaves them as they were.
        if (stats == 1)
        {
            img2ndStar.gameObject.SetActive(false);
            img3rdStar.gameObject.SetActive(false);
        }
        else if (stats == 2)
        {
            img2ndStar.gameObject.SetActive(true);
            img3rdStar.gameObject.SetActive(false);
        }
        else if (stats == 3)
        {
            img2ndStar.gameObject.SetActive(true);
            img3rdStar.gameObject.SetActive(true);
        }
        float bestTime = SceneController.GetBestTimeForLevel(buildIndex);
        txtBest.text = LocalizationManager.GetTranslation("Best") + ": " + Helper.GetFormattedTime(bestTime);
    }

    public void show()
    {
        updateInfo();
        uiElmWindow.Show(false);
    }

    public void hide()
    {
        uiElmWindow.Hide(false);
    }

    public void addObjectThatNeedClosing(GameObject obj)
    {
        // The object stays off until this window's out animation finishes.
        obj.gameObject.SetActive(false);
        closedForThis.Add(obj);
    }
}
