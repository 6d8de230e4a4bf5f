using UnityEngine;
using System.Collections.Generic;
using System;

namespace Melbevia.Localization
{
    public class Localization
    {
        private static Localization _instance;

        public static Localization Instance
        {
            get
            {
                // The first access runs the constructor, which loads every configured table.
                if (_instance == null)
                {
                    _instance = new Localization();
                }
                return _instance;
            }
        }

        #region Public properties

        /// <summary>
        /// Get the languages available to the current application.
        /// </summary>
        public List<string> AvailableLanguages { get; private set; }

        /// <summary>
        /// Get or set the default language
        /// </summary>
        public string DefaultLanguage { get; set; }

        /// <summary>
        /// Callback for when the localization changes. This will enable hot swapping of localization
        /// should we be furthering as a project.
        /// </summary>
        public event LocalizeDelegate LocalizationChanged;

        /// <summary>
        /// Gets the index of the default language
        /// </summary>
        public int DefaultLanguageIndex
        {
            get
            {
                for (var i = 0; i < AvailableLanguages.Count; ++i)
                {
                    if (AvailableLanguages[i] == DefaultLanguage)
                    {
                        // The index is searched on every read. If DefaultLanguage is missing, the
                        // last found index is returned, which is -1 before any match.
                        _defaultLanguageIndex = i;
                        break;
                    }
                }
                return _defaultLanguageIndex;
            }
        }

        /// <summary>
        /// This is valid only after a successful SelectLanguage. At index -1 the list indexer
        /// throws.
        /// </summary>
        public string CurrentLanguage => AvailableLanguages[_currentLanguageIndex];
        /// <summary>
        /// This is a copy, so callers may modify it without touching the mapping.
        /// </summary>
        public List<string> Keys => new List<string>(_textMappings.Keys);
        /// <summary>
        /// This is a live view of the font mapping's language codes, not a copy.
        /// </summary>
        public Dictionary<string, string>.KeyCollection LanguageListShort => _fontMappings.Keys;

        public Font Font
        {
            get
            {
                // The test language has no font row, and after an unknown language none is
                // selected, so both borrow the default language's font.
                if (_currentLanguageIndex == -1 || CurrentLanguage == TestLanguage) return _fontResources[_fontMappings[DefaultLanguage]];
                return _fontResources[_fontMappings[CurrentLanguage]];
            }
        }

        public Directionality Direction
        {
            // Only "ar-AE" is treated as right-to-left.
            get { return _currentLanguageIndex != -1 && CurrentLanguage == "ar-AE" ? Directionality.RightToLeft : Directionality.LeftToRight; }
        }

        #endregion

        private readonly Dictionary<string, Font> _fontResources = new Dictionary<string, Font>();
        private readonly Dictionary<string, string> _fontMappings = new Dictionary<string, string>();
        private readonly Dictionary<string, string[]> _textMappings = new Dictionary<string, string[]>();

        private int _currentLanguageIndex = -1;

        private readonly string _testLanguageString =
            "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore " +
            "et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut " +
            "aliquip ex ea commodo consequat. Duis aute irure dolor in reprehenderit in voluptate velit esse cillum " +
            "dolore eu fugiat nulla pariatur. Excepteur sint occaecat cupidatat non proident, sunt in culpa qui " +
            "officia deserunt mollit anim id est laborum.";

        public readonly string TestLanguage = "test";

        /// <summary>
        /// Number of Localization files in project
        /// </summary>
        private int _fileCount;

        /// <summary>
        /// Number of Text Localization Files in project
        /// </summary>
        private int _textLocalizationFileCount;

        /// <summary>
        /// Reference to our language configuration
        /// </summary>
        private LocalizationConfig _localizationConfig;

        /// <summary>
        /// Cached index of our default language
        /// </summary>
        private int _defaultLanguageIndex = -1;

        //===========================
        //Singleton implementation
        //==========================

        /// <summary>
        /// Private Constructor
        /// </summary>
        private Localization()
        {
            // Fonts must load before text files because the text files only fill
            // AvailableLanguages.
            _localizationConfig = Resources.Load<LocalizationConfig>("Localization/LocalizationConfig");

            LoadFontMappings(_localizationConfig.fontLocalizationFile);

            // Add resource files to our mappings
            foreach (var t in _localizationConfig.textLocalizationFiles)
            {
                LoadTextMappings(t);
            }

            // This needs at least one text file with a valid header, because only LoadTextCSV
            // creates AvailableLanguages. The test language goes last, so its index is one past
            // every row's last column.
            AvailableLanguages.Add(TestLanguage);
            DefaultLanguage = "en-US";

            SelectLanguage("en-US");
        }

        /// <summary>
        /// Load our font mapping file
        /// </summary>
        /// <param name="txt">Text asset to load in from</param>
        /// <returns>true if loaded successfully</returns>
        public bool LoadFontMappings(TextAsset txt)
        {
            if (txt != null)
            {
                if (LoadFontCSV(txt))
                {
                    return true;
                }
            }
            return false;
        }

        public bool LoadTextMappings(TextAsset txt)
        {
            if (txt != null)
            {
                if (LoadTextCSV(txt))
                {
                    return true;
                }
            }
            return false;
        }

        private bool LoadFontCSV(TextAsset asset)
        {
            LocalizationFileReader reader = new LocalizationFileReader(asset);

            var list = reader.ReadCSV();

            int size = list.Count;
            if (size < 2) //language short + A-Z localized
            {
                return false;
            }

            // Initialise our font mapping
            var cachedFontMapping = new string[size];
            // The first row holds language codes and the second holds font names. Both are matched
            // by column, so column i of each row belongs to the same language.
            list.CopyTo(cachedFontMapping);

            var fonts = reader.ReadCSV();

            // Build our font mapping dictionary and load our fonts
            for (var i = 0; i < size; i++)
            {
                try
                {
                    _fontMappings.Add(cachedFontMapping[i], fonts[i]);
                }
                catch (Exception)
                {
                    Debug.LogError(string.Format("Unable to add '{0}' to the text localization map. Found the double in {1}", list[i], asset.name));
                }

                // Cache our font resource
                if (!_fontResources.ContainsKey(fonts[i]))
                {
                    var font = Resources.Load<Font>("Fonts/"+fonts[i]);
                    _fontResources.Add(fonts[i], font);
                }
            }

            return true;
        }

        /// <summary>
        /// Load our localization file, pre-initialising our language configuration
        /// </summary>
        /// <param name="asset">CSV Text asset</param>
        /// <returns></returns>
        private bool LoadTextCSV(TextAsset asset)
        {
            LocalizationFileReader reader = new LocalizationFileReader(asset);

            var list = reader.ReadCSV();

            if (list.Count < 2) //At least one language + key column
            {
                return false;
            }
            // The header test ignores case, so "KEY" or "key" are both accepted.
            if (!string.Equals(list[0].ToLower(), "key"))
            {
                Debug.LogWarning("Invalid localization CSV file. The first value is expected to be 'Key', followed by language columns.\n" +
                                 "Instead found '" + list[0] + "'", asset);
                return false;
            }

            if (AvailableLanguages == null)
            {
                AvailableLanguages = new List<string>();
                // The first accepted text file fixes the language list and its order. Column 0 is
                // the key, so languages start at column 1.
                for (var i = 1; i < list.Count; ++i)
                {
                    AvailableLanguages.Add(list[i]);
                }
            }
            else if (AvailableLanguages.Count != list.Count - 1)
            {
                Debug.LogError(string.Format("Localization file {0} does not have the correct amount of languages, expected {1} but got {2}", asset.name, AvailableLanguages.Count, list.Count - 1));
                return false;
            }

            list = reader.ReadCSV();
            while (list != null)
            {
                // Column 0 is dropped, so str[i] belongs to AvailableLanguages[i]. A row holding
                // only a key gives an empty array, and Get then returns the key.
                var str = new string[list.Count - 1];
                for (var i = 0; i < str.Length; ++i)
                {
                    str[i] = list[i + 1];
                }
                try
                {
                    // On a duplicate key, the first file's row wins and the later one is logged.
                    _textMappings.Add(list[0], str);
                }
                catch (Exception)
                {
                    Debug.LogError(string.Format("Unable to add '{0}' to the Localization _textMapping. Found the double in {1}", list[0], asset.name));
                }

                list = reader.ReadCSV();
            }

            return true;
        }

        /// <summary>
        /// Set the language to use
        /// </summary>
        /// <param name="language">'en-US' etc</param>
        /// <returns>true if found and language set</returns>
        public bool SelectLanguage(string language)
        {
            // Starting at -1 means an unknown language leaves no stale index from the previous
            // selection.
            _currentLanguageIndex = -1; //Purposely set to agrivate that access to string is beign attempted.

            if (AvailableLanguages == null)
            {
                Debug.LogError("[Localization.Instance.SelectLanguage] No available languages. Has data been loaded?");
                return false;
            }

            for (var i = 0; i < AvailableLanguages.Count; ++i)
            {
                if (AvailableLanguages[i] == language)
                {
                    _currentLanguageIndex = i;
                    break;
                }
            }

            // Listeners are told in play mode only. They are notified even when the language was
            // not found.
            if (Application.isPlaying)
            {
                if (LocalizationChanged != null)
                {
                    LocalizationChanged();
                }
            }

            Debug.Log("Language set to '" + language + "'");

            return _currentLanguageIndex >= 0;
        }

        public void SelectPreviousLanguage()
        {
            // Index 0 wraps to the last entry. With 3 languages this steps 0 → 2 → 1 → 0.
            _currentLanguageIndex = _currentLanguageIndex == 0 ? AvailableLanguages.Count - 1 : --_currentLanguageIndex;

            if (Application.isPlaying)
            {
                if (LocalizationChanged != null)
                {
                    LocalizationChanged();
                }
            }

            Debug.Log("Language set to '" + CurrentLanguage + "'");
        }

        public void SelectNextLanguage()
        {
            _currentLanguageIndex++;
            // With 3 languages, index 2 becomes 3 and wraps to 0. The test language is part of the
            // cycle.
            _currentLanguageIndex = _currentLanguageIndex % AvailableLanguages.Count;

            if (Application.isPlaying)
            {
                if (LocalizationChanged != null)
                {
                    LocalizationChanged();
                }
            }

            Debug.Log("Language set to '" + CurrentLanguage + "'");
        }

        /// <summary>
        /// Given a key, get the current language string for that key.
        /// If not available, return the key. 
        /// </summary>
        /// <param name="key">Key in text mapping</param>
        /// <returns>Localized text or key, past into function</returns>
        public string Get(string key)
        {
            if (_currentLanguageIndex != -1 && CurrentLanguage == TestLanguage)
            {
                // Every key yields the same placeholder text, uppercased like real entries.
                return _testLanguageString.ToUpper();
            }

            string[] csvStrings;
            _textMappings.TryGetValue(key, out csvStrings);
            // A row's array has one entry per language column. The index check keeps the test
            // language and short rows from being indexed past their end.
            if (_currentLanguageIndex != -1 && csvStrings != null && csvStrings.Length > 0 && _currentLanguageIndex < csvStrings.Length)
            {
                // Attempt to grab current language first
                if (!string.IsNullOrEmpty(csvStrings[_currentLanguageIndex]))
                {
                    return csvStrings[_currentLanguageIndex].ToUpper();
                }
            }

            // Key-language pair not found, try and grab the string with our fallback language
            if (csvStrings != null && csvStrings.Length > 0 && DefaultLanguageIndex >= 0 && (DefaultLanguageIndex < csvStrings.Length) && !string.IsNullOrEmpty(csvStrings[DefaultLanguageIndex]))
            {
                Debug.LogWarning("Using default language fallback for key-language pair (" + key + ", " + (_currentLanguageIndex != -1 ? CurrentLanguage : "-") + ")");
                return csvStrings[DefaultLanguageIndex].ToUpper();
            }

            // Fallback in case we don't have any localization
            return key;
        }

        /// <summary>
        /// Given a key, get a list of all langage strings
        /// If not available, return null
        /// </summary>
        /// <param name="key">Key in text mapping</param>
        /// <returns>Localized text or null</returns>
        public string[] GetAll(string key)
        {
            string[] str;
            if (_textMappings.TryGetValue(key, out str))
            {
                // The stored array itself is returned, so changing it changes later lookups.
                return str;
            }
            return null;
        }

        /// <summary>
        /// Check to see if key exists in mapping.
        /// Useful for things like GUI boards
        /// </summary>
        /// <param name="key">Key to test</param>
        /// <returns></returns>
        public bool Exists(string key)
        {
            return _textMappings.ContainsKey(key);
        }
    }
}
