/*
 * Schedules and clears the game's local reminders through the VoxelBusters NotificationService,
 * and reports launches that come from a notification. Reset, called in Start, cancels everything
 * and rebuilds the set from the current star count. The set holds star notifications and a daily
 * reminder. The title of each notification is stored in its user info. When the app is launched
 * from a notification, that title is read back and sent to Unity Analytics and to Google Analytics
 * as the event type.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using VoxelBusters.NativePlugins;
using System;
using System.Collections.Generic;

public class NotificationController : MonoBehaviour {
    const string SHOWED_NOTIFICATION_REQUEST = "notification_request";

    void Start() {
        Reset();
    }

    public static void AskForPermission() {
        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
        // The flag is stored whatever the player answers, so HasAskedForPermission only tells
        // whether the request was made.
        PlayerPrefs.SetInt(SHOWED_NOTIFICATION_REQUEST, 1);
    }

    public static bool HasAskedForPermission() {
        return PlayerPrefs.GetInt(SHOWED_NOTIFICATION_REQUEST, 0) == 1;
    }

    public static void Reset() {
        // Reset does nothing in the editor, so nothing is cleared or scheduled there.
        if(Application.isEditor) return;
        // Cancelling first means repeated Reset calls replace the whole schedule instead of
        // stacking copies. This also drops any energy refill notification scheduled earlier.
        ClearAll();
        CreateLocalNotification();
    }

    public static void ClearAll() {
        NPBinding.NotificationService.CancelAllLocalNotification();
        NPBinding.NotificationService.ClearNotifications();
    }

    static private void CreateLocalNotification() {
        // Returns before scheduling anything, including the daily reminder, when a purchase has
        // been made and currentPassCount equals 99.
        if(ShopWindow.HasMadePurchase() && StoreItems.Instance.currentPassCount == 99) return;

        // With 5 stars there is nothing left to unlock, so no star notifications are made.
        if(FreeStars.GetCurrentStarCount() != 5) {
            // With 4 stars the next star is also the last one, so only the max-stars notification
            // is scheduled for it.
            if(FreeStars.GetCurrentStarCount() < 4) {
                CrossPlatformNotification _notification = CreateNotification("Star Unlocked", "A star has been unlocked. Collect Now!", FreeStars.GetNextStarTime() * 60L);
                NPBinding.NotificationService.ScheduleLocalNotification(_notification);
            }

            // GetNextStarTime is multiplied by 60 because the delay is in seconds, and every star
            // after the next one adds an hour. Example: 2 stars and a next star in 30 gives 1800 +
            // (5 - 2 - 1) * 3600 = 9000 seconds.
            CrossPlatformNotification _notification1 = CreateNotification("Max Stars Unlocked", "All stars have been unlocked. Collect Now!", FreeStars.GetNextStarTime() * 60L + (5 - FreeStars.GetCurrentStarCount() - 1) * 60 * 60);
            NPBinding.NotificationService.ScheduleLocalNotification(_notification1);
        }

        // First fires 24 hours after this Reset and then repeats daily.
        CrossPlatformNotification _notification2 = CreateNotification("Time to Play", "You are almost there, Play now!", 24 * 60 * 60, eNotificationRepeatInterval.DAY);
        NPBinding.NotificationService.ScheduleLocalNotification(_notification2);

        Debug.Log("Notification Created");
    }

    static public void CreateTestNotification() {
        CrossPlatformNotification _notification = CreateNotification("Almost There", "Test!", 10);
        NPBinding.NotificationService.ScheduleLocalNotification(_notification);
    }

    static public void CreateEnergyRefillNotification() {
        // The delay is the remaining refill time and is used as seconds.
        CrossPlatformNotification _notification = CreateNotification("Energy Refilled", "Energy has been fully refilled. Come Play Now!", StoreItems.Instance.getRemainingTimeToRefilEnergy());
        NPBinding.NotificationService.ScheduleLocalNotification(_notification);
    }

    static private CrossPlatformNotification CreateNotification(string title, string body, long _fireAfterSec, eNotificationRepeatInterval _repeatInterval = eNotificationRepeatInterval.NONE) {
        // 1. Create user dictionary
        IDictionary _notificationInfo = new Dictionary<string, string>();
        // The title doubles as the notification's type key, which
        // DidLaunchWithLocalNotificationEvent reads back for analytics.
        _notificationInfo["type"] = title;

        // 2. Create platform specific settings
        CrossPlatformNotification.iOSSpecificProperties _iOSProperties = new CrossPlatformNotification.iOSSpecificProperties();
        _iOSProperties.HasAction = true;
        _iOSProperties.AlertAction = "alert action";

        CrossPlatformNotification.AndroidSpecificProperties _androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
        _androidProperties.ContentTitle = title;

        return new CrossPlatformNotification() {
                   AlertBody = body,
                   FireDate = DateTime.Now.AddSeconds(_fireAfterSec),
                   RepeatInterval = _repeatInterval,
                   UserInfo = _notificationInfo,
                   iOSProperties = _iOSProperties,
                   AndroidProperties = _androidProperties
        };
    }

    void OnEnable() {
        // Subscribed only while this component is enabled; OnDisable removes the same handler.
        NotificationService.DidLaunchWithLocalNotificationEvent += DidLaunchWithLocalNotificationEvent;
    }

    void OnDisable() {
        NotificationService.DidLaunchWithLocalNotificationEvent -= DidLaunchWithLocalNotificationEvent;
    }

    private void DidLaunchWithLocalNotificationEvent(CrossPlatformNotification notification) {
        Debug.Log("Lauched with notification: " + notification.UserInfo["type"]);
        string _eventKey = "Notification";

        Analytics.CustomEvent(_eventKey, new Dictionary<string, object> {
            {"type", notification.UserInfo["type"]}
        });

        SA.Analytics.Google.GA_Manager.Client.SendEventHit("Notification", notification.UserInfo["type"].ToString(), string.Empty, -1, false);
    }
}
