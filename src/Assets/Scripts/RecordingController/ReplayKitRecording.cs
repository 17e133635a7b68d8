/*
 * Overrides nothing, so it acts exactly as RecordingBase.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ReplayKitRecording : RecordingBase
{
}
