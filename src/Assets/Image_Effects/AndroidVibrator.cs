/*
 * Wraps the Android vibrator service, reached through the Unity player's current activity, behind
 * static calls. Each call goes to that Java object when isAndroid() holds and otherwise falls back
 * to Handheld.Vibrate.
 */
using UnityEngine;

public static class AndroidVibrator
{
	public static AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
	/// <summary>
	/// Static initializers run in textual order, so unityPlayer must stay above this line and
	/// vibrator below it.
	/// </summary>
	public static AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
	public static AndroidJavaObject vibrator = currentActivity.Call<AndroidJavaObject> ("getSystemService", "vibrator");

	public static void Vibrate ()
	{
		if (isAndroid ())
			vibrator.Call ("vibrate");
		else
			Handheld.Vibrate ();
	}


	public static void Vibrate (long milliseconds)
	{
		if (isAndroid ())
			vibrator.Call ("vibrate", milliseconds);
		else
			Handheld.Vibrate ();
	}

	public static void Vibrate (long[] pattern, int repeat)
	{
		if (isAndroid ())
			vibrator.Call ("vibrate", pattern, repeat);
		else
			Handheld.Vibrate ();
	}


	public static bool HasVibrator ()
	{
		return isAndroid () && vibrator.Call<bool> ("hasVibrator");
	}

	public static void Cancel ()
	{
		if (isAndroid ())
			vibrator.Call ("cancel");
	}


	private static bool isAndroid ()
	{
		return true;
	}
}
