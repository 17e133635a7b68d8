/*
 * Wraps the Appodeal SDK to show interstitial and rewarded video ads and to run caller callbacks
 * when they end. Start sets up and initializes the SDK once, with this component as the listener
 * for both ad types. The static Show methods go through SettingUpAdsConf, which stores the
 * callbacks, pauses the level, and then either shows a ready ad, waits 15 seconds for one to load,
 * or fails. SDK callbacks track load state per type, silence music while an ad is on screen, and
 * invoke or clear the stored callbacks. Only one pair of callbacks is held at a time, so a new
 * request replaces any pending one.
 */
using UnityEngine;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using System;
using I2.Loc;

public class AdsController : MonoBehaviour, IInterstitialAdListener, IRewardedVideoAdListener {
	public const string ANDROID_KEY = "YOUR_APPODEAL_ANDROID_APP_KEY";
	public const string IOS_KEY = "YOUR_APPODEAL_IOS_APP_KEY";
	static string AppKey = string.Empty;
	public static DateTime LastShowedAdsAt;
	public static AdsType LastShownAdType;
	/// <summary>
	/// Callbacks from the latest request. Each is cleared after it runs once, and OnFailed is also
	/// cleared as soon as an ad actually shows.
	/// </summary>
	static Action OnFinishedReward, OnFailed;
	private enum AdsState {NotRequested, Requested, Loaded}
	/// <summary>
	/// Load callbacks set these to Loaded, and they go back to NotRequested when the ad shows or
	/// fails to load. IsReady reads only these fields, not the SDK.
	/// </summary>
	private static AdsState IntertitialAdState, RewardAdState;
	static bool ShowIntertitialAdsASAP, ShowRewardAdsASAP;
	public enum AdsType{ Interstitial, Reward}
	public const string SHOW_TEST_ADS = "show_test_ads";
	public const string SHOW_ADS = "show_ads";
	/// <summary>
	/// Music volume saved in _AdsShow so that _AdClosed can put it back.
	/// </summary>
	static float _MusicVolume;
	public static AdsController Instance;

	void Awake(){
		Instance = this;
	}

    void Start () 
	{
        AppKey = string.Empty;
        AppKey = ANDROID_KEY;
        // Backdated one day so that HasTimePassedForAd returns true for any interval up to a day
        // before the first ad is shown.
        LastShowedAdsAt = System.DateTime.Now.AddDays(-1);
		if( IsShowingTestAds())
			Appodeal.setTesting(true);
		Appodeal.setLogLevel (Appodeal.LogLevel.None);
		Appodeal.setAutoCache (Appodeal.INTERSTITIAL, true);
		Appodeal.setAutoCache (Appodeal.REWARDED_VIDEO, true);
		Appodeal.setInterstitialCallbacks (this);
		Appodeal.setRewardedVideoCallbacks (this);

		if( Application.platform == RuntimePlatform.Android){
			Appodeal.disableNetwork( "startapp");
			Appodeal.disableNetwork( "yandex");
		}

		Appodeal.initialize (AppKey, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO);
    }

	void OnApplicationFocus( bool hasFocus ){
		if( hasFocus ){
			Appodeal.onResume();
		}
	}

	public static void PrepareAdsBeforehand(){
	}

	/// <summary>
	/// True only when strictly more than time seconds have passed since LastShowedAdsAt. For
	/// example, with time 60 and the last ad at 12:00:00, it is false at exactly 12:01:00 and true
	/// just after.
	/// </summary>
	public static bool HasTimePassedForAd(int time){
		return DateTime.Now.CompareTo( LastShowedAdsAt.AddSeconds( time ) ) > 0;
	}

	public static bool IsReady( AdsType type ){
		if( type == AdsType.Interstitial ){
			return IntertitialAdState == AdsState.Loaded;
		}
		if( type == AdsType.Reward ){
			return RewardAdState == AdsState.Loaded;
		}
		return false;
	}

	static void SettingUpAdsConf( AdsType type, string text = "Showing ads to refill energy.", Action onFinishedReward = null, Action onFailed = null ){
		OnFinishedReward = onFinishedReward;
		OnFailed = onFailed;

		if( LevelController.Instance != null )
			LevelController.Instance.hudRect.gameObject.SetActive( false );

		if( LevelController.Instance != null ){
			LevelController.PauseGame();
		}

		StoreItems.Show();

		// When ads are turned off, or when running in the editor, a dialog stands in for the ad.
		// Pressing its button runs the finish path, so callers still receive OnFinishedReward.
		if( !IsShowingAds() || Application.isEditor ){
			AlertWindow.ShowMsg( "This is a fake window which imitates showing ads.", "Showing Ads", "Okay", ()=>{
				_AdFinished( AdsController.AdsType.Reward );
			});
			return;
		}

		// With no loaded ad and no network, OnFailed runs at once. Otherwise a blocking message
		// stays up for 15 seconds, then the ad is shown if it has loaded by then, or OnFailed
		// runs.
		if( !IsReady( type ) ){
			if( Application.internetReachability == NetworkReachability.NotReachable){
				if( OnFailed != null ){
					OnFailed();
				}
				return;
			}
			BlockingMSGWindow.ShowMsg( text);
			Helper.DelayedFunc(()=>{ // Waiting for ads to load
				BlockingMSGWindow.HideMsg();
				if( IsReady( type ) ){
					if( type == AdsType.Interstitial )
						Appodeal.show (Appodeal.INTERSTITIAL);
					else
						Appodeal.show(Appodeal.REWARDED_VIDEO);
				}else{
					if( OnFailed != null ){
						OnFailed();
					}
				}
			}, 15f);
			return;
		}

		if( type == AdsType.Interstitial )
			Appodeal.show (Appodeal.INTERSTITIAL);
		else
			Appodeal.show(Appodeal.REWARDED_VIDEO);
	}
	#region Ad Control Methods

	public static void SetTestAds(bool val ){
		PlayerPrefs.SetInt( SHOW_TEST_ADS, val ? 1 : 0 );
		PlayerPrefs.Save ();
	}

	public static bool IsShowingTestAds(){
		return PlayerPrefs.GetInt( SHOW_TEST_ADS, 0 ) == 1;
	}

	public static void SetShowAds(bool val ){
		PlayerPrefs.SetInt( SHOW_ADS, val ? 1 : 0 );
		PlayerPrefs.Save ();
	}

	public static bool IsShowingAds(){
		// Defaults to 1, so ads stay on until SetShowAds(false) is stored.
		return PlayerPrefs.GetInt( SHOW_ADS, 1 ) == 1;
	}

	public static void ShowInterstitialAd( string text = "Showing ads to refill energy.", Action onFinishedReward = null, Action onFailed = null ){
		SettingUpAdsConf( AdsType.Interstitial, text, onFinishedReward, onFailed );
	}

	public static void ShowRewardVideo( string text = "Showing ads to refill energy.", Action onFinishedReward = null, Action onFailed = null ){
		SettingUpAdsConf( AdsType.Reward, text, onFinishedReward, onFailed );
	}

	static void _AdsShow( AdsType type ){
		LastShownAdType = type;
		LastShowedAdsAt = DateTime.Now;
		_MusicVolume = SettingsWindow.GetMusicVolume ();
		// Sets the music volume to -80 while the ad plays. The earlier value was saved just above
		// for _AdClosed.
		SettingsWindow.SetMusicVolume ( -80f );
		OnFailed = null;
	}

	static void _AdFinished( AdsType type ){
		BlockingMSGWindow.HideMsg();
		if (OnFinishedReward != null) {
			OnFinishedReward ();
			OnFinishedReward = null;
		}
	}

	static void _AdFailed( AdsType type ){
		BlockingMSGWindow.HideMsg();
		if (OnFailed != null) {
			OnFailed ();
			OnFailed = null;
		}
	}

	static void _AdClosed( AdsType type ){
		LastShowedAdsAt = DateTime.Now;
		SettingsWindow.SetMusicVolume ( _MusicVolume );
	}
	#endregion

	#region Ad Callbacks
	/// <summary>
	/// If a show was queued for when this ad loads, both queue flags are cleared and the ad is
	/// shown immediately.
	/// </summary>
	public void onInterstitialLoaded(bool isPrecache){
		IntertitialAdState = AdsState.Loaded;
		if( ShowIntertitialAdsASAP ){
			ShowIntertitialAdsASAP = false;
			ShowRewardAdsASAP = false;
			Appodeal.show (Appodeal.INTERSTITIAL);
		}
	}

	public void onInterstitialFailedToLoad(){
		IntertitialAdState = AdsState.NotRequested;
		if( ShowIntertitialAdsASAP ){
			ShowIntertitialAdsASAP = false;
			ShowRewardAdsASAP = false;
		}
		_AdFailed( AdsType.Interstitial );
	}

	public void onInterstitialShown(){
		_AdsShow( AdsType.Interstitial );
		IntertitialAdState = AdsState.NotRequested;
	}

	/// <summary>
	/// An interstitial counts as finished when it closes, so OnFinishedReward runs whenever one is
	/// dismissed.
	/// </summary>
	public void onInterstitialClosed(){
		_AdFinished( AdsType.Interstitial );
		_AdClosed( AdsType.Interstitial );
	}

	public void onInterstitialClicked(){
	}


	public void onRewardedVideoLoaded(){
		RewardAdState = AdsState.Loaded;
		if( ShowRewardAdsASAP ){
			ShowIntertitialAdsASAP = false;
			ShowRewardAdsASAP = false;
			Appodeal.show(Appodeal.REWARDED_VIDEO);
		}
	}

	public void onRewardedVideoFailedToLoad(){
		RewardAdState = AdsState.NotRequested;
		if( ShowRewardAdsASAP ){
			ShowIntertitialAdsASAP = false;
			ShowRewardAdsASAP = false;
		}
		_AdFailed( AdsType.Reward );
	}

	public void onRewardedVideoShown(){
		_AdsShow( AdsType.Reward );
		RewardAdState = AdsState.NotRequested;
	}

	/// <summary>
	/// Music is restored on every close, but the reward callback runs only when the SDK reports the
	/// video was watched to the end.
	/// </summary>
	public void onRewardedVideoClosed(bool finished){
		_AdClosed( AdsType.Reward );
		if( finished )
			_AdFinished( AdsType.Reward );
	}

	public void onRewardedVideoFinished(int amount, string name){
	}
	#endregion
}
