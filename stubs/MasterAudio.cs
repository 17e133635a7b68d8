// Stand-in for Master Audio (DarkTonic.MasterAudio): there is no audio output, so sounds and playlists are kept as
// state and printed — a sound when it plays (after its delay, in real time), the playlist started and its volume.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.StandIn;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        public class Playlist
        {
            /// <summary>
            /// Only the name is kept here; a Master Audio Playlist also holds its songs and
            /// playback settings.
            /// </summary>
            public string playlistName = string.Empty;
        }

        static MasterAudio instance;
        static List<PendingSound> pending = new List<PendingSound>();
        static bool hooked;

        public static MasterAudio Instance { get { return instance; } }

        void Awake()
        {
            if (instance != null && instance != this)
            {
                // One Master Audio lives across scenes; a second one goes away.
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        // Plays the sound group sType once; a delay is counted in real time, as the audio clock runs.
        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null)
        {
            string line = "[Audio] play " + sType;
            List<string> details = new List<string>();
            if (volumePercentage != 1f)
            {
                details.Add("volume " + volumePercentage.ToString(CultureInfo.InvariantCulture));
            }
            if (pitch.HasValue && pitch.Value != 1f)
            {
                details.Add("pitch " + pitch.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (variationName != null)
            {
                details.Add("variation " + variationName);
            }
            if (details.Count > 0)
            {
                line += " (" + string.Join(", ", details) + ")";
            }
            // Both values are added here as seconds counted from the call, whereas Master Audio
            // takes timeToSchedulePlay as an absolute audio (DSP) clock time at which to play.
            float delay = delaySoundTime + (timeToSchedulePlay.HasValue ? (float)timeToSchedulePlay.Value : 0f);
            if (delay <= 0f)
            {
                Engine.Print(line);
                return true;
            }
            pending.Add(new PendingSound { line = line, remaining = delay });
            if (!hooked)
            {
                hooked = true;
                Engine.FrameUpdate += Tick;
            }
            return true;
        }

        static void Tick()
        {
            for (int i = 0; i < pending.Count; i++)
            {
                PendingSound sound = pending[i];
                sound.remaining -= Time.unscaledDeltaTime;
                if (sound.remaining > 0f)
                {
                    continue;
                }
                pending.RemoveAt(i);
                i--;
                Engine.Print(sound.line);
            }
        }

        class PendingSound
        {
            public string line;
            public float remaining;
        }
    }

    public class PlaylistController : MonoBehaviour
    {
        public enum PlaylistStates
        {
            NotInScene,
            Stopped,
            Playing
        }

        static List<PlaylistController> instances = new List<PlaylistController>();

        bool isReady;
        float playlistVolume = 1f;
        MasterAudio.Playlist currentPlaylist = new MasterAudio.Playlist();
        PlaylistStates state = PlaylistStates.Stopped;

        public static List<PlaylistController> Instances { get { return instances; } }

        public bool ControllerIsReady { get { return isReady; } }

        public MasterAudio.Playlist CurrentPlaylist { get { return currentPlaylist; } }

        public PlaylistStates PlaylistState { get { return state; } }

        public float PlaylistVolume
        {
            get { return playlistVolume; }
            set
            {
                if (playlistVolume != value)
                {
                    Engine.Print("[Audio] playlist volume " + value.ToString(CultureInfo.InvariantCulture));
                }
                playlistVolume = value;
            }
        }

        void Awake()
        {
            if (!instances.Contains(this))
            {
                instances.Add(this);
            }
            isReady = true;
        }

        void OnDestroy()
        {
            instances.Remove(this);
        }

        public void StartPlaylist(string playlistName)
        {
            currentPlaylist = new MasterAudio.Playlist { playlistName = playlistName };
            state = PlaylistStates.Playing;
            Engine.Print("[Audio] playlist " + playlistName);
        }
    }
}
