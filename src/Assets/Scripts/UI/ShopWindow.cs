/*
 * Runs the in-game shop panel: Start wires the close, restore, reward-video and four purchase
 * buttons, show refreshes free-star and offer text before animating in, and the IAP…Purchased
 * methods grant items once a purchase succeeds. A successful reward video waits one second, then
 * grants energy, animates stars, records the collection, sends analytics and refreshes the panel.
 * Objects passed to addObjectThatNeedClosing stay hidden until the panel's out animation ends. The
 * purchase flag lives in PlayerPrefs and cloud storage, and InitialCloudSync copies it from the
 * cloud to the device.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DoozyUI;
using DarkTonic.MasterAudio;
using I2.Loc;
using UnityEngine.Analytics;

public class ShopWindow : MonoBehaviour 
{
	public UIElement uiMyElement;
	public Button btnClose;
	public Button btnRestore;

	/// <summary>
	/// Makes the scroll-to-top animation run only on the first open of this instance's lifetime.
	/// </summary>
	private bool wasOpenedBefore;

	public ScrollRect scrollRect;

	public TextMeshProUGUI txtFreeStarCount;
	public TextMeshProUGUI txtFreeStarNextTime;
	public Button btnWatchAds;

	public Button btnPurchaseStar;
	public Button btnPurchasePass;
	public Button btnPurchase4Pass;
	public Button btnPurchaseUnlimited;

	public TextMeshProUGUI txtStarPrice;
	public TextMeshProUGUI txtPassPrice;

	public TextMeshProUGUI txt4PassesPrice;
	public TextMeshProUGUI txt4PassesPriceBeforeDiscount;
	public TextMeshProUGUI txtUnlimitedPrice;
	public TextMeshProUGUI txtUnlimitedPriceBeforeDiscount;

	public RectTransform rect4PassesDiscountHolder;
	public RectTransform rectUnlimitedDiscountHolder;

	public TextMeshProUGUI txtOfferEndsInPass;
	public TextMeshProUGUI txtOfferEndsInUnlimited;

	public const string MADE_PURCHASE = "made_purchase";

	public IAPManager iapManager;

	/// <summary>
	/// Set in Awake, so the most recently awakened window wins; InitialCloudSync does nothing while
	/// it is null.
	/// </summary>
	public static ShopWindow Instance;

	[HideInInspector]
	public List<GameObject> closedForThis = new List<GameObject>();

	private void Awake()
	{
		Instance = this;

		// Purchase buttons go through this per-window instance, while Restore calls the static
		// IAPManager.Instance.
		iapManager = new IAPManager();

		// Returns early when no DiscountOffer exists yet, skipping only the offer end-time
		// refresh.
		if(DiscountOffer.Instance == null)
		{
			return;
		}

		DiscountOffer.Instance.updateDiscountEndsIn();
	}

	private void Start()
	{		
		btnClose.onClick.AddListener(() => {
			hide();
		});

		btnRestore.onClick.AddListener(() => {
			IAPManager.Instance.RestorePurchase();
		});

		// Reactivates everything hidden for the shop and clears the list, so each object is
		// restored once per close.
		uiMyElement.OnOutAnimationsFinish.AddListener(() => {

			foreach(GameObject obj in closedForThis)
			{
				obj.SetActive(true);
			}

			closedForThis.Clear();
		});

		scrollRect.verticalNormalizedPosition = 0.0f;

		uiMyElement.OnInAnimationsFinish.AddListener(() => {

			if(wasOpenedBefore == false)
			{
				// A vertical normalized position of 0 is the bottom and 1 the top. The tween
				// scrolls from bottom to top over one second after a 0.5 s delay, and
				// SetUpdate(true) runs it on unscaled time, so it still plays while timeScale is
				// 0.
				scrollRect.verticalNormalizedPosition = 0.0f;

				scrollRect.DOVerticalNormalizedPos(1.0f, 1.0f).SetUpdate(true).SetEase(Ease.InOutCubic).SetDelay(0.5f);

				wasOpenedBefore = true;
			}


		});

		btnWatchAds.onClick.AddListener(() => {

			// Disabled until the ad finishes so repeated taps cannot request more videos; the
			// failure callback re-enables it, and on success updateInfo sets it from the remaining
			// star count.
			btnWatchAds.interactable = false;

			AdsController.ShowRewardVideo(LocalizationManager.GetTranslation("Ads To Retrieve Reward"), () => {
				
				Helper.DelayedFunc(() => {

					StoreItems.Instance.updateEnergyCount(StoreItems.MAX_ENERGY_VIDEO, true);

					// Read before StarCollected runs, so the animation and the analytics both use
					// the count before collecting.
					int starCount = FreeStars.GetCurrentStarCount();

					StoreItems.AnimateStarIncrease(starCount, btnWatchAds.transform, 0.0f, () => {

						if (Application.platform == RuntimePlatform.IPhonePlayer)
						{
							if(NotificationController.HasAskedForPermission() == false)
							{
								AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Enable Notification Text"),
									LocalizationManager.GetTranslation("Enable Notification"),
									"Okay", () => {

										NotificationController.AskForPermission();
									});
							}
						}

					});

					FreeStars.StarCollected();

					var param = new Dictionary<string, object>();
					param.Add("stars_collected", starCount);
					Analytics.CustomEvent("VideoAds", param);

					SA.Analytics.Google.GA_Manager.Client.SendEventHit ("Video Ads", "Stars Collected");

					updateInfo();

				}, 1.0f);

			}, () => {

				AlertWindow.ShowMsg(LocalizationManager.GetTranslation("No Ads Loaded Full"),
									LocalizationManager.GetTranslation("No Ads Loaded"),
									"Okay", null);
				
				btnWatchAds.interactable = true;
			});


		});

		btnPurchaseStar.onClick.AddListener(() => {

			iapManager.initiatePurchase("studio.selvobex.almostthere.stars");

		});

		btnPurchasePass.onClick.AddListener(() => {

			iapManager.initiatePurchase("studio.selvobex.almostthere.1pass");

		});

		btnPurchase4Pass.onClick.AddListener(() => {

			// An active discount switches both bundle buttons to the discounted product IDs.
			if(DiscountOffer.Instance.hasAnyDiscount())
			{
				iapManager.initiatePurchase("studio.selvobex.almostthere.4passes_disc");
			}
			else
			{
				iapManager.initiatePurchase("studio.selvobex.almostthere.4passes");
			}


		});

		btnPurchaseUnlimited.onClick.AddListener(() => {

			if(DiscountOffer.Instance.hasAnyDiscount())
			{
				iapManager.initiatePurchase("studio.selvobex.almostthere.unlimited_disc");
			}
			else
			{
				iapManager.initiatePurchase("studio.selvobex.almostthere.unlimited");
			}

		});

		rect4PassesDiscountHolder.gameObject.SetActive(false);
		rectUnlimitedDiscountHolder.gameObject.SetActive(false);
	}

	public void IAP20StarsPurchased()
	{
		setHasMadePurchase();

		StoreItems.Instance.increaseStarCount(20, true);

		AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Purchase Completed Text"),
			LocalizationManager.GetTranslation("Purchase Completed"), "Okay", null);
	}

	public void IAP1PassPurchased()
	{
		setHasMadePurchase();

		StoreItems.Instance.increasePassCount(1, true);

		AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Purchase Completed Text"),
			LocalizationManager.GetTranslation("Purchase Completed"), "Okay", null);
	}

	public void IAP4PassesPurchased()
	{
		setHasMadePurchase();

		// The four-pass bundle also grants 80 stars.
		StoreItems.Instance.increaseStarCount(80, true);
		StoreItems.Instance.increasePassCount(4, true);

		AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Purchase Completed Text"),
			LocalizationManager.GetTranslation("Purchase Completed"), "Okay", null);
	}

	public void IAPUnlimitedPurchased()
	{
		setHasMadePurchase();

		bool wasUnlimited = false;

		// The alert is skipped only when the pass count was already 99 before this purchase and
		// the player is not on iPhone.
		if(StoreItems.Instance.currentPassCount != 99)
		{
			wasUnlimited = true;
		}

		StoreItems.Instance.increaseStarCount(999, true);
		StoreItems.Instance.increasePassCount(99, true);

		if(wasUnlimited == true || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Purchase Completed Text"),
				LocalizationManager.GetTranslation("Purchase Completed"), "Okay", null);
		}
	}

	void updateInfo()
	{
		int starCount = FreeStars.GetCurrentStarCount();

		// Renders as a small "x" followed by current/maximum, for example "x 3/" followed by
		// FREE_STAR_MAX.
		txtFreeStarCount.text = "<size=50>x</size> " + starCount + "/" + FreeStars.FREE_STAR_MAX;

		if(starCount == FreeStars.FREE_STAR_MAX)
		{
			txtFreeStarNextTime.text = LocalizationManager.GetTranslation("Max Reached");
		}
		else
		{
			txtFreeStarNextTime.text = Helper.GetTranslationWithParams("Next Star Time",new string[]{FreeStars.GetNextStarTime().ToString()});
		}

		// Free stars are collected by watching ads, so the button is off when none are available.
		btnWatchAds.interactable = starCount == 0 ? false : true;

		if(DiscountOffer.Instance.hasAnyDiscount())
		{
			txtOfferEndsInPass.text = Helper.GetTranslationWithParams("Shop Offer",new string[]{DiscountOffer.Instance.getOfferEndTime()});
			txtOfferEndsInUnlimited.text = Helper.GetTranslationWithParams("Shop Offer",new string[]{DiscountOffer.Instance.getOfferEndTime()});

		}

		iapManager.updatePrice();
	}

	public void show()
	{
		updateInfo();

		uiMyElement.Show();

		// Pairs with hide: show pushes a back-button callback and hide pops one, so hide should
		// follow a show.
		GameController.StackBackButtonCallback(delegate () { 
			hide();
		});
	}

	public void hide()
	{
		uiMyElement.Hide();

		GameController.RemoveBackButtonCallback();
	}

	public void addObjectThatNeedClosing(GameObject obj)
	{
		// obj.gameObject is obj itself, so this hides the object passed in.
		obj.gameObject.SetActive(false);
		closedForThis.Add(obj);
	}



	#region Cloud Save

	void setHasMadePurchase()
	{		
		// Written locally and to the cloud so that InitialCloudSync can restore it on another
		// install.
		PlayerPrefs.SetInt(MADE_PURCHASE, 1);

		NPBinding.CloudServices.SetLong(MADE_PURCHASE, 1);

		StoreItems.Instance.hideEnergyCount();
	}

	public static bool HasMadePurchase()
	{
		return PlayerPrefs.GetInt(MADE_PURCHASE, 0) == 1;
	}

	public static void InitialCloudSync()
	{
		long madePurchase = NPBinding.CloudServices.GetLong(MADE_PURCHASE);

		// Copies the flag to the device only when the cloud holds 1 and the device does not. It
		// also needs a window instance, because setHasMadePurchase is an instance method.
		if(madePurchase == 1 && HasMadePurchase() == false && Instance != null)
		{
			Instance.setHasMadePurchase();

			StoreItems.Instance.updateInfo();
		}
	}

	public static void RemoveCloudSync()
	{
		// Clears only the cloud value; the PlayerPrefs flag read by HasMadePurchase stays as it
		// is.
		NPBinding.CloudServices.SetLong(MADE_PURCHASE, 0);
	}

	#endregion
}
