/*
 * A persistent singleton that survives scene loads, makes sure the audio and scene-transition
 * objects exist, hooks cloud key-value events to a resync, and routes the Escape key. Escape runs
 * the newest entry in a static stack of back callbacks, and that stack is emptied on every scene
 * load. Music start-up retries once a second until the playlist controller is ready and a world
 * number is known. A delayed version check may show a blocking update prompt.
 */
using UnityEngine;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;
using DarkTonic.MasterAudio;
using UnityEngine.Audio;
using System;
using I2.Loc;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour {
    public const string IOS_URL = "https://itunes.apple.com/us/app/almost-there-the-platformer/idAPP_STORE_ID?ls=1&mt=8";
    public const string ANDROID_URL = "https://play.google.com/store/apps/details?id=APP_PACKAGE_ID";

    public MasterAudio masterAudio;
    public PlaylistController playlistController;
    public AudioMixerSnapshot lowpassOn, lowpassOff;
    public SceneTransitioner transitionarPrefab;
    [HideInInspector]
    public int newWorldUnlockNumber;     //which world number was newly unlocked at the end of the level the player is currently playing

    public static int GameVersion = 2;

    public static GameController Instance;

    /// <summary>
    /// Stack of back handlers: Escape only runs the last one added, and every scene load empties
    /// the stack.
    /// </summary>
    private static List<Action> _BackButtonAction = new List<Action>();
    
	void Awake () {
        Instance = this;
        DontDestroyOnLoad(gameObject);
		Debug.Log("Game Version: " + GameVersion);

        // Both cloud events lead to InitialCloudSync, and they are hooked up before Initialise is
        // called.
        CloudServices.KeyValueStoreDidSynchroniseEvent += OnKeyValueStoreDidSynchronise;
        CloudServices.KeyValueStoreDidChangeExternallyEvent += OnKeyValueStoreChanged;
        NPBinding.CloudServices.Initialise();

        // Each of these objects is created only when none already exists, so re-entering a scene
        // does not duplicate them.
        if (MasterAudio.Instance == null)
        {
            Instantiate(masterAudio);
        }
        if (PlaylistController.Instances.Count == 0)
        {
            PlaylistController pc = Instantiate(playlistController);
            DontDestroyOnLoad(pc);
        }
        if (SceneTransitioner.Instance == null)
        {
            Instantiate(transitionarPrefab);
        }
        newWorldUnlockNumber = 0;

        SceneManager.sceneLoaded += OnSceneLoaded;
    }
    private void Start()
    {
        CheckIfNewVersionIsAvailable();

        // In the editor the sync runs at once; elsewhere it waits for the cloud events handled
        // below.
        if (Application.isEditor)
            InitialCloudSync();

        initMusic();
    }

    void Update () {
		if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (_BackButtonAction.Count > 0)
            {
                // The top handler is run but not popped; a handler that should run once must call
                // RemoveBackButtonCallback itself.
                _BackButtonAction[_BackButtonAction.Count-1]();
            } 
            else if (MenuController.Instance != null)
            {
                ConfirmWindow.ShowMsg(LocalizationManager.GetTranslation("Quit Text"), string.Empty, LocalizationManager.GetTranslation("Yes"), LocalizationManager.GetTranslation("No"), () =>
                {
                    Application.Quit();
                });
            }
        }
	}


    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        ClearBackButtonCallback();
    }
    public static void ClearBackButtonCallback()
    {
        _BackButtonAction.Clear();
    }
    public static void SetBackButtonCallback(Action val)
    {
        // Set replaces the whole stack with one handler, while Stack pushes on top of the existing
        // ones.
        _BackButtonAction.Clear();
        _BackButtonAction.Add(val);
    }
    public static void StackBackButtonCallback(Action val)
    {
        _BackButtonAction.Add(val);
    }
    public static void RemoveBackButtonCallback()
    {
        // Pops the top handler and does nothing on an empty stack.
        if (_BackButtonAction.Count > 0)
            _BackButtonAction.RemoveAt(_BackButtonAction.Count-1);
    }

    #region Music stuff
    public void initMusic()
    {
        // Cancels any pending retry, so repeated calls leave at most one retry scheduled.
        if (IsInvoking("initMusic"))
        {
            CancelInvoke("initMusic");
        }
        if (PlaylistController.Instances != null && PlaylistController.Instances[0].ControllerIsReady)
        {
            int worldNo = 0;

            // A level takes precedence over the menu and plays quieter (0.3 against 0.6).
            if (LevelController.Instance != null)
            {
                worldNo = LevelController.Instance.getCurrentWorldNo();
                PlaylistController.Instances[0].PlaylistVolume = 0.3f;
            }
            else if (MenuController.Instance != null)
            {
                worldNo = MenuController.Instance.currentWorld;
                PlaylistController.Instances[0].PlaylistVolume = 0.6f;
            }

            // A world number of 0 means no world is known yet, so another attempt is scheduled in
            // 1 second.
            if (worldNo != 0)
            {
                // For world 3 this compares against "World 3" and restarts only if another
                // playlist is current or playback has stopped, so staying in the same world keeps
                // the track running.
                if (PlaylistController.Instances[0].CurrentPlaylist.playlistName != "World " + worldNo ||
                    PlaylistController.Instances[0].PlaylistState != PlaylistController.PlaylistStates.Playing)
                {
                    PlaylistController.Instances[0].StartPlaylist("World " + worldNo);
                }
            }
            else
            {
                Invoke("initMusic", 1);
            }
        }
        else
        {
            Invoke("initMusic", 1);
        }
    }
    public void setLowpassMusicFilter(bool enabled)
    {
        if (enabled)
        {
            // The lowpass snapshot applies instantly, while turning it off fades over 1 second.
            lowpassOn.TransitionTo(0);
        }
        else
        {
            lowpassOff.TransitionTo(1);
        }
    }
    #endregion

    #region Version Check
    static void CheckIfNewVersionIsAvailable () {
        Helper.DelayedFunc(() => 
        {
            int serverVersion = RemoteSettings.GetInt("Version", 1);
            serverVersion = RemoteSettings.GetInt("VersionAndroid", 1);
            // Runs 1 second after Start; a higher remote Android version shows a non-dismissable
            // alert whose button opens the store page.
            if (serverVersion > GameVersion)
            {
                AlertWindow.NonDismissable = true;
                AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Update Available Text"), LocalizationManager.GetTranslation("Update Available"), LocalizationManager.GetTranslation("Download"), () =>
                {
                    Application.OpenURL(ANDROID_URL);
                });

            }
        }, 1f);
    }
    #endregion

    #region Cloud Stuff
    void OnKeyValueStoreDidSynchronise(bool _success)
    {
        // A failed sync is ignored, and an external change resyncs only when the changed keys are
        // non-null.
        if (_success)
        {
            InitialCloudSync();
        }
    }
    void OnKeyValueStoreChanged(eCloudDataStoreValueChangeReason _reason, string[] _changedKeys)
    {
        if (_changedKeys != null)
        {
            InitialCloudSync();
        }
    }

    public static void InitialCloudSync()
    {
        EventListeners.InitialCloudSync();
    }

    public static void RemoveCloudSync()
    {
        EventListeners.RemoveCloudSync();
    }
    #endregion
}
