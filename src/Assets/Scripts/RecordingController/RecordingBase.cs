/*
 * Default recorder that reports no support and no recording and ignores every other call;
 * subclasses override what they provide.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class RecordingBase {

    public RecordingBase() { }

    public virtual bool isRecordingSupported()
    {
        return false;
    }

	public virtual void startRecording()
    {

    }

    public virtual void stopRecording()
    {

    }

	public virtual bool isRecording()
    {
        return false;
    }

	public virtual void showLastRecord()
    {

    }

    public virtual void discardRecording()
    {

    }

    public virtual void addMetaData(string key, string val)
    {
        
    }
}
