/*
 * Tracks two discounts: an event discount that ends at the remote DiscountEndsIn time, and a
 * sign-up discount lasting SignUpDiscountLastsFor hours (24 by default) from first open. A
 * shop-offer label is shown while either one is running. OnEnable polls the remote string every 10
 * seconds and refreshes the label every 30 seconds. Once a running event discount is found,
 * polling stops and its end time becomes DiscountEndTime, which getOfferEndTime formats for the
 * label. The end times and the nag flag are static, so they are shared by every instance.
 */
using System;
using UnityEngine;
using TMPro;
using I2.Loc;

public class DiscountOffer : MonoBehaviour {

	public static DiscountOffer Instance;

	public TextMeshProUGUI txtOfferEndsIn;

	static string EVENT_DISCOUNT_ENDS_IN = string.Empty;
	public static DateTime EventDiscountEndTime, SignUpDiscountEndTime, DiscountEndTime;
	public static int SIGN_UP_DISCOUNT_LASTS_FOR;
	static bool _HasNaggedForDiscount = false;
	void Awake(){
		Instance = this;
		SIGN_UP_DISCOUNT_LASTS_FOR = RemoteSettings.GetInt( "SignUpDiscountLastsFor", 24 );
		// The static flag limits the delayed shop prompt to one showing. It appears only for
		// non-purchasers with more than 10 levels unlocked in world 1 and a newWorldUnlockNumber
		// of 0.
		if( hasAnyDiscount() && GameController.Instance.newWorldUnlockNumber == 0 && SceneController.GetLevelUnlockedInWorld( 1 ) > 10 && !ShopWindow.HasMadePurchase() && !_HasNaggedForDiscount){
			_HasNaggedForDiscount = true;
			Helper.DelayedFunc(()=>{
				ConfirmWindow.ShowMsg( LocalizationManager.GetTranslation( "Discount Available Text" ), LocalizationManager.GetTranslation( "Discount Available" ), LocalizationManager.GetTranslation( "Shop" ), "Cancel",()=>{
					MenuController.Instance.btnShop.onClick.Invoke();	
				});
			}, 1f );
		}
	}

	void OnEnable(){
		// Cancelling before rescheduling keeps repeated enables from stacking duplicate repeating
		// invokes.
		if( IsInvoking( "updateDiscountEndsIn" ) ) CancelInvoke( "updateDiscountEndsIn" );
		InvokeRepeating( "updateDiscountEndsIn", 0f, 10f );
		reset();
		if( IsInvoking( "reset" ) ) CancelInvoke( "reset" );
		InvokeRepeating( "reset", 30f, 30f );
	}

	void reset(){
		if( hasAnyDiscount() ){
			txtOfferEndsIn.text = LocalizationManager.GetTranslation( "Shop Offer");
			txtOfferEndsIn.GetComponent<Localize>().OnLocalize();
			txtOfferEndsIn.gameObject.SetActive( true );
		}else{
			txtOfferEndsIn.gameObject.SetActive( false );
		}
	}

	public string getOfferEndTime(){
		// With 1 day, 3 hours and 5 minutes left this gives "1d 03h 05m"; with less than a day it
		// gives "03h 05m".
		TimeSpan t = DiscountEndTime - DateTime.Now;
		if( t.Days > 0)
			return string.Format("{0:D1}d {1:D2}h {2:D2}m", t.Days, t.Hours, t.Minutes );
		return string.Format("{0:D2}h {1:D2}m",  t.Hours, t.Minutes );
	}

	public void updateDiscountEndsIn(){
		// Only a changed remote string is processed, and ParseExact throws on any text that is not
		// in the yyyy-MM-dd HH:mm format.
		if( EVENT_DISCOUNT_ENDS_IN != RemoteSettings.GetString( "DiscountEndsIn", string.Empty ) ){
			EVENT_DISCOUNT_ENDS_IN = RemoteSettings.GetString( "DiscountEndsIn", string.Empty );
			if( EVENT_DISCOUNT_ENDS_IN != string.Empty ){
				EventDiscountEndTime = DateTime.ParseExact( EVENT_DISCOUNT_ENDS_IN, "yyyy-MM-dd HH:mm",null);
				reset ();
				if( hasEventDiscount() ){
					if( IsInvoking( "updateDiscountEndsIn" ) ) CancelInvoke( "updateDiscountEndsIn" );
					setDiscountEndsIn( EventDiscountEndTime );
				}
			}
		}
	}

	public bool hasAnyDiscount(){
		return hasEventDiscount () || hasInternalDiscount ();
	}

	public bool hasEventDiscount(){
		if( EVENT_DISCOUNT_ENDS_IN != string.Empty )
			return EventDiscountEndTime.CompareTo( DateTime.Now ) > 0;
		return false;
	}

	public void setDiscountEndsIn(DateTime discountEndsInTime){
		DiscountEndTime = discountEndsInTime;
		reset ();
		EventListeners.DiscountEndsInUpdated ();
	}

	public bool hasInternalDiscount(){
		// A first-open value of zero disables the sign-up discount.
		if( SceneController.GetFirstOpenedAt() == 0L  ) return false;
		return SignUpDiscountEndTime.CompareTo( DateTime.Now ) > 0;
	}

	public void setInternalDiscount(){
		if( SceneController.GetFirstOpenedAt() == 0L )
			return;
		
		// The stored first-open value is read as DateTime ticks.
		SignUpDiscountEndTime = new DateTime( SceneController.GetFirstOpenedAt() ).AddHours( SIGN_UP_DISCOUNT_LASTS_FOR );
		reset ();
	}

	public void OnModifyLocalization(){
		if( string.IsNullOrEmpty( Localize.MainTranslation ) ) return;
		// Replaces the {P0} placeholder with a newline followed by the remaining time.
		Localize.MainTranslation = Localize.MainTranslation.Replace( "{P0}", "\n" + getOfferEndTime() );
	}

	public static void FirstOpenedAtHasBeenSet(){
		if(Instance != null){
			Instance.setInternalDiscount ();
			// An event discount keeps priority, so the sign-up end time becomes DiscountEndTime
			// only when no event discount is running.
			if( !Instance.hasEventDiscount() ){
				Instance.setDiscountEndsIn( SignUpDiscountEndTime );
			}
		}
	}
}
