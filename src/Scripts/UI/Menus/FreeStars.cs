/*
 * Free stars accrue at one per whole hour since a stored collection timestamp, capped at
 * FREE_STAR_MAX. This component shows the count, the time to the next star, and a button that
 * opens the shop. The timestamp is kept in PlayerPrefs as a DateTime tick string, and the count is
 * recomputed from it on each call rather than stored.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class FreeStars : MonoBehaviour
{
	public UnityEngine.UI.Button btnFreeStar;
	public Transform freeStarButtonHolder;
	public GameObject starCountBadge;
	public TextMeshProUGUI txtStarCount;
	public TextMeshProUGUI txtNext;
	public RectTransform rectShine;

	private const string LAST_COLLECTED_AT = "last_star_coll";

	public static FreeStars Instance;
	public const int FREE_STAR_MAX = 5;

    private void Awake()
    {
        FreeStars.Instance = this;
        if (FreeStars.GetCurrentStarCount() > 0 && !ShopWindow.HasMadePurchase() && SceneController.GetLevelUnlockedInWorld(1) > 10)
        {
            Helper.PopTransform(this.freeStarButtonHolder.transform, 2.5f, 1.2f, 0.25f, 0.5f);
            Helper.ShineMove(this.rectShine, 100f, 1.5f, 2.5f);
        }
    }

    private void OnEnable()
	{
		reset();

		if (IsInvoking("reset"))
		{
			CancelInvoke("reset");
		}

		// The first refresh lands just after the next minute boundary: at 15 s past the minute it
		// fires in 46 s, then every 30 s after that.
		InvokeRepeating("reset", (60-GetTimePassed().Seconds) + 1, 30);
	}

	public void reset()
	{
		int currentStarCount = GetCurrentStarCount();
		if (currentStarCount == FREE_STAR_MAX)
		{
			txtNext.text = string.Empty;
		}
		else
		{
			txtNext.text = LocalizationManager.GetTranslation("Next Star Time");
			txtNext.GetComponent<Localize>().OnLocalize(true);

		}

		if (currentStarCount == 0)
		{
			starCountBadge.gameObject.SetActive(false);
		}
		else
		{
			starCountBadge.gameObject.SetActive(true);
		}
		
		// Listeners are cleared first because reset runs repeatedly and would otherwise stack
		// duplicate shop handlers.
		btnFreeStar.onClick.RemoveAllListeners();
		btnFreeStar.onClick.AddListener(()=> {
			MenuController.Instance.btnShop.onClick.Invoke();
		});
		
		txtStarCount.text = GetCurrentStarCount().ToString();
	}


	public static long GetNextStarTime()
	{
		TimeSpan ticksPasted = GetTimePassed();
		// Gives the minutes until the next star from the minute part of the elapsed time: 2 h 25
		// min elapsed gives 35.
		return (60 - ticksPasted.Minutes);
	}

	public static int GetCurrentStarCount()
	{
		TimeSpan ticksPasted = GetTimePassed();
		int count = Mathf.Clamp((int)ticksPasted.TotalHours,0,FREE_STAR_MAX);
		return count;
	}

	private static TimeSpan GetTimePassed()
	{
		long lastStarCollectedTime = GetLastStarCollectedTime();
		return DateTime.Now - new DateTime(lastStarCollectedTime);
	}

	public static void StarCollected()
	{
		SetStarCollectedTimeToNow(true);
		if (Instance != null)
		{
			Instance.reset();
		}

		NotificationController.Reset();
	}

	public static void SetStarCollectedTimeToNow(bool keepRemainingMin = true)
	{
		DateTime now = DateTime.Now;
		
		if (keepRemainingMin)
		{
			if (GetCurrentStarCount() != FREE_STAR_MAX)
			{
				// Keeps the partial hour: with 3 h 40 min elapsed, the new stamp is now minus 40
				// min, so the count drops to 0 and the next star comes in 20 min. At the cap, the
				// stamp is simply now.
				now = now.AddMinutes(-GetTimePassed().Minutes);
			}
		}
		else
		{
			// Used when no stamp exists: backdating by 2 h 25 min starts the player with 2 stars
			// and 35 min until the third.
			now = now.AddHours(-2).AddMinutes(-25);
		}
		

		SetStarCollectedTime(now.Ticks.ToString());
	}

	public static void SetStarCollectedTime(string val)
	{
		PlayerPrefs.SetString(LAST_COLLECTED_AT, val);
	}

	public static long GetLastStarCollectedTime()
	{
		string value = PlayerPrefs.GetString(LAST_COLLECTED_AT, string.Empty);

		if (value.Equals(string.Empty))
		{
			SetStarCollectedTimeToNow(false);
			value = PlayerPrefs.GetString(LAST_COLLECTED_AT, string.Empty);
		}
		
		return Int64.Parse(value);
	}

	private void OnApplicationPause(bool pauseState)
	{
		if (pauseState)
		{
			reset();
		}
	}

	public void OnModifyLocalization()
	{
		if (string.IsNullOrEmpty(Localize.MainTranslation))
		{
			return;
		}

		int currentStarCount = GetCurrentStarCount();
		if (currentStarCount == FREE_STAR_MAX)
		{
			Localize.MainTranslation = string.Empty;
		}
		else
		{
			Localize.MainTranslation = Localize.MainTranslation.Replace("{P0}", GetNextStarTime().ToString());
		}
	}
}
