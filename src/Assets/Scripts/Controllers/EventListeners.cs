/*
 * A static hub that forwards each game event to the systems that react to it, calling them in the
 * listed order. Callers raise an event here once instead of calling each system themselves.
 * StartedHuggingWall, WallJump and ControlUpdated have empty bodies.
 */
using UnityEngine;

public class EventListeners 
{
	public static void StartedHuggingWall( Collider2D coll ){
	}

	public static void WallJump( Collider2D coll ){
	}


	public static void OnFingerLifted( ){
		TutorialController.OnFingerLifted();
	}

	public static void SwipedInvalidArea(){
		PlayerController.TouchedInvalidArea();
		TutorialController.TouchedInvalidArea();
	}

	public static void ControlUpdated(){
	}

	/// <summary>
	/// The player's shadow, the level, the tutorial and the store items each receive the same
	/// active state.
	/// </summary>
	public static void PlayerActiveStateChanged( bool val ){
		PlayerShadow.PlayerActiveStateChanged( val );
		LevelController.PlayerActiveStateChanged( val );
		TutorialController.PlayerActiveStateChanged( val );
		StoreItems.PlayerActiveStateChanged( val );
	}

	public static void PlayerDied(){
		LevelController.PlayerDied ();
	}

	public static void PlayerJumped(){
		InputController.PlayerJumped ();
	}

	public static void LevelCompleted(){
		LevelController.LevelCompleted ();
	}

	public static void LevelStarted(){
		StoreItems.LevelStarted();
		SettingsWindow.LevelStarted();
	}

	/// <summary>
	/// Starting or removing cloud sync notifies the same three systems in the same order.
	/// </summary>
	public static void InitialCloudSync(){
		SceneController.InitialCloudSync ();
		StoreItems.InitialCloudSync ();
		ShopWindow.InitialCloudSync ();
	}

	public static void RemoveCloudSync(){
		SceneController.RemoveCloudSync ();
		StoreItems.RemoveCloudSync ();
		ShopWindow.RemoveCloudSync ();
	}

	public static void DiscountEndsInUpdated(){
		IAPManager.DiscountEndsInUpdated ();
	}

	public static void FirstOpenedAtHasBeenSet(){
		DiscountOffer.FirstOpenedAtHasBeenSet ();
	}

	/// <summary>
	/// Settings, pause and menu each get the new language so they can update their text.
	/// </summary>
	public static void OnLanguageChanged( string language ){
		SettingsWindow.OnLanguageChanged ( language );
		PauseWindow.OnLanguageChanged (language);
		MenuController.OnLanguageChanged (language);
	}
}
