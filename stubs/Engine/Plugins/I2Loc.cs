// Stand-in for I2 Localization (I2.Loc.LocalizationManager): terms from Resources/I2Languages.json when present; the
// chosen language kept on the phone as the plug-in keeps it (PlayerPrefs "I2 Language"), English until one is chosen.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();
        public static event OnLocalizeCallback OnLocalizeEvent;

        static Dictionary<string, Dictionary<string, string>> table;
        static bool loaded;

        public static string CurrentLanguage
        {
            get { return PlayerPrefs.GetString("I2 Language", "English"); }
            set
            {
                if (value == CurrentLanguage) return;
                PlayerPrefs.SetString("I2 Language", value);
                OnLocalizeEvent?.Invoke();
            }
        }

        static Dictionary<string, Dictionary<string, string>> Table
        {
            get
            {
                if (!loaded)
                {
                    loaded = true;
                    string path = Path.Combine(EngineLoop.ResourcesRoot, "I2Languages.json");
                    if (File.Exists(path))
                        table = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path));
                }
                return table;
            }
        }

        public static string GetTermTranslation(string Term)
        {
            string t;
            TryGetTermTranslation(Term, out t);
            return t;
        }

        // Without a terms file every term is its own translation.
        public static bool TryGetTermTranslation(string Term, out string Translation)
        {
            Translation = Term;
            if (Table == null) return true;
            Dictionary<string, string> terms;
            string text;
            if (Term != null && Table.TryGetValue(CurrentLanguage, out terms) && terms.TryGetValue(Term, out text))
            {
                Translation = text;
                return true;
            }
            return false;
        }
    }
}
