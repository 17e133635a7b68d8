/*
 * Maps named haptic events to platform feedback. On Android each event becomes a vibration of
 * fixed length or pattern through AndroidVibrator, and elsewhere it becomes an iOSHapticFeedback
 * type. Every trigger returns at once when VibrationEnabled is false.
 */
using UnityEngine;

public class HapticVibration {
	/// <summary>
	/// Android vibration length in milliseconds, used for both selection and light impact.
	/// </summary>
	public static int SelectionValue = 10;
	public static bool VibrationEnabled = true;

	public static void TriggerSelection() {
		if (!VibrationEnabled) {
			return;
		}
		if (IsAndroid()) {
			AndroidVibrator.Vibrate(SelectionValue);
		} else {
			iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.SelectionChange);
		}
	}

	public static void TriggerLightImpact() {
		if (!VibrationEnabled) {
			return;
		}
		if (IsAndroid()) {
			AndroidVibrator.Vibrate(SelectionValue);
		} else {
			iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
		}
	}

	public static void TriggerMediumImpact() {
		if (!VibrationEnabled) {
			return;
		}
		if (IsAndroid()) {
			AndroidVibrator.Vibrate(20);
		} else {
			iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
		}
	}

	public static void TriggerHeavyImpact() {
		if (!VibrationEnabled) {
			return;
		}
		if (IsAndroid()) {
			AndroidVibrator.Vibrate(30);
		} else {
			iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactHeavy);
		}
	}

	public static void TriggerSuccess() {
		if (!VibrationEnabled) {
			return;
		}
		if (IsAndroid()) {
			// An Android pattern alternates off and on durations, starting with a zero delay: buzz
			// 30 ms, pause 30, buzz 70, pause 70, buzz 50. A repeat of -1 plays it once.
			long[] pattern = { 0,30,30,70,70,50 };
			AndroidVibrator.Vibrate(pattern, -1);
		} else {
			iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Success);
		}
	}

	public static void TriggerWarning() {
		if (!VibrationEnabled) {
			return;
		}
		if (IsAndroid()) {
			long[] pattern = { 0,40,40,60 };
			AndroidVibrator.Vibrate(pattern, -1);
		} else {
			iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Warning);
		}
	}

	public static void TriggerFailure() {
		if (!VibrationEnabled) {
			return;
		}
		if (IsAndroid()) {
			// Same pattern as the warning, so on Android failure and warning feel the same.
			long[] pattern = { 0,40,40,60 };
			AndroidVibrator.Vibrate(pattern, -1);
		} else {
			iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Failure);
		}
	}

	/// <summary>
	/// Reads the running platform, so editor and desktop runs take the iOS branch.
	/// </summary>
	private static bool IsAndroid () {
		return Application.platform == RuntimePlatform.Android;
	}
}
