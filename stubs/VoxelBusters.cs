// Stand-in for VoxelBusters Native Plugins (NPBinding): a cloud key-value store kept in a file in the data folder
// (synchronised a moment after Initialise; changes made by another run reported when the app resumes), local
// notifications kept in a file and printed (a due one reported as the launch notification), and the share sheet and
// prompt dialog printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.StandIn;
using VoxelBusters.NativePlugins;

// The plug-in's entry point (in the global namespace, as the plug-in has it): the services the game calls.
public static class NPBinding
{
    static CloudServices cloudServices;
    static NotificationService notificationService;
    static Sharing sharing;
    static UI ui;

    public static CloudServices CloudServices { get { return cloudServices ?? (cloudServices = new CloudServices()); } }

    public static NotificationService NotificationService { get { return notificationService ?? (notificationService = new NotificationService()); } }

    public static Sharing Sharing { get { return sharing ?? (sharing = new Sharing()); } }

    public static UI UI { get { return ui ?? (ui = new UI()); } }
}

namespace VoxelBusters.CoreLibrary
{
    // The game names this namespace but uses nothing from it; an assembly only carries a namespace that holds a
    // type, so this one holds an unused internal marker.
    internal static class NamespaceMarker
    {
    }
}

namespace VoxelBusters.NativePlugins
{
    public enum eCloudDataStoreValueChangeReason
    {
        SERVER
    }

    // The cloud key-value store: one "key=value" line per key in cloud-store.txt. Writes merge into the file, so a
    // value another run of the program wrote stays there until this run reads it (on Initialise or on resume).
    public class CloudServices
    {
        public delegate void KeyValueStoreDidSynchronise(bool _success);

        public delegate void KeyValueStoreDidChangeExternally(eCloudDataStoreValueChangeReason _reason, string[] _changedKeys);

        public static event KeyValueStoreDidSynchronise KeyValueStoreDidSynchroniseEvent;

        public static event KeyValueStoreDidChangeExternally KeyValueStoreDidChangeExternallyEvent;

        const string FileName = "cloud-store.txt";
        // Seconds (real time) between Initialise and the sync answer: the round trip to the cloud.
        const float SyncLatency = 1f;

        static Dictionary<string, long> values = new Dictionary<string, long>();
        static bool loaded;
        static bool hooked;
        static List<float> syncsDueAt = new List<float>();
        static float clock;

        public void Initialise()
        {
            values = ReadFile();
            loaded = true;
            if (!hooked)
            {
                hooked = true;
                Engine.FrameUpdate += Tick;
                Engine.ApplicationPaused += OnApplicationPause;
            }
            syncsDueAt.Add(clock + SyncLatency);
        }

        public long GetLong(string _key)
        {
            EnsureLoaded();
            long value;
            return values.TryGetValue(_key, out value) ? value : 0L;
        }

        public void SetLong(string _key, long _value)
        {
            EnsureLoaded();
            values[_key] = _value;
            Dictionary<string, long> stored = ReadFile();
            stored[_key] = _value;
            WriteFile(stored);
        }

        public void RemoveKey(string _key)
        {
            EnsureLoaded();
            values.Remove(_key);
            Dictionary<string, long> stored = ReadFile();
            if (stored.Remove(_key))
            {
                WriteFile(stored);
            }
        }

        // Coming back from the background, the store picks up what another run wrote to the file meanwhile.
        static void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                ReportExternalChanges();
            }
        }

        static void ReportExternalChanges()
        {
            EnsureLoaded();
            Dictionary<string, long> stored = ReadFile();
            List<string> changed = new List<string>();
            foreach (KeyValuePair<string, long> pair in stored)
            {
                long mine;
                if (!values.TryGetValue(pair.Key, out mine) || mine != pair.Value)
                {
                    changed.Add(pair.Key);
                }
            }
            foreach (string key in values.Keys)
            {
                if (!stored.ContainsKey(key))
                {
                    changed.Add(key);
                }
            }
            values = stored;
            if (changed.Count == 0)
            {
                return;
            }
            Engine.Print("[Cloud] changed elsewhere: " + string.Join(", ", changed));
            if (KeyValueStoreDidChangeExternallyEvent != null)
            {
                KeyValueStoreDidChangeExternallyEvent(eCloudDataStoreValueChangeReason.SERVER, changed.ToArray());
            }
        }

        static void Tick()
        {
            clock += Time.unscaledDeltaTime;
            for (int i = 0; i < syncsDueAt.Count; i++)
            {
                if (syncsDueAt[i] > clock)
                {
                    continue;
                }
                syncsDueAt.RemoveAt(i);
                i--;
                // What the cloud holds now is what the game is told about.
                values = ReadFile();
                Engine.Print("[Cloud] synchronised (" + values.Count + " keys)");
                if (KeyValueStoreDidSynchroniseEvent != null)
                {
                    KeyValueStoreDidSynchroniseEvent(true);
                }
            }
        }

        static void EnsureLoaded()
        {
            if (!loaded)
            {
                values = ReadFile();
                loaded = true;
            }
        }

        static string FilePath { get { return Path.Combine(Engine.DataPath, FileName); } }

        static Dictionary<string, long> ReadFile()
        {
            Dictionary<string, long> result = new Dictionary<string, long>();
            if (!File.Exists(FilePath))
            {
                return result;
            }
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int eq = line.IndexOf('=');
                long value;
                if (eq <= 0 || !long.TryParse(line.Substring(eq + 1).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                {
                    continue;
                }
                result[line.Substring(0, eq).Trim()] = value;
            }
            return result;
        }

        static void WriteFile(Dictionary<string, long> stored)
        {
            Directory.CreateDirectory(Engine.DataPath);
            IEnumerable<string> lines = stored.OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture));
            File.WriteAllLines(FilePath, lines);
        }
    }

    [Flags]
    public enum NotificationType
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4
    }

    public enum eNotificationRepeatInterval
    {
        NONE,
        DAY
    }

    public class CrossPlatformNotification
    {
        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public IDictionary UserInfo { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
        }
    }

    // Local notifications: the scheduled ones are kept in notifications.json. When the game first listens for the
    // launch notification, the ones whose time has passed count as delivered (dropped, or moved on if they repeat)
    // and the latest of them is reported as the one the app was opened from, on the next frame.
    public class NotificationService
    {
        public delegate void ReceivedNotificationResponse(CrossPlatformNotification _notification);

        const string FileName = "notifications.json";

        static ReceivedNotificationResponse launchHandlers;
        static bool launchChecked;
        static bool hooked;
        static CrossPlatformNotification launchNotification;

        public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent
        {
            add
            {
                launchHandlers += value;
                CheckLaunch();
            }
            remove
            {
                launchHandlers -= value;
            }
        }

        public void RegisterNotificationTypes(NotificationType _notificationTypes)
        {
            // Only prints the types in this stub, unlike the plug-in, which registers them with
            // the device so that scheduled notifications can show a badge, play a sound or raise
            // an alert.
            Engine.Print("[Notification] registered types: " + _notificationTypes);
        }

        public string ScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            List<KeptNotification> kept = ReadFile();
            KeptNotification entry = KeptNotification.From(_notification);
            entry.Id = Guid.NewGuid().ToString("N");
            kept.Add(entry);
            WriteFile(kept);
            string repeat = entry.Repeat == eNotificationRepeatInterval.NONE ? string.Empty : ", repeats every " + entry.Repeat.ToString().ToLowerInvariant();
            Engine.Print("[Notification] scheduled \"" + entry.Title + "\": " + entry.Body + " at " + entry.FireDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + repeat);
            return entry.Id;
        }

        public void CancelAllLocalNotification()
        {
            List<KeptNotification> kept = ReadFile();
            WriteFile(new List<KeptNotification>());
            Engine.Print("[Notification] cancelled all scheduled (" + kept.Count + ")");
        }

        public void ClearNotifications()
        {
            // Only prints in this stub; the plug-in removes the delivered notifications from the
            // device's notification area.
            Engine.Print("[Notification] cleared the delivered ones");
        }

        static void CheckLaunch()
        {
            if (launchChecked)
            {
                return;
            }
            launchChecked = true;
            DateTime now = DateTime.Now;
            List<KeptNotification> kept = ReadFile();
            List<KeptNotification> due = kept.Where(n => n.FireDate <= now).OrderBy(n => n.FireDate).ToList();
            if (due.Count == 0)
            {
                return;
            }
            launchNotification = due[due.Count - 1].ToNotification();
            foreach (KeptNotification n in due)
            {
                if (n.Repeat == eNotificationRepeatInterval.DAY)
                {
                    while (n.FireDate <= now)
                    {
                        n.FireDate = n.FireDate.AddDays(1);
                    }
                }
                else
                {
                    kept.Remove(n);
                }
            }
            WriteFile(kept);
            if (!hooked)
            {
                hooked = true;
                Engine.FrameUpdate += Tick;
            }
        }

        static void Tick()
        {
            if (launchNotification == null || launchHandlers == null)
            {
                return;
            }
            CrossPlatformNotification notification = launchNotification;
            launchNotification = null;
            Engine.Print("[Notification] app opened from \"" + notification.AndroidProperties.ContentTitle + "\": " + notification.AlertBody);
            launchHandlers(notification);
        }

        static string FilePath { get { return Path.Combine(Engine.DataPath, FileName); } }

        static List<KeptNotification> ReadFile()
        {
            if (!File.Exists(FilePath))
            {
                return new List<KeptNotification>();
            }
            List<KeptNotification> kept = JsonSerializer.Deserialize<List<KeptNotification>>(File.ReadAllText(FilePath));
            return kept ?? new List<KeptNotification>();
        }

        static void WriteFile(List<KeptNotification> kept)
        {
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(kept, new JsonSerializerOptions { WriteIndented = true }));
        }

        // One notification as it is kept in the file.
        internal class KeptNotification
        {
            public string Id { get; set; }
            public string Title { get; set; }
            public string Body { get; set; }
            public DateTime FireDate { get; set; }
            public eNotificationRepeatInterval Repeat { get; set; }
            public Dictionary<string, string> UserInfo { get; set; }
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }

            internal static KeptNotification From(CrossPlatformNotification n)
            {
                KeptNotification kept = new KeptNotification();
                kept.Title = n.AndroidProperties != null ? n.AndroidProperties.ContentTitle : null;
                kept.Body = n.AlertBody;
                kept.FireDate = n.FireDate;
                kept.Repeat = n.RepeatInterval;
                kept.UserInfo = new Dictionary<string, string>();
                if (n.UserInfo != null)
                {
                    foreach (DictionaryEntry e in n.UserInfo)
                    {
                        kept.UserInfo[e.Key.ToString()] = e.Value == null ? null : e.Value.ToString();
                    }
                }
                if (n.iOSProperties != null)
                {
                    kept.HasAction = n.iOSProperties.HasAction;
                    kept.AlertAction = n.iOSProperties.AlertAction;
                }
                return kept;
            }

            internal CrossPlatformNotification ToNotification()
            {
                CrossPlatformNotification n = new CrossPlatformNotification();
                n.AlertBody = Body;
                n.FireDate = FireDate;
                n.RepeatInterval = Repeat;
                n.UserInfo = new Dictionary<string, string>(UserInfo ?? new Dictionary<string, string>());
                n.iOSProperties = new CrossPlatformNotification.iOSSpecificProperties { HasAction = HasAction, AlertAction = AlertAction };
                n.AndroidProperties = new CrossPlatformNotification.AndroidSpecificProperties { ContentTitle = Title };
                return n;
            }
        }
    }

    public enum eShareResult
    {
        CLOSED
    }

    public class ShareSheet
    {
        internal Texture2D image;

        public string Text { get; set; }

        public void AttachImage(Texture2D _texture)
        {
            image = _texture;
        }
    }

    // The share sheet: printed; nobody picks an app to share to, so it answers CLOSED on the next frame.
    public class Sharing
    {
        public delegate void SharingCompletion(eShareResult _result);

        static List<SharingCompletion> answers = new List<SharingCompletion>();
        static bool hooked;

        public void ShowView(ShareSheet _shareSheet, SharingCompletion _onCompletion)
        {
            Engine.Print("[Share] sheet with text: " + _shareSheet.Text);
            if (_shareSheet.image != null)
            {
                Engine.Print("[Share] attached image: " + _shareSheet.image.Describe());
            }
            if (_onCompletion == null)
            {
                return;
            }
            answers.Add(_onCompletion);
            if (!hooked)
            {
                hooked = true;
                Engine.FrameUpdate += Tick;
            }
        }

        static void Tick()
        {
            if (answers.Count == 0)
            {
                return;
            }
            SharingCompletion[] due = answers.ToArray();
            answers.Clear();
            foreach (SharingCompletion answer in due)
            {
                Engine.Print("[Share] sheet closed");
                answer(eShareResult.CLOSED);
            }
        }
    }

    public class UI
    {
        public delegate void SingleFieldPromptCompletion(string _buttonPressed, string _inputText);

        // Places the iPad popover at the last touch; the Android share sheet has no popover.
        public void SetPopoverPointAtLastTouchPosition()
        {
        }

        /// <summary>
        /// The dialog is only printed in this stub, and _onCompletion is never called. The plug-in,
        /// by contrast, shows a dialog and calls _onCompletion with the pressed button and the
        /// typed text once the player closes it.
        /// </summary>
        public void ShowSingleFieldPromptDialogWithPlainText(string _title, string _message, string _placeholder, string[] _buttons, SingleFieldPromptCompletion _onCompletion)
        {
            Engine.Print("[Dialog] " + _title);
            foreach (string line in (_message ?? string.Empty).Split('\n'))
            {
                Engine.Print("[Dialog] " + line);
            }
            Engine.Print("[Dialog] field: " + _placeholder + "; buttons: " + string.Join(", ", _buttons ?? new string[0]));
        }
    }
}
