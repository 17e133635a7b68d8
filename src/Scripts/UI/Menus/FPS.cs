/*
 * Shows an averaged frame rate: Update sums per-frame rates and, every updateInterval seconds,
 * publishes their mean into the static VAL and the label. The static methods go through Instance,
 * which is set in Start, so they rely on Start having run.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
    public float updateInterval = 0.5f;

    private float accum = 0;
    private int frames = 0;
    private float timeleft;

    public RectTransform fpsHolder;
    public TextMeshProUGUI fpsLabel;

    public static bool IsFPSCountEnabled = true;

    public static FPS Instance;

    public static float MIN_EXPECTED = 50;

    public static float VAL;
    private StringBuilder sb = new StringBuilder();

    public const string FPS_VISIBLE = "fps_visible";

    void Start()
    {
        Instance = this;
        timeleft = updateInterval;

        if (!ConsoleWindow.ShowFPS)
        {
            HideFPS();
        }
    }

    void Update()
    {
        if (!IsFPSCountEnabled)
            return;

        timeleft -= Time.deltaTime;
        // Adds this frame's instantaneous rate scaled by timeScale; at 60 fps and timeScale 1 each
        // frame adds 60, so the mean comes out as 60.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
 
        if (timeleft <= 0.0 && Instance != null)
        {
            VAL = accum / frames;

            // VAL is still updated while the label is hidden; only the text refresh is skipped.
            if (Instance.fpsLabel.gameObject.activeInHierarchy)
            {
                sb = new StringBuilder();
                sb.AppendFormat("FPS: {0:F2}", VAL);
                fpsLabel.text = sb.ToString();

                fpsLabel.color = Color.white;
            }

            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }

    public static void TurnOnFPS()
    {
        PlayerPrefs.SetInt(FPS_VISIBLE, 1);
        Instance.gameObject.SetActive(true);
    }

    public static void ShowFPS()
    {
        IsFPSCountEnabled = true;
        Instance.fpsHolder.gameObject.SetActive(true);
    }

    public static void HideFPS()
    {
        Instance.fpsHolder.gameObject.SetActive(false);
    }

    public static void TurnOffFPSCalculation()
    {
        // Counting stops only while the label is hidden; ShowFPS turns it back on.
        if (!Instance.fpsLabel.gameObject.activeInHierarchy)
        {
            IsFPSCountEnabled = false;
        }
    }
}
