// Stand-in for UnityEngine.Audio (AudioMixer, AudioMixerSnapshot): there is no audio output, so the mixer keeps the
// values of its exposed parameters and prints each change, and a snapshot prints the transition to it.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.StandIn;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        // Exposed parameters (in dB for volumes); one not set yet is at the mixer's level, 0.
        Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            float old;
            if (!parameters.TryGetValue(name, out old))
            {
                old = 0f;
            }
            if (old != value)
            {
                Engine.Print("[Audio] mixer " + name + " = " + value.ToString(CultureInfo.InvariantCulture));
            }
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            if (!parameters.TryGetValue(name, out value))
            {
                value = 0f;
            }
            return true;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float timeToReach)
        {
            Engine.Print("[Audio] snapshot " + name + " over " + timeToReach.ToString(CultureInfo.InvariantCulture) + " s");
        }
    }
}
