/*
 * Routes each recording call straight to the Everyplay SDK, which the constructor sets up before
 * any other call.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class EveryplayRecording : RecordingBase {

    public EveryplayRecording() { 
        Everyplay.Initialize();
        // Recording is turned off on single-core devices and capped at 10 minutes.
        Everyplay.SetDisableSingleCoreDevices(true);
        Everyplay.SetMaxRecordingMinutesLength(10);
    }

    public override bool isRecordingSupported()
    {
        // Supported only when both the SDK and recording are supported on this device.
        return Everyplay.IsSupported() && Everyplay.IsRecordingSupported();
    }

    public override void startRecording()
    {
        Everyplay.StartRecording();
    }

    public override void stopRecording()
    {
        Everyplay.StopRecording();
    }

    public override bool isRecording()
    {
        return Everyplay.IsRecording();
    }

    public override void showLastRecord()
    {
        // Shared the recording
        Everyplay.ShowSharingModal();
    }

    public override void discardRecording()
    {
        
    }

    public override void addMetaData(string key, string val)
    {
        Everyplay.SetMetadata(key, val);
    }
    
}
