/*
 * Static helpers used across the game: reading the comma-separated SceneInfo resource into world
 * and level maps keyed by build index, formatting numbers and times for display, DOTween UI
 * animations, localized strings with positional parameters, an MD5 hex digest, screen-shape checks
 * and delayed calls. Both SceneInfo readers share one format: the first number is the build index
 * of the first level, and each following number is one world's level count, with build indices
 * running on consecutively across worlds. DelayedFunc alone needs shared state, the Instance set
 * in Awake, so a Helper must be in a loaded scene and awake before it is called.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;

public class Helper : MonoBehaviour
{
    /// <summary>
    /// Overwritten by whichever Helper ran Awake last; DelayedFunc hosts its coroutines on it.
    /// </summary>
    public static Helper Instance;

    private void Awake()
    {
        Instance = this;
    }

    public static void WriteFile(string path, string txt)
    {
        File.WriteAllText(path, txt);
    }

    public static string ReadFile(string path)
    {
        string line;
        string retString = string.Empty;
        // Each line is appended with "\n", so line endings come out as "\n" and a non-empty file
        // always ends with one.
        StreamReader theReader = new StreamReader(path);
        using(theReader)
        {
            do
            {
                line = theReader.ReadLine();

                // Inside a do-while, continue jumps to the while check, which ends the loop once
                // ReadLine returns null.
                if (line == null)
                    continue;

                retString += line + "\n";

            }
            while (line != null);
            theReader.Close();
            
        }
        return retString;
    }

    /// <summary>
    /// Example: "10,3,0,2" gives world 1 {1:10, 2:11, 3:12} and world 3 {1:13, 2:14}; world 2 has
    /// no levels, so it gets no entry and the world keys can have gaps.
    /// </summary>
    public static Dictionary<int, Dictionary<int, int>> GetWorldInfo()
    {
        Dictionary<int,Dictionary<int,int>> collect = new Dictionary<int, Dictionary<int, int>>();

        TextAsset levelInfoText = (TextAsset)Resources.Load("SceneInfo", typeof(TextAsset));
        string s = levelInfoText.text;
        string[] numbers = s.Split (new char[] { ',' });
        int levelIndexInBuildIndexPerWorld = int.Parse(numbers[0]);
        for (int i = 1; i < numbers.Length; i++) {
	        if (int.Parse(numbers[i]) == 0)
	            continue;

            collect.Add(i,new Dictionary<int, int>());
            for (int j = 0; j < int.Parse(numbers[i]); j++)
            {
                collect[i].Add(j+1, levelIndexInBuildIndexPerWorld++);
            }
        }

        return collect;
    }


    /// <summary>
    /// Maps each build index to {world, level number within world, cost}; with "10,3,2" index 13
    /// maps to {2, 1, cost}.
    /// </summary>
    public static Dictionary<int, int[]> GetLevelInfo () {
        Dictionary<int, int[]> collect = new Dictionary<int,int[]>();

        TextAsset levelInfoText = (TextAsset)Resources.Load("SceneInfo", typeof(TextAsset));
        string s = levelInfoText.text;
        string[] numbers = s.Split (new char[] { ',' });
        int levelIndexInBuildIndex = int.Parse(numbers[0]);

        for (int i = 1; i < numbers.Length; i++) {
            var worldLevelCostList = new List<int>();
            // Costs come only from a MenuController with a matching world entry; otherwise the
            // list stays empty and every level costs 0.
            if (MenuController.Instance!=null && i <= MenuController.Instance.worlds.Count)
            {
                var worldLevelCost = MenuController.Instance.worlds[i-1].cost;
                int startRange = 0;
                // Expands cost tiers into one cost per level: each tier covers levels from the
                // previous tillLevel up to its own, so tiers (0 till 5) and (10 till 8) give
                // [0,0,0,0,0,10,10,10].
                for (int j=0;j<worldLevelCost.Length;j++)
                {
                    int cost = worldLevelCost[j].getCost();
                    for (int k=startRange;k<worldLevelCost[j].tillLevel;k++)
                    {
                        worldLevelCostList.Add(cost);    
                    }
                    startRange = worldLevelCost[j].tillLevel;
                }
            }

            for (int j = 0; j < int.Parse(numbers[i]); j++) {
                int levelCost = worldLevelCostList.Count==0?0:worldLevelCostList[j];
                collect.Add (levelIndexInBuildIndex++, new int[] {i, j+1, levelCost});
            }
        }

        return collect;
    }

    public static bool RandomChance(int percentage)
    {
        // Range with int arguments excludes 100, giving 0 to 99, so 0 never passes, 100 always
        // does, and 30 passes on 0 to 29.
        int number = UnityEngine.Random.Range(0, 100);

        return number < percentage;
    }

    /// <summary>
    /// Padded to two digits, and the first suffix is used only for exactly 1: 1 gives "01 Star", 0
    /// gives "00 Stars".
    /// </summary>
    public static string GetStarCount (int number, string ifZero=" Star", string ifNotZero = " Stars") {
        string ret = GetZeroPaddedNumber(number);
        ret += number == 1 ? ifZero : ifNotZero;
        return ret;
    }

    public static bool ApproximatelyEqual (float n1, float n2, float limit = 0.0005f) {
        return Mathf.Abs(n1-n2) < limit;
    }

    public static string GetZeroPaddedNumber (int number) {
        return number < 10 ? "0"+number : string.Empty + number;
    }

    /// <summary>
    /// Hours are dropped: 75.5 seconds gives "01:15:500" and 5.25 gives "05:250".
    /// </summary>
    public static string GetFormattedTime (float time, bool forceMinute = false) {
        TimeSpan t = TimeSpan.FromSeconds(time);
        if (t.Minutes > 0 || forceMinute)
            return string.Format("{0:D2}:{1:D2}:{2:D3}", t.Minutes, t.Seconds, t.Milliseconds);
        return string.Format("{0:D2}:{1:D3}", t.Seconds, t.Milliseconds);
    }

    /// <summary>
    /// timeTo is in ticks and compared with local time; 2 h 5 min left gives "02H 05Min".
    /// </summary>
    public static string GetRemainingTime (long timeTo, bool forceHour = false) {
        DateTime d1 = new DateTime(timeTo);
        TimeSpan t = d1 - System.DateTime.Now;

        if ((int)t.TotalHours > 0 || forceHour)
            return string.Format("{0:D2}H {1:D2}Min", (int)t.TotalHours, t.Minutes);
        return string.Format("{0:D2} Min", t.Minutes);
    }

    public static void PopTransform (Transform trans, float delay = 0f, float scale = 1.15f, float inTime = 0.25f, float outTime = 0.5f) {
        // SetUpdate(true) runs both tweens on unscaled time so the pop still plays while timeScale
        // is 0; it grows to scale, then settles back to 1.
        trans.DOScale(Vector3.one * scale, inTime).SetEase(Ease.OutBack).SetDelay(delay).SetUpdate(true)
            .OnComplete( () => {
                trans.DOScale(Vector3.one, outTime).SetEase(Ease.InOutBack).SetUpdate(true);
            });
    }

    public static void ShineMove (RectTransform shineRect, float xPos, float time = 2f, float delay = 0f) {
        // Starts the shine at -xPos, sweeps it to xPos and hides it again when done.
        shineRect.anchoredPosition = new Vector2(-xPos, 0);
        shineRect.gameObject.SetActive(true);
        shineRect.DOAnchorPosX(xPos, time).SetEase(Ease.InOutBack).SetUpdate(true).SetDelay(delay).OnComplete(() => {
            shineRect.gameObject.SetActive(false);
        });
    }

    public static string GetTranslationWithParams(string term, params string[] arr)
    {
        var translation = LocalizationManager.GetTranslation(term);
        for (int i=0;i<arr.Length;i++)
        {
            // Placeholders are positional: arr[0] replaces "{P0}", arr[1] replaces "{P1}".
            translation = translation.Replace("{P"+i+"}",arr[i]);
        }
        return translation;
    }

    public static string GetLanguageNameInNativeTerm(string languageCode)
    {
        if (languageCode.Equals("en"))
            return "English";

        if (languageCode.Equals("fr"))
            return "Français";

        if (languageCode.Equals("de"))
            return "Deutsch";

        if (languageCode.Equals("ru"))
            return "русский";

        if (languageCode.Equals("es"))
            return "Español";

        if (languageCode.Equals("pt-BR"))
            return "Português";

        if (languageCode.Equals("zh-CN"))
            return "简体中文";

        if (languageCode.Equals("ko"))
            return "한국어";

        if (languageCode.Equals("ja"))
            return "日本語";

        // Codes outside this list yield an empty name.
        return string.Empty;
    }

    public static string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each of the 16 hash bytes becomes two lowercase hex digits, so the result is already
            // 32 characters.
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }

    public static bool IsIphoneX()
    {
        if (Application.isEditor || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Only a 1125-pixel width, in the editor or on iOS, counts.
            if (Screen.width == 1125)
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsNarrowDisplay () {
        // Below 0.56 means narrower than about 9:16 in portrait.
        return IsIphoneX() || (float)Screen.width / (float)Screen.height < 0.56f;
    }

    public static bool IsBigTablet () {
        if (Application.isEditor)
            return false;

        float threshold = 5;

        if (SettingsWindow.GetQuality(2) == SettingsWindow.Quality.Low)
            threshold /= 2;

        // Width over dpi estimates screen width in inches; the 5-inch threshold drops to 2.5 at
        // Low quality.
        if (Screen.width/Screen.dpi > threshold)
            return true;
        return false; 
    }

    private IEnumerator delayedFunc (Action func, float delay) {
        // Realtime wait ignores timeScale, so delays still elapse while the game is paused.
        yield return new WaitForSecondsRealtime(delay);
        func();
    }

    public static void DelayedFunc (Action func, float delay) {
        Instance.StartCoroutine(Instance.delayedFunc(func, delay));
    }

}
