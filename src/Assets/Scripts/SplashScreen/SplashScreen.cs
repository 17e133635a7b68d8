/*
 * Resets time scale and loads the Main scene at start. init gates entry instead: a listed device
 * ID or a saved unlock flag goes straight to Main, otherwise a native prompt asks for the key
 * matching a phrase, prompting again until it matches and then saving the flag.
 */
using UnityEngine;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
    private List<string> allowedDeviceIDS = new List<string>();
    /// <summary>
    /// PlayerPrefs key; a value of 1 marks this device as unlocked.
    /// </summary>
    private const string ALLOWED_ANDROID = "allowed_android";

    void Start()
    {
        Time.timeScale = 1;
        allowedDeviceIDS.Add("YOUR_DEVICE_ID_1");
        allowedDeviceIDS.Add("YOUR_DEVICE_ID_2");
        Debug.Log("DeviceId: " + SystemInfo.deviceUniqueIdentifier);
        SceneManager.LoadScene("Main");
    }

    void init()
    {
        if (allowedDeviceIDS.Contains(SystemInfo.deviceUniqueIdentifier) || PlayerPrefs.GetInt(ALLOWED_ANDROID, 0) == 1)
        {
            SceneManager.LoadScene("Main");
            return;
        }
        string phrase = ConsoleWindow.GetPhrase();
        string[] buttons = { "Enter" };

        Debug.Log(phrase);

        NPBinding.UI.ShowSingleFieldPromptDialogWithPlainText(
        "Unlock",
        "Please provide the matching key for the following phrase to unlock the game.\n\n" + phrase,
        "Your Key",
        buttons,
            onPromptDialogClosed);

    }

    private void onPromptDialogClosed(string _buttonPressed, string _input)
    {
        // Trimmed and case-insensitive, so " AbC " matches a key of "abc".
        if (_input.Trim().ToLower().Equals(ConsoleWindow.GetPassKey(ConsoleWindow.GetPhrase()).ToLower()))
        {
            Debug.Log("Yes, this is the phrase");
            PlayerPrefs.SetInt(ALLOWED_ANDROID, 1);
            PlayerPrefs.Save();
            loadMainScene();
        }
        else
        {
            // A wrong key shows the prompt again, with no limit on tries.
            init();
        }

    }

    void loadMainScene()
    {
        SceneController.LoadScene("Main");
    }
}
