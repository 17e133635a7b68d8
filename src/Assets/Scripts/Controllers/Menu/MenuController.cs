/*
 * Runs the main menu: on Start it wires every button, shows the environment of the last played
 * world and builds each world's level list. Worlds are numbered from 1 by worldNo and stored in
 * order, so each lookup uses worldNo - 1. Choosing a world hides the home UI and calls
 * CloseWorldsWindow, which enables only that world's canvas and applies its environment through
 * openEnvForWorld. Unlocking a world spends one pass and rebuilds every level list through
 * resetLevelList. The static Instance lets OnLanguageChanged refresh the world texts.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class MenuController : SerializedMonoBehaviour
{

    /// <summary>
    /// Static, so it outlives this menu object and the scroll-in animation plays only on the first
    /// visit to each world.
    /// </summary>
    static List<int> _WorldVisited = new List<int>();

    public RectTransform mainHolder;
    public Button btnHome;
    public RectTransform homeUI;

    public List<WorldSetting> worlds;

    public LevelButtonHolder levelBtnHolderPrefab;
    public LevelByBlock levelByBlockPrefab;

    public RectTransform bottomUI;

    public Button btnLevel4;
    public Button btnPlay;
    public Button btnDailyCircuit;
    public Button btnLeaderboardCircuit;
    public Button btnShop;
    public Button btnSettings;
    public Button btnEveryplay;
    public Button btnConsole;
    public ConsoleWindow consoleWindow;
    /// <summary>
    /// Counts taps on the console button; the console window opens from the eleventh tap on.
    /// </summary>
    int consoleBtnClickedTime = 0;
    public Button btnDraneNia;

	[HideInInspector]
	public int currentWorld;

    public LevelWindow levelWindow;
    public AllTimeCanvas allTimeCanvas;

    public static MenuController Instance;

    void Start()
    {
        // Assigned in Start, so OnLanguageChanged does nothing until the menu has started.
        Instance = this;
        Time.timeScale = 1;
        btnHome.onClick.AddListener(() =>
        {
            homeUI.gameObject.SetActive(true);
            btnHome.interactable = false;
            // With no argument every world canvas and particle system is switched off before the
            // last played world's environment is applied again.
            CloseWorldsWindow();
            currentWorld = SceneController.GetLastPlayedWorld();
            openEnvForWorld(worlds[currentWorld - 1]);
            GameController.ClearBackButtonCallback();
        });
        btnHome.interactable = false;

        currentWorld = SceneController.GetLastPlayedWorld();
        // For example, a last played world of 2 selects worlds[1].
        openEnvForWorld(worlds[currentWorld -1]);

        SceneController.UpdateWorldUnlockCriteria(worlds);

        foreach (var _ws in worlds)
        {
            // Runs before the listeners below, which read _ws.worldNo.
            _ws.setWorldNo();
            // Each iteration's lambda captures that iteration's own _ws, so each button opens its
            // own world.
            _ws.btnShow.onClick.AddListener(() => {
                homeUI.gameObject.SetActive(false);
                btnHome.interactable = true;
				currentWorld = _ws.worldNo;
                CloseWorldsWindow(_ws);

                if (!_WorldVisited.Contains(_ws.worldNo))
                {
                    // First time visiting
                    _WorldVisited.Add(_ws.worldNo);

                    // Starts the scroll at the bottom and tweens it to the top over one second.
                    _ws.scrollRect.verticalNormalizedPosition = 0;
                    _ws.scrollRect.DOVerticalNormalizedPos(1, 1).SetEase(Ease.InOutCubic);
                }

                // A world not yet unlocked with a pass draws attention to its unlock button.
                if (!SceneController.GetWorldUnlockedWithPass(_ws.worldNo))
                {
                    Helper.PopTransform(_ws.unlockButtonHolder.transform, 3.2f, 1.1f, 0.5f, 0.5f);
                    Helper.ShineMove(_ws.unlockButtonShine, 230f, 2f, 3f);
                }

                // The device back button returns home by the same path as the home button.
                GameController.SetBackButtonCallback(() => {
                    btnHome.onClick.Invoke();
                });
            });

            _ws.btnUnlock.onClick.AddListener(() => {
                ConfirmWindow.ShowMsg(LocalizationManager.GetTranslation("Pass Text"), LocalizationManager.GetTranslation("World Unlock"), 
                    LocalizationManager.GetTranslation("Unlock"), "Cancel", () => {
                        // With no passes the user is offered the shop instead, and nothing is
                        // spent.
                        if (StoreItems.Instance.currentPassCount == 0)
                        {
                            AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Insufficient Pass Text"), LocalizationManager.GetTranslation("Insufficient Pass"),
                                "Okay", ()=> {
                                    btnShop.onClick.Invoke();
                                });

                            return;
                        }
                        /// Decrease pass and update saved data
                        StoreItems.Instance.increasePassCount(-1);
                        SceneController.SetWorldUnlockedWithPass(_ws.worldNo);
                        var currentLevel = SceneController.GetLevelUnlockedInWorld(_ws.worldNo);
                        // A world with no unlocked level gets level 1, so it can be played at
                        // once.
                        if (currentLevel == 0)
                        {
                            SceneController.SetLevelUnlockedInWorld(_ws.worldNo, 1, true, true);
                        }

                        // Rebuilds every world's level list so the new unlock shows.
                        resetLevelList();
                    }
                );
            });
        }

        resetLevelList();

        btnPlay.onClick.AddListener(()=>{
            // After a 0.1 second delay, opens the last played world as if its button were pressed.
            Helper.DelayedFunc(()=>{
                worlds[SceneController.GetLastPlayedWorld() -1].btnShow.onClick.Invoke();
            }, 0.1f);
        });

        btnDailyCircuit.onClick.AddListener(()=>{
            StoreItems.AnimateStarDecrease(5);
        });

        btnLeaderboardCircuit.onClick.AddListener(()=>{
            StoreItems.AnimateStarIncrease(5, btnLeaderboardCircuit.transform);
        });

        btnConsole.onClick.AddListener(() => {
            consoleBtnClickedTime++;
            if (consoleBtnClickedTime > 10)
            {
                consoleWindow.show();
            }
        });
        btnDraneNia.onClick.AddListener(() => {
            Application.OpenURL("https://twitter.com/DraneNia");
        });

        btnShop.onClick.AddListener(() => {
            // Hands the menu's gameObject to the shop window before showing it.
            ShopWindow.Instance.addObjectThatNeedClosing(gameObject);
            ShopWindow.Instance.show();
        });

        btnSettings.onClick.AddListener(() => {
            SettingsWindow.Instance.addObjectThatNeedClosing(gameObject);
            SettingsWindow.Instance.show();
        });

        btnEveryplay.onClick.AddListener(() => {
            Everyplay.Show();
        });

        btnLevel4.onClick.AddListener(() => {
            // The world number is passed as a parameter into the translated text.
            AlertWindow.ShowMsg(Helper.GetTranslationWithParams("World Coming Soon", new string[] { "4" }), string.Empty, "Okay", null);
        });

        AllTimeCanvas.Init(allTimeCanvas);

        Helper.DelayedFunc(()=>{
            StoreItems.Show();    
        }, 1f);

        iPhoneXSetup();

        // A world unlocked during play is opened two seconds after the menu loads, and the number
        // is reset to 0 so this happens once.
        if (GameController.Instance.newWorldUnlockNumber != 0)
        {
            Helper.DelayedFunc(() => {
                worlds[GameController.Instance.newWorldUnlockNumber - 1].btnShow.onClick.Invoke();
                GameController.Instance.newWorldUnlockNumber = 0;
            }, 2f);
        }
    }

    void iPhoneXSetup()
    {
        if (Helper.IsIphoneX())
        {
            // Shortens the main holder by 60 units on iPhone X.
            mainHolder.sizeDelta = new Vector2(mainHolder.sizeDelta.x, mainHolder.sizeDelta.y - 60);
        }
    }

    /// <summary>
    /// For each world, destroys the existing level blocks and builds one block per cost entry,
    /// covering levels from the previous entry's tillLevel up to its own; entries with tillLevel 10
    /// and 25 give ranges 0 to 10 and 10 to 25.
    /// </summary>
    public void resetLevelList()
    {
        foreach(var ws in worlds)
        {
            foreach(Transform child in ws.levelsHolder.transform)
            {
                Destroy(child.gameObject);
            }
            var prev = 0;
            foreach(var curr in ws.cost)
            {
                LevelByBlock byblock = Instantiate(levelByBlockPrefab, ws.levelsHolder);
                byblock.updateSize();
                byblock.addEverything(curr.getCost(), prev, curr.tillLevel, ws.worldNo, levelBtnHolderPrefab);
                prev = curr.tillLevel;
            }
            ws.updateUnlockText();
            ws.updateWorldUnlockButtonText();
            if (SceneController.GetWorldUnlockedWithPass(ws.worldNo))
            {
                // Only ever disables the unlock button here; it is not re-enabled for worlds that
                // are still locked.
                ws.btnUnlock.interactable = false;
            }
        }
    }
    void updateWorldText()
    {
        foreach (var ws in worlds)
        {
            ws.updateUnlockText();
            ws.updateWorldUnlockButtonText();
        }
    }

    /// <summary>
    /// Enables only the canvas of except and applies its environment; every other world is hidden,
    /// its particles are stopped and its show button becomes clickable again.
    /// </summary>
    void CloseWorldsWindow(WorldSetting except = null)
    {
        foreach (var _ws in worlds)
        {
            if (_ws == except)
            {
                _ws.worldCanvas.enabled = true;
                _ws.btnShow.interactable = false;
                openEnvForWorld(_ws);
            }
            else
            {
                _ws.worldCanvas.enabled = false;
                _ws.particle.gameObject.SetActive(false);
                _ws.btnShow.interactable = true;
            }
        }
    }

    public void openEnvForWorld(WorldSetting ws)
    {
        ws.particle.gameObject.SetActive(true);
        // Swaps the scene skybox to the world's own skybox.
        RenderSettings.skybox = ws.skybox;

        // Music is started again only when a GameController exists.
        if (GameController.Instance != null)
        {
            GameController.Instance.initMusic();
        }
    }

    /// <summary>
    /// Hides every menu part, including all world canvases.
    /// </summary>
    public void deactivate()
    {
        bottomUI.gameObject.SetActive(false);
        homeUI.gameObject.SetActive(false);
        CloseWorldsWindow();
    }
    public void reactivate()
    {
        bottomUI.gameObject.SetActive(true);
        // Restores the bottom bar and the current world, but not the home UI.
        CloseWorldsWindow(worlds[currentWorld - 1]);
    }

    public static void OnLanguageChanged(string language)
    {
        // A language change before the menu has started is ignored.
        if (Instance != null)
        {
            Instance.updateWorldText();
        }
    }
}
