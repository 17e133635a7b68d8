/*
 * Runs one level scene through a single LevelController instance. Awake caches layer IDs, wires
 * the pause, reload and tutorial buttons, and turns off 2D lights below High quality, then calls
 * reset. reset starts the level timer, shows the animated world and attempt labels and raises
 * LevelStarted. The static helpers (RestartLevel, PlayerDied, StartNextLevel, SlowDownTime) act on
 * Instance, so they need Awake to have run in the current scene. AttemptCount and IsRestartedLevel
 * are static and keep their values when the scene is reloaded, which is how the attempt counter
 * carries from one life to the next.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using TMPro;
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using DynamicLight2D;
using I2.Loc;

public class LevelController : MonoBehaviour {
    /// <summary>
    /// Awake fills these from the layer names, and other scripts compare collider layers against
    /// them.
    /// </summary>
    public static int LAYER_ENVIRONMENT;
    public static int LAYER_BOUNCING_PAD;
    public static int LAYER_PLAYER;
    public static int LAYER_OBSTACLE;
    public static int LAYER_DEADZONE;
    public static int LAYER_LASER;
    public static int LAYER_ENDPOINT;
    public static int SORTING_LAYER_OVER_PLAYER;
    /// <summary>
    /// Counts lives across reloads: _restartLevel adds one before reloading, so after a first death
    /// the value goes from 1 to 2 and the next reset shows "Attempt: 2".
    /// </summary>
    public static int AttemptCount = 1;

    public enum World {
        First,
        Second,
        Third
    }

    public PoolManager poolPuffParticle;
    public PoolManager poolSparkParticle;
    public PoolManager poolHitParticle;

    public TextMeshProUGUI txtLevel;
    CanvasGroup cgTxtLevel;
    public TextMeshProUGUI txtAttempt;
    CanvasGroup cgTxtAttempt;

    /// <summary>
    /// RestartLevel sets this to true; StartNextLevel and StartingFresh set it to false.
    /// </summary>
    public static bool IsRestartedLevel;
    public int worldNo;
    public int levelNo;

    public TextMeshProUGUI txtTimer;
    public float timeSinceStart;
    public RectTransform hudRect;
    public Canvas canvas;
    public static bool IsLevelCompleted;
    public LayerMask laserHitLayerMask;
    public LayerMask playerSeenLayerMask;
    public GameObject modal;
    public Button btnPause, btnPauseExtended;
    public PauseWindow pauseWindow;
    public TextMeshProUGUI txtRecording;
    public Button btnReload, btnReloadExtended;
    public Button btnTutorial;
    public DoozyUI.UIElement uiTapToRestart;
    public LevelCompletedWindow levelCompletedWindow;
    public AllTimeCanvas allTimeCanvas;

    [HideInInspector]
    public List<DynamicLight> lights2d = new List<DynamicLight>();

    public static LevelController Instance;

    void Awake() {
        Instance = this;
        LAYER_ENVIRONMENT = LayerMask.NameToLayer("Environment");
        LAYER_BOUNCING_PAD = LayerMask.NameToLayer("Bouncing Pad");
        LAYER_PLAYER = LayerMask.NameToLayer("Player");
        LAYER_OBSTACLE = LayerMask.NameToLayer("Obstacle");
        LAYER_DEADZONE = LayerMask.NameToLayer("Deadzone");
        LAYER_LASER = LayerMask.NameToLayer("Laser");
        LAYER_ENDPOINT = LayerMask.NameToLayer("End Point");

        SORTING_LAYER_OVER_PLAYER = SortingLayer.NameToID("Over Player");

        cgTxtLevel = txtLevel.GetComponent<CanvasGroup>();
        cgTxtAttempt = txtAttempt.GetComponent<CanvasGroup>();

        // DeadzoneCamera.Instance must already exist when this Awake runs.
        canvas.worldCamera = DeadzoneCamera.Instance.cam;
        canvas.gameObject.SetActive(true);

        // The extended button replays btnPause's listeners, so both buttons share one handler.
        btnPauseExtended.onClick.AddListener(() => { btnPause.onClick.Invoke(); });
        btnPause.onClick.AddListener(() => {
            // Any time scale below 1, whether paused, slowed by SlowDownTime or set by the console
            // slow-down, keeps the pause window from opening.
            if(Time.timeScale < 1)
                return;
            pauseWindow.show();
            txtLevel.gameObject.SetActive(false);
            txtAttempt.gameObject.SetActive(false);
        });

        btnReloadExtended.onClick.AddListener(() => {
            btnReload.onClick.Invoke();
        });
        // Costs energy time, then restarts at once without resetting attempts, so the counter
        // rises by one.
        btnReload.onClick.AddListener(() => {
            StoreItems.Instance.deductEnergyTime();
            RestartLevel();
        });

        btnTutorial.gameObject.SetActive(LevelSpecifics.Instance.tutorialType != TutorialController.Type.None);
        btnTutorial.onClick.AddListener(() => { TutorialController.Instance.showTutorial(true); });

        uiTapToRestart.gameObject.SetActive(false);

        // Gathers only lights active at this moment, because FindObjectsOfType skips inactive
        // objects.
        lights2d.AddRange(FindObjectsOfType<DynamicLight>());

        // Lights below High quality are deactivated but stay in lights2d, so
        // PlayerActiveStateChanged still rebuilds them.
        if(SettingsWindow.GetQuality(2) != SettingsWindow.Quality.High) {
            foreach (DynamicLight light2d in lights2d) {
                light2d.gameObject.SetActive(false);
            }
        }

        AllTimeCanvas.Init(allTimeCanvas);
        reset();
    }

    void Start() {
        GameController.Instance.initMusic();
    }

    /// <summary>
    /// With reload true, attempts go to 0 and _restartLevel raises them to 1 and reloads, while the
    /// rest of this method still runs on the current scene. Otherwise only the player is reset in
    /// place.
    /// </summary>
    public void reset(bool reload = false) {
        UnPauseGame();
        StoreItems.Hide();

        if(reload) {
            AttemptCount = 0;
            _restartLevel();
        } else {
            PlayerController.Instance.reset();
        }

        timeSinceStart = 0;
        txtTimer.text = "00:000";

        IsLevelCompleted = false;

        // GetLevelInfo gives world then level; if any step throws, the label reads "Test World",
        // worldNo and levelNo keep their old values and nothing is saved as last played.
        try {
            int[] levelInfo = SceneController.GetLevelInfo(SceneController.GetCurrentSceneIndex());
            worldNo = levelInfo[0];
            levelNo = levelInfo[1];

            SceneController.SetLastPlayedWorld(worldNo);
            SceneController.SetLastPlayedLevelIndex(SceneController.GetCurrentSceneIndex());

            txtLevel.text = LocalizationManager.GetTranslation("World") + ": " + worldNo + "-" + levelNo;
        } catch(System.Exception) {
            txtLevel.text = "Test World";
        }

        txtLevel.gameObject.SetActive(true);

        // The resting y is read before the label is moved 100 units down. It then rises and fades
        // in over 1 s, holds for 1 s, fades out over 1 s and deactivates.
        float TxtLevelYPos = txtLevel.rectTransform.anchoredPosition.y;
        txtLevel.rectTransform.anchoredPosition = new Vector2(txtLevel.rectTransform.anchoredPosition.x, txtLevel.rectTransform.anchoredPosition.y - 100f);
        cgTxtLevel.alpha = 0;
        cgTxtLevel.DOFade(1, 1f).SetEase(Ease.InOutBack);
        txtLevel.rectTransform.DOAnchorPosY(TxtLevelYPos, 1f).SetEase(Ease.InOutBack).OnComplete(() => {
            cgTxtLevel.DOFade(0, 1f).SetDelay(1f).SetEase(Ease.OutBack).OnComplete(() => {
                txtLevel.gameObject.SetActive(false);
            });
        });

        txtAttempt.text = LocalizationManager.GetTranslation("Attempt" )+ ": " + AttemptCount;
        txtAttempt.gameObject.SetActive(true);
        cgTxtAttempt.alpha = 0;
        // Fade-in runs from 0.5 s to 1.5 s and the fade-out starts at 1.5 s, so the two tweens on
        // the same alpha follow one another.
        cgTxtAttempt.DOFade(1, 1f).SetEase(Ease.InOutBack).SetDelay(0.5f);
        cgTxtAttempt.DOFade(0, 1f).SetEase(Ease.InOutBack).SetDelay(1.5f).OnComplete(() => {
            txtAttempt.gameObject.SetActive(false);
        });

        // Recording starts only when it was requested and is not already running. The label is
        // shown whenever it was requested.
        if(RecordingController.HasRequestedRecording()) {
            if(RecordingController.IsRecording() == false) {
                RecordingController.StartRecording();
            }
            txtRecording.gameObject.SetActive(true);
        } else {
            txtRecording.gameObject.SetActive(false);
        }

        EventListeners.LevelStarted();
    }

    public static void RestartLevel(float delay = 0f, bool resetAttempt = false) {
        IsRestartedLevel = true;
        if(resetAttempt) {
            AttemptCount = 0;
        }
        // Invoke finds the method by its name string, so renaming _restartLevel breaks this
        // without a compile error. The delay is in scaled time.
        Instance.Invoke("_restartLevel", delay);
    }

    void _restartLevel() {
        // Drops any other scheduled restart, so one death or reload raises the counter only once.
        if(IsInvoking("_restartLevel")) {
            CancelInvoke("_restartLevel");
        }

        AttemptCount++;

        SceneController.ReloadScene();
    }

    public static void ResetAttemptCount() {
        // Uses 1, not 0, because no _restartLevel follows to add one.
        AttemptCount = 1;
    }

    public static void StartNextLevel(float delay = 0) {
        IsRestartedLevel = false;
        IsLevelCompleted = true;
        ResetAttemptCount();

        int[] levelInfo = SceneController.GetLevelInfo(SceneController.GetCurrentSceneIndex());
        int unlockedLevel = SceneController.GetLevelUnlockedInWorld(levelInfo[0]);
        // Unlocks the next level number when the stored value is lower; for example, with world 1,
        // level 4 and a stored 4, it stores 5.
        if(unlockedLevel < levelInfo[1] + 1) {
            SceneController.SetLevelUnlockedInWorld(levelInfo[0], levelInfo[1] + 1, true, true);
        }

        Action action = () => {
            SceneController.LoadNextLevel();
        };
        Helper.DelayedFunc(action, delay);
    }

    public static void StartingFresh() {
        IsRestartedLevel = false;
        ResetAttemptCount();
    }

    /// <summary>
    /// After the delay, each frame moves the scale a fraction unscaledDeltaTime*speed toward 0.2,
    /// so the slowing rate does not depend on the current scale. At speed 5 and 60 fps, one step
    /// from 1 gives about 0.93. If the scale is already at or below 0.2, even 0, it is set straight
    /// to 0.2.
    /// </summary>
    IEnumerator slowDownTime(float speed, float delay) {
        float desiredTimeScale = 0.2f;
        yield return new WaitForSeconds(delay);

        while (Time.timeScale > desiredTimeScale) {
            Time.timeScale = Mathf.Lerp(Time.timeScale, desiredTimeScale, Time.unscaledDeltaTime * speed);
            yield return null;
        }
        Time.timeScale = desiredTimeScale;
    }

    public static void SlowDownTime(float speed, float delay) {
        Instance.StartCoroutine(Instance.slowDownTime(speed, delay));
    }

    void Update() {
        if(PlayerController.Instance.isActive && InputController.InputDisabled == false) {
            // Scaled deltaTime makes the clock run slower in slow motion and stop while the scale
            // is 0.
            timeSinceStart = timeSinceStart + Time.deltaTime;
            txtTimer.text = Helper.GetFormattedTime(timeSinceStart);
        }
    }

    public static void PauseGame() {
        Time.timeScale = 0;
        InputController.InputDisabled = true;
    }

    public static void UnPauseGame() {
        Time.timeScale = 1;
        InputController.InputDisabled = false;
        // The console slow-down flag replaces normal speed with half speed.
        if(ConsoleWindow.SlowDownGame) {
            Time.timeScale = 0.5f;
        }
    }

    void OnApplicationPause(bool pauseState) {
        // Only on resuming the app while not paused and with the player active, a 1.5 s countdown
        // is shown before play resumes.
        if(pauseState == false
                && Time.timeScale != 0
                && PlayerController.Instance.isActive) {
            pauseWindow.startUnpauseTimer(1.5f);
        }
    }

    public void showLevelCompletedWindow() {
        int[] levelInfo = SceneController.GetLevelInfo(SceneController.GetCurrentSceneIndex());
        int unlockedLevel = SceneController.GetLevelUnlockedInWorld(levelInfo[0]);
        // Unlocks the current level, not the next one, when the stored value is lower.
        // LevelCompleted calls this by name after 1 s.
        if(unlockedLevel < levelInfo[1]) {
            SceneController.SetLevelUnlockedInWorld(levelInfo[0], levelInfo[1], true, true);
        }

        levelCompletedWindow.show();
    }

    /// <summary>
    /// Reads the world from LevelSpecifics, not from the scene info in worldNo. Returns 0 for any
    /// other value.
    /// </summary>
    public int getCurrentWorldNo() {
        if(LevelSpecifics.Instance.worldType == World.First) {
            return 1;
        }

        if(LevelSpecifics.Instance.worldType == World.Second) {
            return 2;
        }
        if(LevelSpecifics.Instance.worldType == World.Third) {
            return 3;
        }
        return 0;
    }

    public static void PlayerActiveStateChanged(bool val) {
        // Circular lights are rebuilt when the player becomes active, dies or reaches the end
        // point; other light types are left alone.
        if(val || PlayerController.IsDead || PlayerController.EndPointReached) {
            foreach (DynamicLight light2d in Instance.lights2d) {
                if(light2d.light2DType == DynamicLight.Light2DType.Circular) {
                    light2d.Rebuild();
                }
            }
        }
    }

    public static void PlayerDied() {
        StoreItems.Instance.deductEnergyTime();
        Instance.txtLevel.gameObject.SetActive(false);
        Instance.txtAttempt.gameObject.SetActive(false);

        Instance.uiTapToRestart.gameObject.SetActive(true);
        // Attempts 1 to 7 wait 3 s before restarting; from attempt 8 on the wait is 2 s.
        if(AttemptCount < 8) {
            RestartLevel(3);
        } else {
            RestartLevel(2);
        }
    }

    public static void LevelCompleted() {
        Instance.Invoke("showLevelCompletedWindow", 1f);
    }
}
