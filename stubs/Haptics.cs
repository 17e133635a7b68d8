// Stand-in for the device's vibration: UnityEngine.AndroidJavaClass/AndroidJavaObject as the Java bridge to the
// Android vibrator service (each vibrator call printed), Handheld.Vibrate, and the iOS haptics plug-in
// (iOSHapticFeedback) — plain, printing what they are asked to do.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    // A Java object seen through the bridge; the only Java side here is the player activity and its vibrator.
    public class AndroidJavaObject
    {
        internal readonly string className;

        /// <summary>
        /// The constructor arguments are ignored in this stub, whereas Unity hands them to the Java
        /// class's constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(FieldType) == typeof(AndroidJavaObject))
            {
                return (FieldType)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
            }
            // Any other field throws InvalidOperationException in this stub, where Unity throws an
            // AndroidJavaException from the Java side.
            throw NoSuch("field", fieldName);
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType)Invoke(methodName, args);
        }

        object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            if (className == "com.unity3d.player.UnityPlayerActivity" && methodName == "getSystemService" && args.Length == 1 && "vibrator".Equals(args[0]))
            {
                return new AndroidJavaObject("android.os.Vibrator");
            }
            if (className == "android.os.Vibrator")
            {
                if (methodName == "vibrate" && args.Length == 1 && args[0] is long)
                {
                    Engine.Print("[Vibrator] vibrate " + ((long)args[0]).ToString(CultureInfo.InvariantCulture) + " ms");
                    return null;
                }
                if (methodName == "vibrate" && args.Length == 2 && args[0] is long[] && args[1] is int)
                {
                    long[] pattern = (long[])args[0];
                    Engine.Print("[Vibrator] vibrate pattern " + string.Join(",", pattern.Select(x => x.ToString(CultureInfo.InvariantCulture))) + " repeat " + ((int)args[1]).ToString(CultureInfo.InvariantCulture));
                    return null;
                }
                if (methodName == "hasVibrator" && args.Length == 0)
                {
                    Engine.Print("[Vibrator] hasVibrator -> true");
                    return true;
                }
                if (methodName == "cancel" && args.Length == 0)
                {
                    Engine.Print("[Vibrator] cancel");
                    return null;
                }
            }
            // Any other method likewise throws InvalidOperationException here, rather than Unity's
            // AndroidJavaException.
            throw NoSuch("method", methodName + "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)) + ")");
        }

        Exception NoSuch(string what, string name)
        {
            return new InvalidOperationException("java.lang.NoSuch" + (what == "field" ? "FieldError" : "MethodError") + ": no " + what + " " + name + " in " + className);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            // Only prints in this stub, whereas Unity's Handheld.Vibrate makes the device vibrate.
            Engine.Print("[Vibrator] vibrate");
        }
    }
}

public class iOSHapticFeedback
{
    public enum iOSFeedbackType
    {
        SelectionChange,
        ImpactLight,
        ImpactMedium,
        ImpactHeavy,
        Success,
        Warning,
        Failure
    }

    static iOSHapticFeedback instance;

    public static iOSHapticFeedback Instance { get { return instance ?? (instance = new iOSHapticFeedback()); } }

    public void Trigger(iOSFeedbackType feedbackType)
    {
        Engine.Print("[Haptics] " + feedbackType);
    }
}
