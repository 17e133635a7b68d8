/*
 * A modal shown during a level when energy is needed. show() pauses the level, hides the HUD and
 * starts a coroutine that refreshes the refill countdown every half second of real time. The
 * window closes when the countdown ends, after a rewarded video, or on enable if a purchase was
 * already made. After the out-animation, the Awake listener restores the HUD and unpauses, unless
 * Quit has replaced that listener with a load of the Main scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DoozyUI;
using UnityEngine.UI;
using TMPro;

public class EnergyRequiredWindow : MonoBehaviour
{
	public UIElement myElement;
	public Button btnWatchAds;
	public Button btnShop;
	public Button btnQuit;
    public TextMeshProUGUI txtRefillTime;
    /// <summary>
    /// One cached wait object is reused on every loop. It counts real time, so it keeps running
    /// even when Time.timeScale is zero.
    /// </summary>
    private WaitForSecondsRealtime wfsrt;
    /// <summary>
    /// Set by show() and never reset here. It keeps hides that happen before the first show from
    /// unpausing the level or re-enabling the HUD.
    /// </summary>
    public bool hasBeenShownOnce = false;

	public static EnergyRequiredWindow Instance;

    private void Awake()
	{
		Instance = this;
        wfsrt = new WaitForSecondsRealtime(.5f);
        btnQuit.onClick.AddListener(() => {
			// This removes the listeners added in code, including the unpause listener from Awake.
			// Quitting then loads Main instead of resuming the level.
			myElement.OnOutAnimationsFinish.RemoveAllListeners();
			hide();
			InputController.Instance.setJoystickVisibility(false);
            myElement.OnOutAnimationsFinish.AddListener(() => {
                SceneController.LoadScene("Main");
            });
        });

        btnShop.onClick.AddListener(()=> {
            ShopWindow.Instance.addObjectThatNeedClosing(gameObject);
            ShopWindow.Instance.show();
		});

        btnWatchAds.onClick.AddListener(()=> {
            // On success, energy is granted after 0.5 s and the window hides 1 s later. On failure
            // with no internet, an alert is shown. On failure with internet, energy is still
            // granted and the window hides.
            AdsController.ShowRewardVideo(I2.Loc.LocalizationManager.GetTranslation("Ads To Refill Energy"), () =>
            {
                Helper.DelayedFunc(() =>
                {
                    StoreItems.Instance.updateEnergyCount(StoreItems.MAX_ENERGY_VIDEO, true);

                    Helper.DelayedFunc(() =>
                    {
                        hide();

                    }, 1f);
                }, 0.5f);
            }, ()=>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    AlertWindow.ShowMsg(I2.Loc.LocalizationManager.GetTranslation("No Ads Loaded Full"), I2.Loc.LocalizationManager.GetTranslation("No Ads Loaded"), "Okay", null);
                }
                else
                {
                    StoreItems.Instance.updateEnergyCount(StoreItems.MAX_ENERGY_VIDEO, true);
                    hide();
                }
            });
        });

        myElement.OnOutAnimationsFinish.AddListener(()=>{
			if (hasBeenShownOnce)
			{
				LevelController.Instance.hudRect.gameObject.SetActive(true);
				LevelController.UnPauseGame();
			}
		});
	}

    private void OnEnable()
    {
        // If a purchase has already been made, the window hides as soon as it is enabled.
        if (ShopWindow.HasMadePurchase())
        {
            hide();
            return;
        }
    }
    private IEnumerator coroutineToUpdateRefillTime()
    {
        while (true)
        {
            updateRefillTime();
            yield return wfsrt;
        }
    }
    
    
    private void updateRefillTime()
    {
        long remainingTimeToRefilEnergy = StoreItems.Instance.getRemainingTimeToRefilEnergy();
        // The remaining value is shown as two-digit minutes and seconds, so 125 displays as 02:05.
        txtRefillTime.text = Helper.GetTranslationWithParams("Energy Auto Refill Time", string.Format("<color=#D25353>{0:D2}:{1:D2}</color>",remainingTimeToRefilEnergy / 60, remainingTimeToRefilEnergy % 60));

        // When the countdown reaches zero or below, energy is granted and hide() stops this
        // coroutine.
        if (remainingTimeToRefilEnergy <= 0)
        {
            StoreItems.Instance.updateEnergyCount(StoreItems.MAX_ENERGY_VIDEO, true);
            hide();
        }
    }
	
	public void show()
	{
        // The coroutine is started by name so that hide() can stop it with the same string.
        StartCoroutine("coroutineToUpdateRefillTime");
		hasBeenShownOnce = true;
		LevelController.PauseGame();
		LevelController.Instance.modal.gameObject.SetActive(true);
		myElement.transform.SetAsLastSibling();
		myElement.Show(false);
		LevelController.Instance.hudRect.gameObject.SetActive(false);
		StoreItems.Show();
	}

	public void hide()
	{
		// Returning when the element is missing or already hidden makes repeated hide calls, such
		// as a countdown tick and a video callback, do nothing after the first.
		if (myElement == null || !myElement.isVisible)
		{
			return;
		}
        StopCoroutine("coroutineToUpdateRefillTime");
		if (LevelController.Instance != null)
		{
			LevelController.Instance.modal.gameObject.SetActive(false);
		}
		StoreItems.Hide();
        
		if (myElement != null)
		{
			myElement.Hide(false);
		}
	}
}
