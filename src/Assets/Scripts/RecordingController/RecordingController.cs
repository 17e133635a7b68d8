/*
 * Holds one recorder of each kind and forwards static recording calls to the one picked by
 * platform and settings. Start must run before any static call, since it builds both recorders and
 * makes the first pick.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class RecordingController : MonoBehaviour {

    static ReplayKitRecording rkr;
    static EveryplayRecording er;
    static RecordingBase RB;


    void Start()
    {
        rkr = new ReplayKitRecording();
        er = new EveryplayRecording();
        UpdateRecordingMedium();
    }

    /// <summary>
    /// On iPhone with the Native setting ReplayKit is used; every other case falls back to
    /// Everyplay.
    /// </summary>
    public static void UpdateRecordingMedium()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer && SettingsWindow.GetRecording() == SettingsWindow.Recording.Native)
            RB = rkr;
        else
            RB = er;
    }

    /// <summary>
    /// Only a flag; nothing here starts recording when it is set.
    /// </summary>
    static bool _HasRequestedRecording;
    public static bool HasRequestedRecording()
    {
        return _HasRequestedRecording;
    }

    public static void RequestRecording()
    {
        _HasRequestedRecording = true;
    }

    public static bool IsRecordingSupported()
    {
        return RB.isRecordingSupported();
    }

    public static void StartRecording()
    {
        RB.startRecording();
    }

    public static void StopRecording()
    {
        // The request is cleared even when nothing is recording.
        _HasRequestedRecording = false;
        if (IsRecording())
            RB.stopRecording();
    }

    public static bool IsRecording()
    {
        return RB.isRecording();
    }

    public static void ShowLastRecord()
    {
        RB.showLastRecord();
    }

    public static void DiscardRecording()
    {
        RB.discardRecording();
    }

    public static void AddMetaData(string key, string val)
    {
        RB.addMetaData(key, val);
    }
}
