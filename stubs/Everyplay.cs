// Stand-in for Everyplay (game video recording and sharing): a recorder that keeps whether it is recording, the last
// recording's length (real time) and its metadata, and prints what it is asked to share or show.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

public static class Everyplay
{
    static int maxRecordingMinutes;
    static bool recording;
    static float recordingStartedAt;
    static int recordingCount;
    static float lastRecordingLength;
    static Dictionary<string, object> metadata = new Dictionary<string, object>();

    public static void Initialize()
    {
    }

    public static void SetDisableSingleCoreDevices(bool state)
    {
    }

    public static void SetMaxRecordingMinutesLength(int minutes)
    {
        maxRecordingMinutes = minutes;
    }

    /// <summary>
    /// Always true in this stub, whatever the device, whereas Everyplay reports false on devices
    /// where it cannot run.
    /// </summary>
    public static bool IsSupported()
    {
        return true;
    }

    public static bool IsRecordingSupported()
    {
        return true;
    }

    public static void StartRecording()
    {
        if (recording)
        {
            return;
        }
        recording = true;
        recordingStartedAt = Time.unscaledTime;
        metadata.Clear();
        Engine.Print("[Everyplay] recording started");
    }

    public static void StopRecording()
    {
        if (!recording)
        {
            return;
        }
        recording = false;
        recordingCount++;
        lastRecordingLength = Time.unscaledTime - recordingStartedAt;
        if (maxRecordingMinutes > 0)
        {
            lastRecordingLength = Mathf.Min(lastRecordingLength, maxRecordingMinutes * 60f);
        }
        Engine.Print("[Everyplay] recording stopped: " + Seconds(lastRecordingLength));
    }

    public static bool IsRecording()
    {
        return recording;
    }

    public static void SetMetadata(string key, object val)
    {
        metadata[key] = val;
    }

    public static void ShowSharingModal()
    {
        if (recordingCount == 0)
        {
            Engine.Print("[Everyplay] nothing recorded to share");
            return;
        }
        string data = string.Join(", ", metadata.Select(p => p.Key + "=" + p.Value));
        Engine.Print("[Everyplay] sharing recording " + recordingCount + " (" + Seconds(lastRecordingLength) + ")" + (data.Length > 0 ? " with " + data : string.Empty));
    }

    public static void Show()
    {
        Engine.Print("[Everyplay] showing the Everyplay feed");
    }

    static string Seconds(float seconds)
    {
        return seconds.ToString("0.0", CultureInfo.InvariantCulture) + " s";
    }
}
