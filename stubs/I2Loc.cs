// Stand-in for I2 Localization (I2.Loc): terms read once from the game's Resources/I2Languages.txt (a tab-separated
// table: term, then one column per language), the current language chosen by name and kept in PlayerPrefs, and the
// Localize component that translates its Term, lets the scene's modify callback edit the result, and shows it.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        // PlayerPrefs key that keeps the chosen language across runs.
        public const string LanguagePrefsKey = "I2 Language";
        public const string DefaultLanguage = "English";
        const string TermsResource = "I2Languages";

        static List<string> languageNames;
        static List<string> languageCodes;
        static Dictionary<string, string[]> terms;
        static string currentLanguage;

        // The current language by name ("English", "German", ... as in the terms file's first line).
        public static string CurrentLanguage
        {
            get
            {
                if (currentLanguage == null)
                {
                    EnsureLoaded();
                    string saved = PlayerPrefs.GetString(LanguagePrefsKey, string.Empty);
                    int index = FindLanguage(saved);
                    currentLanguage = index >= 0 ? languageNames[index] : DefaultLanguage;
                }
                return currentLanguage;
            }
            set
            {
                EnsureLoaded();
                int index = FindLanguage(value);
                if (index < 0)
                {
                    Debug.LogWarning("I2 Localization: no language named '" + value + "'");
                    return;
                }
                currentLanguage = languageNames[index];
                PlayerPrefs.SetString(LanguagePrefsKey, currentLanguage);
                PlayerPrefs.Save();
                LocalizeAll();
            }
        }

        // The current language's code ("en", "de", ..., "pt-BR", "zh-CN").
        public static string CurrentLanguageCode
        {
            get
            {
                int index = FindLanguage(CurrentLanguage);
                if (index < 0 || index >= languageCodes.Count)
                {
                    return string.Empty;
                }
                return languageCodes[index];
            }
        }

        // The term in the current language; falls back to English, then to the term itself.
        public static string GetTranslation(string Term)
        {
            if (string.IsNullOrEmpty(Term))
            {
                return Term;
            }
            EnsureLoaded();
            string[] row;
            if (!terms.TryGetValue(Term, out row))
            {
                return Term;
            }
            int index = FindLanguage(CurrentLanguage);
            if (index >= 0 && index < row.Length && !string.IsNullOrEmpty(row[index]))
            {
                return row[index];
            }
            int english = FindLanguage(DefaultLanguage);
            if (english >= 0 && english < row.Length && !string.IsNullOrEmpty(row[english]))
            {
                return row[english];
            }
            return Term;
        }

        // Re-localizes every enabled Localize component on an active object; the others localize when enabled.
        static void LocalizeAll()
        {
            foreach (Localize localize in Engine.AllObjects<Localize>())
            {
                localize.OnLocalize();
            }
        }

        static int FindLanguage(string nameOrCode)
        {
            if (string.IsNullOrEmpty(nameOrCode))
            {
                return -1;
            }
            EnsureLoaded();
            for (int i = 0; i < languageNames.Count; i++)
            {
                if (string.Equals(languageNames[i], nameOrCode, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            for (int i = 0; i < languageCodes.Count; i++)
            {
                if (string.Equals(languageCodes[i], nameOrCode, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        static void EnsureLoaded()
        {
            if (terms != null)
            {
                return;
            }
            languageNames = new List<string>();
            languageCodes = new List<string>();
            terms = new Dictionary<string, string[]>();

            string source = ReadTermsFile();
            if (source == null)
            {
                Debug.LogWarning("I2 Localization: " + TermsResource + ".txt not found; terms show as written");
                languageNames.Add(DefaultLanguage);
                languageCodes.Add("en");
                return;
            }

            string[] lines = source.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            bool headerRead = false;
            bool codesChecked = false;
            foreach (string line in lines)
            {
                if (line.Length == 0)
                {
                    continue;
                }
                string[] cells = line.Split('\t');
                if (!headerRead)
                {
                    // "Term <tab> English <tab> German ..."
                    for (int i = 1; i < cells.Length; i++)
                    {
                        languageNames.Add(cells[i].Trim());
                    }
                    headerRead = true;
                    continue;
                }
                if (!codesChecked)
                {
                    codesChecked = true;
                    // Optional second header line: "Code <tab> en <tab> de ..."
                    string first = cells[0].Trim();
                    if (first.Length == 0 || string.Equals(first, "Code", StringComparison.OrdinalIgnoreCase))
                    {
                        for (int i = 1; i < cells.Length; i++)
                        {
                            languageCodes.Add(cells[i].Trim());
                        }
                        continue;
                    }
                }
                string term = cells[0].Trim();
                if (term.Length == 0)
                {
                    continue;
                }
                string[] row = new string[languageNames.Count];
                for (int i = 0; i < row.Length && i + 1 < cells.Length; i++)
                {
                    row[i] = cells[i + 1].Replace("\\n", "\n");
                }
                terms[term] = row;
            }
        }

        static string ReadTermsFile()
        {
            TextAsset asset = Resources.Load(TermsResource, typeof(TextAsset)) as TextAsset;
            return asset != null ? asset.text : null;
        }
    }

    // Localizes the text on its object: Term's translation goes to the static MainTranslation, the modify callback
    // (LocalizeCallBack) may change it, then it is written to the object's TextMeshProUGUI.
    public class Localize : MonoBehaviour
    {
        [SerializeField] string mTerm = string.Empty;

        // The translation being applied; the modify callback reads and may replace it.
        public static string MainTranslation;

        // The modify callback (for example FreeStars.OnModifyLocalization), called after MainTranslation is set.
        public UnityEvent LocalizeCallBack = new UnityEvent();

        public string Term
        {
            get { return mTerm; }
            set { mTerm = value; }
        }

        void OnEnable()
        {
            OnLocalize();
        }

        // Without Force, a disabled component or an object not active in the hierarchy is left alone
        // (it localizes when enabled); with Force it always localizes.
        public void OnLocalize(bool Force = false)
        {
            if (!Force && (!enabled || !gameObject.activeInHierarchy))
            {
                return;
            }
            TextMeshProUGUI label = GetComponent<TextMeshProUGUI>();
            string term = mTerm;
            if (string.IsNullOrEmpty(term) && label != null)
            {
                // No term set: the label's own text is the term.
                term = label.text;
            }
            if (string.IsNullOrEmpty(term))
            {
                return;
            }
            MainTranslation = LocalizationManager.GetTranslation(term);
            if (LocalizeCallBack != null)
            {
                LocalizeCallBack.Invoke();
            }
            if (label != null)
            {
                label.text = MainTranslation;
            }
        }
    }
}
