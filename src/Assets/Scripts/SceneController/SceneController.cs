/*
 * Central store for level layout and player progress. World and level tables load lazily from
 * Helper into static dictionaries on first query and map world and level numbers to build indices.
 * World unlock thresholds arrive separately through UpdateWorldUnlockCriteria and must be set
 * before the next-world checks can pass. Progress (the unlocked level per world, star stats, pass
 * unlocks and the first-open time) lives in PlayerPrefs under prefixed keys and is mirrored to
 * cloud storage. InitialCloudSync pulls larger cloud values back in, while ResetEverything and
 * RemoveCloudSync wipe them.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;
using DG.Tweening;

public class SceneController : MonoBehaviour {

    /// <summary>
    /// World number to (level number to build index); filled on first use by InitWorldInfo.
    /// </summary>
    private static Dictionary<int, Dictionary<int, int>> WorldInfo = new Dictionary<int, Dictionary<int, int>>();
    /// <summary>
    /// Build index to a three-int info array; filled on first use by InitLevelInfo.
    /// </summary>
    private static Dictionary<int, int[]> LevelInfoByBuildIndex = new Dictionary<int, int[]>();
    /// <summary>
    /// Next world number to the count of completed levels in the previous world needed to unlock
    /// it.
    /// </summary>
    private static Dictionary<int, int> WorldUnlockCriteria = new Dictionary<int, int>();

    private const string LAST_PLAYED_WORLD = "last_played_world";
    private const string LAST_PLAYED_LEVEL_INDEX = "last_played_level_index";
    /// <summary>
    /// Key prefixes are joined with a number, e.g. LEVEL_STAT with build index 7 gives "ls_7".
    /// </summary>
    private const string BEST_TIME_FOR_LEVEL = "bt_";
    private const string LEVEL_STAT = "ls_";
    public const int LEVEL_STAT_0_STAR = 0;
    public const int LEVEL_STAT_1_STAR = 1;
    public const int LEVEL_STAT_2_STAR = 2;
    public const int LEVEL_STAT_3_STAR = 3;
    private const string LEVEL_UNLOCKED_IN_WORLD = "luw_";
    private const string FIRST_TIME_LOADING = "first_time";
    private const string WORLD_UNLOCKED = "world_unlocked_";
    private const string FIRST_OPENED_AT = "first_opened_at";
    /// <summary>
    /// Build index of world 1 level 1, used as the offset into screenshotList.
    /// </summary>
    private static int FirstLevelStartsFromBuildIndex = 0;

    public List<Sprite> screenshotList;

    public static SceneController Instance;
    /// <summary>
    /// Publishes the singleton and seeds default progress on the very first launch.
    /// </summary>
    void Awake()
    {
        Instance = this;
        CheckIfFirstTimePlaying();
    }

    //-------------INFO--------------
    static void InitWorldInfo()
    {
        // An empty map counts as not loaded, so loading happens once per session unless Helper
        // returns nothing.
        if (WorldInfo.Count == 0)
        {
            WorldInfo.Clear();
            WorldInfo = Helper.GetWorldInfo();
            // Runs after WorldInfo is assigned, so the nested GetBuildIndex call sees a non-empty
            // map and does not recurse into loading again.
            FirstLevelStartsFromBuildIndex = GetBuildIndex(1, 1);
        }
    }

    public static int GetBuildIndex(int world, int level)
    {
        InitWorldInfo();
        // Unknown world or level yields -1 rather than throwing.
        if (!WorldInfo.ContainsKey(world) || !WorldInfo[world].ContainsKey(level))
            return -1;
        return WorldInfo[world][level];
    }

    static void InitLevelInfo()
    {
        if (LevelInfoByBuildIndex.Count == 0)
        {
            LevelInfoByBuildIndex.Clear();
            LevelInfoByBuildIndex = Helper.GetLevelInfo();
        }
    }

    public static int[] GetLevelInfo(int buildIndex)
    {
        InitLevelInfo();
        if (LevelInfoByBuildIndex.ContainsKey(buildIndex))
        {
            return LevelInfoByBuildIndex[buildIndex];
        }

        // Unknown build indices get three zeros rather than null.
        return new int[3] { 0, 0, 0 };
    }

    public static void UpdateWorldUnlockCriteria(List<WorldSetting> worldSettings)
    {
        // Replaces the map outright; Dictionary.Add throws if two settings share a worldNo.
        WorldUnlockCriteria = new Dictionary<int, int>();
        for (int i = 0; i < worldSettings.Count; i++)
        {
            WorldUnlockCriteria.Add(worldSettings[i].worldNo, worldSettings[i].unlocksAt);
        }
    }

    public static int TotalLevelsCount()
    {
        InitLevelInfo();
        return LevelInfoByBuildIndex.Count;
    }

    public static int TotalLevelsInWorld(int worldIndex)
    {
        InitWorldInfo();
        // The indexer throws KeyNotFoundException for a world number not in the table.
        return WorldInfo[worldIndex].Count;
    }

    public static int TotalWorldCount()
    {
        InitWorldInfo();
        return WorldInfo.Count;
    }
    //-------------INFO--------------


    public static string GetCurrentSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }

    public static int GetCurrentSceneIndex()
    {
        return SceneManager.GetActiveScene().buildIndex;
    }

    public static void ReloadScene()
    {
        LoadScene(SceneManager.GetActiveScene().name);
    }

    public static void LoadNextLevel()
    {
        // Relies on build order: the next level sits at the next build index.
        LoadSceneByIndex(SceneManager.GetActiveScene().buildIndex + 1);
    }

    public static void LoadScene(string name)
    {
        // Stops all running tweens without completing them, so no tween touches objects of the
        // scene being unloaded.
        DOTween.KillAll(false);
        // Reloading the open scene skips the transition and loads directly; any other scene goes
        // through TransitionHelper.
        if (SceneController.GetCurrentSceneName() == name)
        {
            TransitionHelper.SetNoTransition();
            SceneManager.LoadScene(name);
        }
        else
            TransitionHelper.LoadScene(name);
    }

    public static void LoadSceneByIndex(int index)
    {
        DOTween.KillAll(false);
        if (LevelController.Instance != null)
        {
            // Hides the level UI before the load starts.
            LevelController.Instance.canvas.gameObject.SetActive(false);
        }

        if (SceneManager.GetActiveScene().buildIndex == index)
        {
            TransitionHelper.SetNoTransition();
            SceneManager.LoadScene(index);
        }
        else
            TransitionHelper.LoadSceneByIndex(index);
    }

    public static Sprite GetScreenshotForLevelByBuildIndex(int buildIndex)
    {
        // List position is the build index minus the first level's index, e.g. first level at 3
        // and build index 5 gives element 2.
        return Instance.screenshotList[buildIndex - FirstLevelStartsFromBuildIndex];
    }

    public static void SetLastPlayedWorld(int world)
    {
        PlayerPrefs.SetInt(LAST_PLAYED_WORLD, world);
    }
    public static int GetLastPlayedWorld()
    {
        return PlayerPrefs.GetInt(LAST_PLAYED_WORLD, 1);
    }

    public static void SetLastPlayedLevelIndex(int buildIndex)
    {
        PlayerPrefs.SetInt(LAST_PLAYED_LEVEL_INDEX, buildIndex);
    }
    public static int GetLastPlayedLevelIndex()
    {
        // Default 1 when nothing has been saved.
        return PlayerPrefs.GetInt(LAST_PLAYED_LEVEL_INDEX, 1);
    }

    public static void SetBestTimeForLevel(int buildIndex, float time)
    {
        PlayerPrefs.SetFloat(BEST_TIME_FOR_LEVEL + buildIndex, time);
    }
    public static float GetBestTimeForLevel(int buildIndex)
    {
        // 0 means no best time is recorded.
        return PlayerPrefs.GetFloat(BEST_TIME_FOR_LEVEL + buildIndex, 0);
    }

    public static void SetLevelCompletionStat(int buildIndex, int val)
    {
        PlayerPrefs.SetInt(LEVEL_STAT + buildIndex, val);
        // Stats are written both locally and to the cloud and then flushed to disk.
        NPBinding.CloudServices.SetLong(LEVEL_STAT + buildIndex, val);
        PlayerPrefs.Save();
    }

    public static int GetLevelCompletionStat(int buildIndex)
    {
        return PlayerPrefs.GetInt(LEVEL_STAT + buildIndex, 0);
    }

    /// <summary>
    /// tillLevel is the highest playable level in the world, so tillLevel - 1 is the number of
    /// levels completed when checking the next world.
    /// </summary>
    public static void SetLevelUnlockedInWorld(int worldNo, int tillLevel, bool saveOnCloud = true, bool checkForUnlockingNextWorld = true)
    {
        PlayerPrefs.SetInt(LEVEL_UNLOCKED_IN_WORLD + worldNo, tillLevel);
        if (saveOnCloud)
            NPBinding.CloudServices.SetLong(LEVEL_UNLOCKED_IN_WORLD + worldNo, tillLevel);
        if (checkForUnlockingNextWorld)
        {
            StartUnlockingNextWorld(worldNo, tillLevel - 1);
        }
        PlayerPrefs.Save();
    }
    public static int GetLevelUnlockedInWorld(int worldNo)
    {
        return PlayerPrefs.GetInt(LEVEL_UNLOCKED_IN_WORLD + worldNo, 0);
    }

    /// <summary>
    /// Needs a later world in the table and a threshold for it. If the completed count reaches the
    /// threshold and the next world is still locked (0), it unlocks that world's level 1. That
    /// nested call checks again with 0 completed, e.g. world 1 with tillLevel 11 and world 2 at
    /// unlocksAt 10 unlocks world 2.
    /// </summary>
    public static bool StartUnlockingNextWorld(int currentWorldNo, int currentLevelCompleted)
    {
        if (WorldInfo.Count > currentWorldNo && WorldUnlockCriteria.ContainsKey(currentWorldNo + 1))
        {
            if (WorldUnlockCriteria[currentWorldNo + 1] <= currentLevelCompleted && GetLevelUnlockedInWorld(currentWorldNo + 1) == 0)
            {
                SetLevelUnlockedInWorld(currentWorldNo + 1, 1);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only when the completed count is exactly the threshold, the next world has just level 1
    /// open, and that level has no stars yet.
    /// </summary>
    public static bool NextWorldRequiresPlaying(int currentWorldNo, int currentLevelCompleted)
    {
        if (WorldInfo.Count > currentWorldNo && WorldUnlockCriteria.ContainsKey(currentWorldNo + 1))
        {
            if (WorldUnlockCriteria[currentWorldNo + 1] == currentLevelCompleted && GetLevelUnlockedInWorld(currentWorldNo + 1) == 1 && GetLevelCompletionStat(GetBuildIndex(currentWorldNo + 1, 1)) == 0)
            {
                return true;
            }
        }
        return false;
    }

    public static void SetWorldUnlockedWithPass(int worldNo)
    {
        PlayerPrefs.SetInt(WORLD_UNLOCKED + worldNo, 1);
        NPBinding.CloudServices.SetLong(WORLD_UNLOCKED + worldNo, 1);
    }
    public static bool GetWorldUnlockedWithPass(int worldNo)
    {
        return PlayerPrefs.GetInt(WORLD_UNLOCKED + worldNo, 0) == 1;
    }


    public static void CheckIfFirstTimePlaying()
    {
        // The flag is written after the reset because ResetEverything's DeleteAll would erase it.
        if (PlayerPrefs.GetInt(FIRST_TIME_LOADING, 0) == 0)
        {
            ResetEverything(true, false, false);
            PlayerPrefs.SetInt(FIRST_TIME_LOADING, 1);
        }
    }

    public static void SetFirstOpenedAt(long timeInTick = 0)
    {
        // 0 means "now", so callers can either stamp the current time or restore a stored tick
        // value.
        timeInTick = timeInTick == 0 ? DateTime.Now.Ticks : timeInTick;
        // Stored as a string because PlayerPrefs has no long type.
        PlayerPrefs.SetString(FIRST_OPENED_AT, timeInTick.ToString());
        NPBinding.CloudServices.SetLong(FIRST_OPENED_AT, timeInTick);
        EventListeners.FirstOpenedAtHasBeenSet();
    }

    public static long GetFirstOpenedAt()
    {
        // Returns 0 when never set.
        return long.Parse(PlayerPrefs.GetString(FIRST_OPENED_AT, "0"));
    }

    public static string GetFirstOpenedAtDate()
    {
        // An unset value of 0 gives DateTime.MinValue.
        return new DateTime(GetFirstOpenedAt()).ToString();
    }

    public static void UnlockEverything()
    {
        for (int i = 1; i <= SceneController.TotalWorldCount(); i++)
        {
            SceneController.SetLevelUnlockedInWorld(i, SceneController.TotalLevelsInWorld(i));
        }
        MenuController.Instance.resetLevelList();
    }

    public static void ResetEverything(bool local = true, bool cloud = true, bool store = true)
    {
        if (local)
        {
            // DeleteAll wipes every key, so world 1 level 1 is re-unlocked straight away; cloud
            // decides whether that unlock is also pushed to the cloud.
            PlayerPrefs.DeleteAll();
            SetLevelUnlockedInWorld(1, 1, cloud);
            if (Application.isEditor)
                SetFirstOpenedAt(0);
        }
        // Clears the cloud keys as well.
        if (cloud)
            GameController.RemoveCloudSync();
        if (StoreItems.Instance != null && store)
        {
            StoreItems.Instance.setPassCount(0);
            StoreItems.Instance.setStarCount(0);
            StoreItems.Instance.updateInfo();
        }
        PlayerPrefs.Save();
        if (MenuController.Instance != null)
            MenuController.Instance.resetLevelList();
    }

    public static void InitialCloudSync()
    {
        bool isSomethingChanged = false;
        SceneController.InitWorldInfo();
        for (int i = 1; i <= WorldInfo.Count; i++)
        {
            // Each cloud value is taken only when it is higher than the local one, so progress
            // never goes backwards. checkForUnlockingNextWorld is false so the merge does not
            // unlock further worlds itself.
            int val = (int)NPBinding.CloudServices.GetLong(SceneController.LEVEL_UNLOCKED_IN_WORLD + i);
            if (val > SceneController.GetLevelUnlockedInWorld(i))
            {
                SceneController.SetLevelUnlockedInWorld(i, val, true, false);
                isSomethingChanged = true;
            }
        }

        for (int i = 1; i <= WorldInfo.Count; i++)
        {
            int levelCount = SceneController.TotalLevelsInWorld(i);
            for (int j = 1; j <= levelCount; j++)
            {
                int buildIndex = SceneController.GetBuildIndex(i, j);
                int val = (int)NPBinding.CloudServices.GetLong(SceneController.LEVEL_STAT + buildIndex);
                if (val > SceneController.GetLevelCompletionStat(buildIndex))
                {
                    SceneController.SetLevelCompletionStat(buildIndex, val);
                    isSomethingChanged = true;
                }
            }
        }

        //Checking World Unlock status
        for (int i = 1; i <= WorldInfo.Count; i++)
        {
            // Pass unlocks are one-way: a positive cloud value sets the local flag, and nothing
            // clears it.
            int val = (int)NPBinding.CloudServices.GetLong(SceneController.WORLD_UNLOCKED + i);
            if (val > 0 && SceneController.GetWorldUnlockedWithPass(i) == false)
            {
                SceneController.SetWorldUnlockedWithPass(i);
                isSomethingChanged = true;
            }
        }

        //Checking first opened at
        long val1 = NPBinding.CloudServices.GetLong(SceneController.FIRST_OPENED_AT);
        // The earliest positive time wins. A cloud value is adopted when local is unset or not
        // earlier. A cloud value of 0 stamps now. A negative cloud value with a positive local one
        // rewrites the local time, which also pushes it to the cloud.
        if (val1 > 0 && (SceneController.GetFirstOpenedAt() == 0 || SceneController.GetFirstOpenedAt() >= val1))
        {
            SceneController.SetFirstOpenedAt(val1);
        }
        else if (val1 == 0)
        {
            SceneController.SetFirstOpenedAt(0);
        }
        else if (val1 <= 0 && SceneController.GetFirstOpenedAt() > 0)
        {
            SceneController.SetFirstOpenedAt(SceneController.GetFirstOpenedAt());
        }

        // The menu's level list is rebuilt only if some progress value changed.
        if (isSomethingChanged && MenuController.Instance != null)
        {
            MenuController.Instance.resetLevelList();
        }
    }

    public static void RemoveCloudSync()
    {
        SceneController.InitWorldInfo();
        for (int i = 1; i <= WorldInfo.Count; i++)
        {
            // Locks every world locally; the default arguments also write 0 to the cloud before
            // the keys are removed.
            SceneController.SetLevelUnlockedInWorld(i, 0);
            NPBinding.CloudServices.RemoveKey(SceneController.LEVEL_UNLOCKED_IN_WORLD + i);
            NPBinding.CloudServices.RemoveKey(SceneController.WORLD_UNLOCKED + i);
            NPBinding.CloudServices.RemoveKey(SceneController.FIRST_OPENED_AT);
            int levelCount = SceneController.TotalLevelsInWorld(i);
            for (int j = 1; j <= levelCount; j++)
            {
                int buildIndex = SceneController.GetBuildIndex(i, j);
                NPBinding.CloudServices.RemoveKey(SceneController.LEVEL_STAT + buildIndex);
            }
        }
        // Leaves the first level playable after the wipe.
        SceneController.SetLevelUnlockedInWorld(1, 1);
    }

}
