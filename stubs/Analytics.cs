// Stand-in for the plain plug-ins: Unity Analytics (UnityEngine.Analytics) and Google Analytics (SA.Analytics.Google)
// print each event they are sent; DynamicLight2D's light keeps its type and counts rebuilds; Odin Inspector's
// SerializedMonoBehaviour and FoldoutGroup; the namespaces the game names but uses nothing from (each with an internal marker).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? string.Empty : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Engine.Print("[Analytics] " + customEventName + (data.Length > 0 ? " {" + data + "}" : string.Empty));
            return AnalyticsResult.Ok;
        }
    }
}

namespace SA.Analytics.Google
{
    public static class GA_Manager
    {
        static bool tracking;
        static GA_Client client;

        public static GA_Client Client { get { return client ?? (client = new GA_Client()); } }

        public static void StartTracking()
        {
            if (tracking)
            {
                return;
            }
            tracking = true;
            Engine.Print("[Analytics] Google Analytics tracking started");
        }
    }

    public class GA_Client
    {
        public void SendEventHit(string category, string action, string label = null, int value = -1, bool interactionHit = true)
        {
            string line = "[Analytics] GA event " + category + " / " + action;
            if (!string.IsNullOrEmpty(label))
            {
                line += " / " + label;
            }
            if (value >= 0)
            {
                line += " = " + value.ToString(CultureInfo.InvariantCulture);
            }
            Engine.Print(line);
        }

        public void SendTransactionHit(string transactionId, string affiliation, string currencyCode, float revenue, float tax, float shipping)
        {
            Engine.Print("[Analytics] GA transaction " + transactionId + ": " + revenue.ToString(CultureInfo.InvariantCulture) + " " + currencyCode);
        }
    }
}

namespace DynamicLight2D
{
    public class DynamicLight : MonoBehaviour
    {
        public enum Light2DType
        {
            Circular
        }

        public Light2DType light2DType = Light2DType.Circular;

        // Rendering is plain: a rebuild of the light's mesh is only counted.
        [NonSerialized] internal int rebuilds;

        public void Rebuild()
        {
            rebuilds++;
        }
    }
}

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName)
        {
        }
    }
}

namespace Sirenix.Serialization
{
    // The game names this namespace but uses nothing from it; an assembly only carries a namespace that holds a
    // type, so this one holds an unused internal marker.
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    // The game names this namespace but uses nothing from it; an assembly only carries a namespace that holds a
    // type, so this one holds an unused internal marker.
    internal static class NamespaceMarker
    {
    }
}

namespace Stores
{
    // The game names this namespace but uses nothing from it; an assembly only carries a namespace that holds a
    // type, so this one holds an unused internal marker.
    internal static class NamespaceMarker
    {
    }
}

namespace UMP
{
    // The game names this namespace but uses nothing from it; an assembly only carries a namespace that holds a
    // type, so this one holds an unused internal marker.
    internal static class NamespaceMarker
    {
    }
}
