/*
 * Stores the player's options as integers in PlayerPrefs and applies them to labels, audio mixer
 * volumes, haptics and screen resolution. Awake wires each option button to a toggle that reads
 * the stored value, steps it to the next one, writes it back and calls updateInfo to redraw labels
 * and set mixer volumes. The static getters and setters work without an open window, but
 * GetMusicVolume, SetMusicVolume and OnLanguageChanged go through Instance, so Awake must have run
 * first. Static flags carry left-handed state from SetLeftHandSupport to hide(), which schedules a
 * level restart when the option changed mid-level. LevelStarted can open the window from a confirm
 * dialog, and hide() then restores the HUD and unpauses.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using TMPro;
using DarkTonic.MasterAudio;
using I2.Loc;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;

public class SettingsWindow : MonoBehaviour
{
    /// <summary>
    /// On is 0 and Off is 1, so a missing key read with default 0 means On. The toggles compute (x
    /// + 1) % 2, which swaps the two: On(0) becomes 1 = Off, and Off(1) becomes 0 = On.
    /// </summary>
    public enum Value
    {
        On,
        Off
    }

    /// <summary>
    /// Stored as 0..2. The quality button cycles with % 3: High(2) goes to 0 = Low, Low goes to
    /// Medium, and Medium goes back to High.
    /// </summary>
    public enum Quality
    {
        Low,
        Medium,
        High
    }

    /// <summary>
    /// Only two members, so the recording button toggles with % 2 the same way as Value.
    /// </summary>
    public enum Recording
    {
        Native,
        Everyplay
    }

    public DoozyUI.UIElement uiMyElement;
    public RectTransform buttonHolder;
    public GameObject restorePurchaseHolder;
    public GameObject recordingHolder;

    public Button btnSFX;
    public Button btnMusic;
    public Button btnLeftHanded;
    public Button btnJoystick;
    public Button btnVibration;
    public Button btnRecording;
    public Button btnQuality;
    public Button btnRestorePurchase;
    public Button btnCredits;
    public Button btnLanguage;
    public Button btnClose;

    public TextMeshProUGUI txtSFX;
    public TextMeshProUGUI txtMusic;
    public TextMeshProUGUI txtLeftHanded;
    public TextMeshProUGUI txtJoystick;
    public TextMeshProUGUI txtVibration;
    public TextMeshProUGUI txtRecording;
    public TextMeshProUGUI txtQuality;
    public TextMeshProUGUI txtLanguage;

    public Image imgSFX;
    public Image imgMusic;
    public Image imgLeftHanded;
    public Image imgJoystick;
    public Image imgVibration;


    /// <summary>
    /// PlayerPrefs keys. Each one holds the int value of the matching enum.
    /// </summary>
    public const string SETTINGS_SFX = "s_sfx";
    public const string SETTINGS_MUSIC = "s_music";
    public const string SETTINGS_LEFT_HANDED = "s_hand";
    public const string SETTINGS_JOYSTICK = "s_joystick";
    public const string SETTINGS_VIBRATION = "s_vibration";
    public const string SETTINGS_RECORDING = "s_recording";
    public const string SETTINGS_QUALITY = "s_quality";
    /// <summary>
    /// The quality button writes 1 here whenever the player cycles quality.
    /// </summary>
    public const string SETTINGS_QUALITY_CHANGED = "s_q_changed";

    /// <summary>
    /// Per instance, so the left-handed explanation alert appears at most once while this window
    /// object exists. It is shown only on a click that turns the option on.
    /// </summary>
    bool leftHandedClick = false;

    /// <summary>
    /// Cached copy of the left-handed setting returned by IsLeftHanded. It is set in Awake from
    /// prefs and updated by SetLeftHandSupport.
    /// </summary>
    static bool _IsLeftHanded = false;
    /// <summary>
    /// Set when left-handed changes while a level is running. hide() reads it and clears it.
    /// </summary>
    static bool _LevelNeedsRestartForLeftHandedChange = false;
    /// <summary>
    /// The screen size captured in Awake, used as the base resolution by SetQuality. Low quality
    /// halves it: 1080x1920 becomes 540x960.
    /// </summary>
    static int ScreenWidthOriginal, ScreenHeightOriginal;
    /// <summary>
    /// Set by the Settings button of the LevelStarted dialog and cleared at the end of every
    /// hide(). While true, hide() undoes the HUD and pause changes that the dialog made.
    /// </summary>
    static bool OpenedFromLeftHandedDialog = false;
    /// <summary>
    /// Once true, LevelStarted does not show the left-handed prompt again while this static value
    /// lives.
    /// </summary>
    public static bool ShowedLeftHandedMsg = false;
    public AudioMixer masterMixer;
    /// <summary>
    /// Objects that addObjectThatNeedClosing deactivated. The out-animation listener in Start
    /// reactivates them and then empties the list.
    /// </summary>
    [HideInInspector]
    public List<GameObject> closedForThis = new List<GameObject>();

    public static SettingsWindow Instance;

    private void Awake()
    {
        Instance = this;
        Application.targetFrameRate = 60;
        // Captured before SetInitialSettings runs below, because SetQuality bases its resolutions
        // on these values.
        ScreenWidthOriginal = Screen.width;
        ScreenHeightOriginal = Screen.height;
        btnSFX.onClick.AddListener(delegate {
            // Example: stored SFX is On (0), so (0 + 1) % 2 = 1 stores Off. updateInfo then
            // redraws the label and mutes the sfx mixer group.
            SetSFX((SettingsWindow.Value)(((int)GetSFX() + 1) % 2));
            updateInfo();
        });
        btnMusic.onClick.AddListener(delegate {
            SetMusic((SettingsWindow.Value)(((int)GetMusic() + 1) % 2));
            updateInfo();
        });
        btnLeftHanded.onClick.AddListener(delegate {
            SetLeftHandSupport((SettingsWindow.Value)(((int)GetLeftHandSupport() + 1) % 2));
            updateInfo();
            // Runs after the toggle, so IsLeftHanded already reflects the new value. The alert
            // appears only when the option was just turned on and has not been shown before.
            if ((!leftHandedClick) && IsLeftHanded())
            {
                leftHandedClick = true;
                AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Left Handed Support Text"), LocalizationManager.GetTranslation("Left Handed Support"), "Okay",null);
            }
        });
        // The stored default is 1 (Off), so a player who has never chosen starts right-handed.
        _IsLeftHanded = GetLeftHandSupport() == Value.On;
        btnJoystick.onClick.AddListener(delegate {
            SetJoystick((SettingsWindow.Value)(((int)GetJoystick() + 1) % 2));
            updateInfo();
        });
        btnVibration.onClick.AddListener(delegate {
            SetVibration((SettingsWindow.Value)(((int)GetVibration() + 1) % 2));
            updateInfo();
        });
        btnRecording.onClick.AddListener(delegate {
            SetRecording((SettingsWindow.Recording)(((int)GetRecording() + 1) % 2));
            updateInfo();
        });
        btnQuality.onClick.AddListener(delegate {
            // Example: Medium(1) gives (1 + 1) % 3 = 2 = High. SetQuality then changes the screen
            // resolution right away.
            SetQuality((SettingsWindow.Quality)(((int)GetQuality() + 1) % 3));
            PlayerPrefs.SetInt(SETTINGS_QUALITY_CHANGED, 1);
            updateInfo();
        });
        btnRestorePurchase.onClick.AddListener(delegate {
            IAPManager.Instance.RestorePurchase();
        });
        btnCredits.onClick.AddListener(delegate {
            CreditsWindow.Instance.addObjectThatNeedClosing(gameObject);
            CreditsWindow.Instance.show();
        });
        btnLanguage.onClick.AddListener(delegate {
            LanguageWindow.Instance.addObjectThatNeedClosing(gameObject);
            LanguageWindow.Instance.show();
        });
        btnClose.onClick.AddListener(delegate {
            hide();
        });

        // SetInitialSettings is called here only on Android, where the restore-purchase row is
        // also hidden.
        if (Application.platform == RuntimePlatform.Android)
        {
            restorePurchaseHolder.SetActive(false);
            SetInitialSettings();
        }
    }

    void Start()
    {
        // Once the hide animation ends, turns back on everything this window switched off. When a
        // restart is pending, hide() empties the list first, so nothing is reactivated.
        uiMyElement.OnOutAnimationsFinish.AddListener(delegate {
            foreach (GameObject go in closedForThis)
            {
                go.SetActive(true);
            }
            closedForThis.Clear();
        });
        
        if (PlayerPrefs.GetInt(SETTINGS_QUALITY_CHANGED, 0) == 0)
        {
        }
        updateInfo();
    }

    private void Update()
    {
        if (uiMyElement.isVisible)
        {
            // Each frame while the window is visible, its height follows the button holder plus
            // 190 units. For example, a holder 800 high gives a window 990 high. This lets the
            // window grow or shrink with the holder.
            uiMyElement.RectTransform.sizeDelta = new Vector2(uiMyElement.RectTransform.sizeDelta.x, buttonHolder.sizeDelta.y + 190f);
        }
    }

    /// <summary>
    /// Rebuilds every label from the stored prefs and applies the audio settings. An option that is
    /// on gets full icon alpha, and one that is off gets 0.65. It runs after each toggle, in Start,
    /// in show and on language change.
    /// </summary>
    void updateInfo()
    {
        if (GetSFX() == Value.On)
        {
            txtSFX.text = LocalizationManager.GetTranslation("SXF") + ": " + LocalizationManager.GetTranslation("Yes");
            imgSFX.color = new Color(imgSFX.color.r, imgSFX.color.g, imgSFX.color.b, 1f);
            // The sfx group is set to 0 dB when on and -80 dB, the mixer's minimum, when off.
            masterMixer.SetFloat("sfxVol", 0f);
        }
        else
        {
            txtSFX.text = LocalizationManager.GetTranslation("SXF") + ": " + LocalizationManager.GetTranslation("No");
            imgSFX.color = new Color(imgSFX.color.r, imgSFX.color.g, imgSFX.color.b, 0.65f);
            masterMixer.SetFloat("sfxVol", -80f);
        }

        if (GetMusic() == Value.On)
        {
            txtMusic.text = LocalizationManager.GetTranslation("Music") + ": " + LocalizationManager.GetTranslation("Yes");
            imgMusic.color = new Color(imgMusic.color.r, imgMusic.color.g, imgMusic.color.b, 1f);
            // Music volume goes through the static SetMusicVolume, which uses Instance's mixer, so
            // Instance must already be set.
            SetMusicVolume(0f);
        }
        else
        {
            txtMusic.text = LocalizationManager.GetTranslation("Music") + ": " + LocalizationManager.GetTranslation("No");
            imgMusic.color = new Color(imgMusic.color.r, imgMusic.color.g, imgMusic.color.b, 0.65f);
            SetMusicVolume(-80f);
        }

        if (GetLeftHandSupport() == Value.On)
        {
            txtLeftHanded.text = LocalizationManager.GetTranslation("Left Handed") + ": " + LocalizationManager.GetTranslation("Yes");
            imgLeftHanded.color = new Color(imgLeftHanded.color.r, imgLeftHanded.color.g, imgLeftHanded.color.b, 1f);
        }
        else
        {
            txtLeftHanded.text = LocalizationManager.GetTranslation("Left Handed") + ": " + LocalizationManager.GetTranslation("No");
            imgLeftHanded.color = new Color(imgLeftHanded.color.r, imgLeftHanded.color.g, imgLeftHanded.color.b, 0.65f);
        }

        if (GetJoystick() == Value.On)
        {
            txtJoystick.text = LocalizationManager.GetTranslation("Joystick") + ": " + LocalizationManager.GetTranslation("Yes");
            imgJoystick.color = new Color(imgJoystick.color.r, imgJoystick.color.g, imgJoystick.color.b, 1f);
        }
        else
        {
            txtJoystick.text = LocalizationManager.GetTranslation("Joystick") + ": " + LocalizationManager.GetTranslation("No");
            imgJoystick.color = new Color(imgJoystick.color.r, imgJoystick.color.g, imgJoystick.color.b, 0.65f);
        }

        if (GetVibration() == Value.On)
        {
            txtVibration.text = LocalizationManager.GetTranslation("Vibration") + ": " + LocalizationManager.GetTranslation("Yes");
            imgVibration.color = new Color(imgVibration.color.r, imgVibration.color.g, imgVibration.color.b, 1f);
        }
        else
        {
            txtVibration.text = LocalizationManager.GetTranslation("Vibration") + ": " + LocalizationManager.GetTranslation("No");
            imgVibration.color = new Color(imgVibration.color.r, imgVibration.color.g, imgVibration.color.b, 0.65f);
        }

        // Shows the current language code as Helper.GetLanguageNameInNativeTerm converts it, not a
        // translated string.
        txtLanguage.text = LocalizationManager.GetTranslation("Language") + ": " + Helper.GetLanguageNameInNativeTerm(LocalizationManager.CurrentLanguageCode);

        //Recording
        if (GetRecording() == Recording.Native)
        {
            txtRecording.text = LocalizationManager.GetTranslation("Recording") + ": " + LocalizationManager.GetTranslation("Native");
        }
        else if (GetRecording() == Recording.Everyplay)
        {
            // The Everyplay label is appended without translation.
            txtRecording.text = LocalizationManager.GetTranslation("Recording") + ": " + "Everyplay";
        }

        //Quality
        if (GetQuality() == Quality.High)
        {
            txtQuality.text = LocalizationManager.GetTranslation("Quality") + ": " + LocalizationManager.GetTranslation("High");
        }
        else if (GetQuality() == Quality.Medium)
        {
            txtQuality.text = LocalizationManager.GetTranslation("Quality") + ": " + LocalizationManager.GetTranslation("Medium");
        }
        else if (GetQuality() == Quality.Low)
        {
            txtQuality.text = LocalizationManager.GetTranslation("Quality") + ": " + LocalizationManager.GetTranslation("Low");
        }
    }

    public static Value GetSFX()
    {
        // With default 0, SFX counts as On until the player turns it off.
        return (Value)PlayerPrefs.GetInt(SETTINGS_SFX, 0);
    }

    public static void SetSFX(Value val)
    {
        PlayerPrefs.SetInt(SETTINGS_SFX, (int)val);
    }

    public static Value GetMusic()
    {
        return (Value)PlayerPrefs.GetInt(SETTINGS_MUSIC, 0);
    }

    public static void SetMusic(Value val)
    {
        PlayerPrefs.SetInt(SETTINGS_MUSIC, (int)val);
    }

    /// <summary>
    /// Reads musicVol from the Instance mixer in dB. Returns 0 when on and -80 when off, as
    /// updateInfo sets it.
    /// </summary>
    public static float GetMusicVolume()
    {
        float volume;
        Instance.masterMixer.GetFloat("musicVol", out volume);
        return volume;
    }

    public static void SetMusicVolume(float val)
    {
        Instance.masterMixer.SetFloat("musicVol", val);
    }

    static Value GetLeftHandSupport()
    {
        // Private, unlike the other getters. Default 1 means Off.
        return (Value)PlayerPrefs.GetInt(SETTINGS_LEFT_HANDED, 1);
    }

    /// <summary>
    /// Updates the cache before saving. The restart flag is raised only while
    /// LevelController.Instance exists, because a level must be running for a restart to matter.
    /// </summary>
    public static void SetLeftHandSupport(Value val)
    {
        _IsLeftHanded = val == Value.On;
        PlayerPrefs.SetInt(SETTINGS_LEFT_HANDED, (int)val);

        if (LevelController.Instance != null)
        {
            _LevelNeedsRestartForLeftHandedChange = true;
        }
    }

    public static bool IsLeftHanded()
    {
        return _IsLeftHanded;
    }

    public static Value GetJoystick()
    {
        return (Value)PlayerPrefs.GetInt(SETTINGS_JOYSTICK, 0);
    }

    public static void SetJoystick(Value val)
    {
        PlayerPrefs.SetInt(SETTINGS_JOYSTICK, (int)val);
    }

    public static Value GetVibration()
    {
        return (Value)PlayerPrefs.GetInt(SETTINGS_VIBRATION, 0);
    }

    public static Recording GetRecording()
    {
        return (Recording)PlayerPrefs.GetInt(SETTINGS_RECORDING, 0);
    }

    /// <summary>
    /// Besides saving, this sets HapticVibration.VibrationEnabled right away, so the change takes
    /// effect without a restart.
    /// </summary>
    public static void SetVibration(Value val)
    {
        PlayerPrefs.SetInt(SETTINGS_VIBRATION, (int)val);
        HapticVibration.VibrationEnabled = (val == Value.On);
    }

    public static void SetRecording(Recording val)
    {
        PlayerPrefs.SetInt(SETTINGS_RECORDING, (int)val);
        // The new value is saved before RecordingController.UpdateRecordingMedium is called.
        RecordingController.UpdateRecordingMedium(); 
    }

    /// <summary>
    /// A read default of -1 tells an absent key apart from a stored 0. On first run, vibration is
    /// turned on. Quality is set to Medium only on Android with a shader level below 50; otherwise
    /// the key stays absent and GetQuality reports High. A stored quality is applied again so that
    /// the resolution matches it.
    /// </summary>
    public static void SetInitialSettings()
    {
        if (PlayerPrefs.GetInt(SETTINGS_VIBRATION, -1) == -1)
        {
            SetVibration(Value.On);
        }
        HapticVibration.VibrationEnabled = GetVibration() == Value.On;
        if (PlayerPrefs.GetInt(SETTINGS_QUALITY, -1) == -1)
        {
            if (Application.platform == RuntimePlatform.Android && SystemInfo.graphicsShaderLevel < 50)
            {
                SetQuality(Quality.Medium);
            }
        }
        else
        {
            SetQuality(GetQuality());
        }
    }

    /// <summary>
    /// The default of 2 makes an unset quality read as High.
    /// </summary>
    public static Quality GetQuality(int val = 2)
    {
        return (Quality)PlayerPrefs.GetInt(SETTINGS_QUALITY, val);
    }

    /// <summary>
    /// High and Medium both keep the captured full resolution; only Low changes it. Integer
    /// division rounds down, so an odd 1081 becomes 540.
    /// </summary>
    public static void SetQuality(Quality val)
    {
        //0: Low
        //1: Medium
        //2: High

        PlayerPrefs.SetInt(SETTINGS_QUALITY, (int)val);

        if (val == Quality.High)
        {
            Screen.SetResolution(ScreenWidthOriginal, ScreenHeightOriginal, true);
        }
        else if (val == Quality.Medium)
        {
            Screen.SetResolution(ScreenWidthOriginal, ScreenHeightOriginal, true);
        }
        else if (val == Quality.Low)
        {
            Screen.SetResolution(ScreenWidthOriginal / 2, ScreenHeightOriginal / 2, true);
        }
    }

    public void show()
    {
        // Labels are refreshed before the element appears, so any change made elsewhere, such as a
        // language switch, is shown.
        updateInfo();
        GameController.Instance.setLowpassMusicFilter(true);
        uiMyElement.transform.SetAsLastSibling();
        uiMyElement.Show(false);
        StoreItems.Show();
        // Pushes a back-button handler that closes this window. hide() removes it with
        // RemoveBackButtonCallback.
        GameController.StackBackButtonCallback(delegate
        {
            hide();
        });
    }

    public void hide()
    {
        uiMyElement.Hide(false);
        GameController.Instance.setLowpassMusicFilter(false);

        // Handles a left-handed change made while a level was running: the level restarts 1 second
        // after closing.
        if (_LevelNeedsRestartForLeftHandedChange)
        {
            _LevelNeedsRestartForLeftHandedChange = false;
            closedForThis.Clear(); //Don't switch back on anything because we are resetting the level
            if (LevelController.Instance != null)
            {
                Helper.DelayedFunc(delegate ()
                {
                    LevelController.RestartLevel(0f, false);
                }, 1f);
            }
        }

        // Undoes what the Settings callback in LevelStarted did: it restores the HUD, hides the
        // modal and store items, and unpauses.
        if (OpenedFromLeftHandedDialog)
        {
            StoreItems.Hide();
            LevelController.Instance.hudRect.gameObject.SetActive(true);
            LevelController.Instance.modal.gameObject.SetActive(false);
            LevelController.UnPauseGame();
        }

        OpenedFromLeftHandedDialog = false;
        GameController.RemoveBackButtonCallback();
    }

    /// <summary>
    /// Deactivates obj at once and records it, so it comes back only after this window's out
    /// animation has finished.
    /// </summary>
    public void addObjectThatNeedClosing(GameObject obj)
    {
        obj.gameObject.SetActive(false);
        closedForThis.Add(obj);
    }

    /// <summary>
    /// Called at level start. It skips restarted levels, and pauses the game to offer the
    /// left-handed option once, when the level asks for it. The Settings choice opens this window
    /// in dialog mode, and Cancel simply unpauses.
    /// </summary>
    public static void LevelStarted()
    {
        if (!LevelController.IsRestartedLevel)
        {
            //Left handed
            if (!ShowedLeftHandedMsg && LevelSpecifics.Instance.showLeftHandedMsg)
            {
                LevelController.PauseGame();
                ShowedLeftHandedMsg = true;
                ConfirmWindow.ShowMsg(LocalizationManager.GetTranslation("Left Handed Support Intro"), LocalizationManager.GetTranslation("Left Handed Support"), LocalizationManager.GetTranslation("Settings"), LocalizationManager.GetTranslation("Cancel"), delegate
                {
                    OpenedFromLeftHandedDialog = true;

                    LevelController.Instance.hudRect.gameObject.SetActive(false);
                    LevelController.Instance.modal.gameObject.SetActive(true);

                    Instance.show();
                },
                delegate
                {
                    LevelController.UnPauseGame();
                });
            }
        }
    }

    /// <summary>
    /// Redraws the labels through Instance so that translated texts and the language name follow
    /// the new language.
    /// </summary>
    public static void OnLanguageChanged(string language)
    {
        Instance.updateInfo();
    }
}
