/*
 * A developer console panel that runs text commands against game state once it is unlocked. The
 * Enter button sends the trimmed command text to onEnterClicked. While the console is locked, that
 * method appends a phrase built from the device identifier and accepts only the matching pass key,
 * which it stores in PlayerPrefs. Once unlocked, it walks one if/else chain of exact and prefix
 * matches, and each branch appends its result to txtConsole. ShowFPS, HideJoystick and
 * SlowDownGame are public static flags that any code can read.
 */
using UnityEngine;
using DoozyUI;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Purchasing;

public class ConsoleWindow : MonoBehaviour
{
	public UIElement uiElment;
	public Button btnClose;
    public Button btnEnter;
    public TextMeshProUGUI txtConsole;
    public TextMeshProUGUI txtCommand;
    public TMP_InputField txtInputCommand;

    /// <summary>
    /// Most commands are compared with case-sensitive Equals. Unlock, Vibration and Pass are
    /// instead matched as prefixes at index 0.
    /// </summary>
    public const string CMD_CLEAR_ALL = "ClearAll";
    public const string CMD_CLEAR_LOCAL = "ClearLocal";
    public const string CMD_CLEAR_CLOUD = "ClearCloud";
    public const string CMD_UNLOCK_ALL = "UnlockAll";
    public const string CMD_UNLOCK = "Unlock";
    public const string CMD_REMOVE_STAR = "RemoveStar";
    public const string CMD_GET_STAR = "GetStar";
    public const string CMD_GET_PASS = "GetPass";
    public const string CMD_GET_UNLIMITED = "GetUnlimited";
    public const string CMD_SHOW_FPS = "ShowFPS";
    /// <summary>
    /// The trailing space is part of the prefix, and everything after it is taken as the phrase.
    /// </summary>
    public const string CMD_GET_PASSKEY = "Pass ";
    public const string CMD_OPENED_BEFORE = "OpenedBefore";
    public const string CMD_FREE_STAR_REFILL = "FreeStarRefill";
    public const string CMD_SET_ENERGY = "SetEnergy";
    public const string CMD_TOGGLE_FACE = "ToggleFace";
    public const string CMD_TOGGLE_JOYSTICK = "ToggleJoystick";
    public const string CMD_TOGGLE_SLOWDOWN = "ToggleSlowDown";
    public const string CMD_TOGGLE_TEST_ADS = "ToggleTestAds";
    public const string CMD_TOGGLE_ADS = "ToggleAds";
    public const string CMD_TEST_NOTIFICATION = "TestNotification";
    /// <summary>
    /// The trailing space is part of the prefix, and the rest of the command is parsed as an
    /// integer.
    /// </summary>
    public const string CMD_VIBRATION = "Vibration ";

    /// <summary>
    /// Only the ShowFPS command writes this flag, and it only sets it to true.
    /// </summary>
    public static bool ShowFPS = false;

    /// <summary>
    /// HideJoystick and SlowDownGame are held in memory only and are never written to PlayerPrefs.
    /// </summary>
    public static bool HideJoystick = false;
    public static bool SlowDownGame = false;

    /// <summary>
    /// PlayerPrefs key that holds 1 once the pass key has been accepted. A missing key reads as 0,
    /// which means locked.
    /// </summary>
    public const string CONSOLE_ENABLED = "console_enabled";
    public const string MY_DEVICE_ID = "DEVICE_ID_PLACEHOLDER_1";
    public const string MY_DEVICE_ID2 = "DEVICE_ID_PLACEHOLDER_2";

    private void Awake()
    {
        btnClose.onClick.AddListener(() => { hide(); });
        btnEnter.onClick.AddListener(onEnterClicked);
    }

    private void updateInfo()
    {
         
    }

    /// <summary>
    /// Returns true on the two listed device identifiers or in the editor without reading
    /// PlayerPrefs. On any other device the stored flag must equal exactly 1.
    /// </summary>
    public static  bool IsConsoleEnabled()
    {
        if (SystemInfo.deviceUniqueIdentifier.Equals(MY_DEVICE_ID) || SystemInfo.deviceUniqueIdentifier.Equals(MY_DEVICE_ID2) || Application.isEditor)
        {
            return true;
        }
        else
        {
            return PlayerPrefs.GetInt(CONSOLE_ENABLED, 0) == 1;
        }
    }

    public static void EnableConsole()
    {
        PlayerPrefs.SetInt(CONSOLE_ENABLED, 1);
        // Save writes the flag to disk right away, so the unlock persists without waiting for a
        // normal shutdown.
        PlayerPrefs.Save();
    }


    public  void show()
	{
		updateInfo();

        // Moving the element to the last sibling makes it draw above its siblings under the same
        // parent.
        uiElment.transform.SetAsLastSibling();
        uiElment.Show(false);
        
        // A locked console shows only the device phrase, which is the input needed to work out the
        // pass key.
        if (!IsConsoleEnabled())
        {
            txtConsole.text = GetPhrase();
        }
        else
        {
            txtConsole.text = "<color=yellow>Clear(All|Local|Cloud) - UnlockAll - Unlock W-L - RemoveStar - GetStar - GetPass - GetUnlimited - SetEnergy - ShowFPS - Pass ### - OpenedBefore - FreeStarRefill - ToggleFace - ToggleJoystick - ToggleSlowDown - ToggleTestAds - ToggleAds - TestNotification</color>";
        }
    }

	public  void hide()
	{
		uiElment.Hide(false);
	}

    public static string GetPhrase()
    {

        string phrase = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier)).Substring(5, 6).ToUpper();
        phrase = phrase.Replace("O", "K");
        phrase = phrase.Replace("0", "K");
        phrase = phrase.Replace("I", "K");
        phrase = phrase.Replace("L", "K");

        return phrase;
    }

    public static string GetPassKey(string phrase)
    {
        // The phrase is lower-cased before salting, so a phrase and its upper-case form give the
        // same key. The result is 6 characters taken from index 5 of the Md5Sum output.
        return Helper.Md5Sum(phrase.ToLower() + "SALT_PLACEHOLDER").Substring(5, 6);
    }

    private void onEnterClicked()
    {
        Debug.Log("Enter clicked");
        Debug.Log("Command: " + txtCommand.text);
        // Trim removes the surrounding whitespace. As a result, "Pass" or "Vibration" typed alone
        // no longer contains the trailing-space prefix and matches no command.
        string cmd = txtCommand.text.Trim();

        if (!IsConsoleEnabled())
        {
            // Each locked Enter press appends the phrase again, so the console text grows with
            // every wrong attempt.
            txtConsole.text += GetPhrase();
            // Both sides are lower-cased, so the key is accepted in any letter case.
            if (cmd.Trim().ToLower().Equals(GetPassKey(GetPhrase()).ToLower()))
            {
                // On a match there is no return. The console closes, and the key itself then runs
                // through the command chain below.
                EnableConsole();
                hide();
            }
            else
            {
                return;
            }
        }

        if (cmd.Equals(CMD_CLEAR_ALL))
        {
            // ClearLocal passes (true, false, true) and ClearCloud passes (false, true, true).
            // Only the first two flags differ between the three clear commands. Each one then
            // rebuilds the menu's level list.
            SceneController.ResetEverything(true, true, true);
            MenuController.Instance.resetLevelList();
            txtConsole.text += "\nCleared Everything!";
            Debug.Log("Cleared Everything!");
        }
        else if (cmd.Equals(CMD_CLEAR_LOCAL))
        {
            SceneController.ResetEverything(true, false, true);
            MenuController.Instance.resetLevelList();
            txtConsole.text += "\nCleared Local!";
            Debug.Log("Cleared Local!");
        }
        else if (cmd.Equals(CMD_CLEAR_CLOUD))
        {
            SceneController.ResetEverything(false, true, true);
            MenuController.Instance.resetLevelList();
            txtConsole.text += "\nCleared Cloud!";
            Debug.Log("Cleared Cloud!");
        }
        else if (cmd.Equals(CMD_UNLOCK_ALL))
		{
            SceneController.UnlockEverything();
            txtConsole.text += "\nUnlocked Every Levels!";
            Debug.Log("Unlocked Every Levels!");
        }
        else if (cmd.IndexOf(CMD_UNLOCK) == 0)
        {
			// The world is the single character just before the first '-', and the level is
			// everything after it. For "Unlock 2-15", i is 8, w is parsed from "2" and l from
			// "15". Worlds above 9 cannot be entered, and any parse failure returns without a
			// console message.
			int i = cmd.IndexOf("-");
			if (i < 1) return;
			Debug.Log("W: " + cmd.Substring(i-1,1));
	        if (!int.TryParse(cmd.Substring(i-1,1), out int w)) return;
	        Debug.Log("L: " + cmd.Substring(i+1));
			if (!int.TryParse(cmd.Substring(i+1), out int l)) return;

            SceneController.SetLevelUnlockedInWorld(w, l, true, true);
            MenuController.Instance.resetLevelList();
            txtConsole.text += "\nUnlocked Level " + w + "-" + l;
            Debug.Log("Unlocked Level " + w + "-" + l + "!");
        }
        else if (cmd.Equals(CMD_REMOVE_STAR))
        {
            StoreItems.AnimateStarDecrease(10);
            txtConsole.text += "\nRemoved 10 Stars!";
            Debug.Log("Removed 10 Stars!");
        }
        else if (cmd.Equals(CMD_GET_STAR))
        {
            // Calls ShopWindow's purchase handlers directly, and no store transaction is started
            // here.
            ShopWindow.Instance.IAP20StarsPurchased();
            txtConsole.text += "\nAdded 20 Stars!";
            Debug.Log("Added 20 Stars!");
        }
        else if (cmd.Equals(CMD_GET_PASS))
        {
            ShopWindow.Instance.IAP4PassesPurchased();
            txtConsole.text += "\nAdded 4 Pass!";
            Debug.Log("Added 4 Pass!");
        }
        else if (cmd.Equals(CMD_GET_UNLIMITED))
        {
            ShopWindow.Instance.IAPUnlimitedPurchased();
            txtConsole.text += "\nAdded Unlimited!";
            Debug.Log("Added Unlimited!");
        }
        else if (cmd.Equals(CMD_SET_ENERGY))
        {
            // Besides setting energy to 10, this sets both static energy minimum-time values to
            // 10. The console message mentions only the energy.
            StoreItems.Instance.updateEnergyCount(10, false);
            StoreItems.ENERGY_VIDEO_MIN_TIME_IN_REAL_SECOND = 10;
            StoreItems.ENERGY_INTERSTITIAL_MIN_TIME_IN_REAL_SECOND = 10;
            txtConsole.text += "\nSet Energy to 10!";
            Debug.Log("Set Energy to 10!");
		}
	    else if (cmd.Equals(CMD_TOGGLE_FACE))
	    {
		    // A missing SHOW_FACE value counts as 0, so the first toggle sets it to 1.
		    if (PlayerPrefs.GetInt(PlayerController.SHOW_FACE, 0) == 1)
		    {
			    PlayerPrefs.SetInt(PlayerController.SHOW_FACE, 0);
                txtConsole.text += "\nFace will be hidden!";
                Debug.Log("Face will be hidden!");
		    }
		    else
		    {
			    PlayerPrefs.SetInt(PlayerController.SHOW_FACE, 1);
                txtConsole.text += "\nFace will be shown!";
                Debug.Log("Face will be shown!");
            }
	    }
        else if (cmd.Equals(CMD_TOGGLE_JOYSTICK))
        {
            HideJoystick = !HideJoystick;
            if (HideJoystick)
            {
                txtConsole.text += "\nJoystick will be hidden!";
                Debug.Log("Joystick will be hidden!");
            }
            else
            {
                txtConsole.text += "\nJoystick will be shown!";
                Debug.Log("Joystick will be shown!");
            }
        }
        else if (cmd.Equals(CMD_TOGGLE_SLOWDOWN))
        {
            SlowDownGame = !SlowDownGame;
            if (SlowDownGame)
            {
                txtConsole.text += "\nGame will slow down!";
                Debug.Log("Game will slow down!");
            }
            else
            {
                txtConsole.text += "\nGame will slow not down!";
                Debug.Log("Game will slow not down!");
            }
        }
        else if (cmd.Equals(CMD_TOGGLE_TEST_ADS))
        {
            // The state is read back after setting it, so the message reports what AdsController
            // now returns.
            AdsController.SetTestAds(!AdsController.IsShowingTestAds());
            if (AdsController.IsShowingTestAds())
            {
                txtConsole.text += "\nTest Ads Turned On!";
                Debug.Log("Test Ads Turned On!");
            }
            else
            {
                txtConsole.text += "\nTest Ads Turned Off!";
                Debug.Log("Test Ads Turned Off!");
            }
        }
        else if (cmd.Equals(CMD_TOGGLE_ADS))
        {
            AdsController.SetShowAds(!AdsController.IsShowingAds());
            if (AdsController.IsShowingAds())
            {
                txtConsole.text += "\nAds Turned On!";
                Debug.Log("Ads Turned On!");
            }
            else
            {
                txtConsole.text += "\nAds Turned Off!";
                Debug.Log("Ads Turned Off!");
            }
        }
        else if (cmd.Equals(CMD_SHOW_FPS))
        {
            ShowFPS = true;
            txtConsole.text += "\nFPS Turned On!";
            Debug.Log("FPS Turned On!");
        }
        else if (cmd.Equals(CMD_OPENED_BEFORE))
        {
            txtConsole.text += "\nOpened Before!";
            Debug.Log("Opened Before!");
            SceneController.SetFirstOpenedAt(1);
        }
        else if (cmd.Equals(CMD_FREE_STAR_REFILL))
        {
            txtConsole.text += "\nFree Star Refill!";
            Debug.Log("Free Star Refill!");
            FreeStars.SetStarCollectedTime("0");
            FreeStars.Instance.reset();
        }
        else if (cmd.Equals(CMD_TEST_NOTIFICATION))
        {
            txtConsole.text += "\nTest Notification!";
            Debug.Log("Test Notification!");
            NotificationController.CreateTestNotification();
        }
        else if (cmd.IndexOf(CMD_VIBRATION) == 0)
        {
            // "Vibration 50" sets SelectionValue to 50. Text that is not an integer returns
            // silently.
            if (!int.TryParse(cmd.Substring(CMD_VIBRATION.Length), out int value)) return;
            Debug.Log("Value: " + value);
            txtConsole.text += "\nValue: " + value;
            HapticVibration.SelectionValue = value;
        }
        else if (cmd.IndexOf(CMD_GET_PASSKEY) == 0)
        {
            // Key generation ignores the PlayerPrefs flag and works only on the listed devices or
            // in the editor.
            if (SystemInfo.deviceUniqueIdentifier.Equals(MY_DEVICE_ID) || SystemInfo.deviceUniqueIdentifier.Equals(MY_DEVICE_ID2) || Application.isEditor)
            {
                string phrase = cmd.Substring(CMD_GET_PASSKEY.Length);
                Debug.Log("Phrase: " + phrase);
                string key = GetPassKey(phrase);
                Debug.Log("Key generated");
                txtConsole.text += "\nPhrase: " + phrase + "\nKey: " + key;
                // The generated key is written into both the input field and txtCommand.
                txtInputCommand.text = key;
                txtCommand.text = key;
            }
            else
            {
                Debug.Log("Access Denied");
                txtConsole.text += "\nAccess Denied!";
            }
        }
    }
}
