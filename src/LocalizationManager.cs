/*
 * Lazily created singleton that loads a JSON string table keyed first by language code and then by
 * string name. Lookups use the language stored in PlayerGameState, and the first creation fills
 * that preference from the system language if it is empty. Get returns the requested name itself
 * when the table, the language or the key is missing.
 */
using LitJson;
using UnityEngine;

public class LocalizationManager
{
    private static LocalizationManager instance = null;

    private JsonData parsedJson;

    /// <summary>
    /// Runs once, on the first read of Instance.
    /// </summary>
    private LocalizationManager()
    {
        parsedJson = new JSONParser("data/strings").parsedJson;

        // Initialize the language preference
        if (string.IsNullOrEmpty(LanguagePreference))
        {
            LanguagePreference = GetLanguagePreferenceFromSystemLanguage();
        }
    }

    public static LocalizationManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LocalizationManager();
            }

            return instance;
        }
    }

    // Language as defined in two character ISO 639-1-standard
    public static string LanguagePreference
    {
        get
        {
            // Stored in PlayerGameState rather than in this object, so every call to Get reads the
            // current preference and a change takes effect on the next lookup.
            return PlayerGameState.LanguagePreference;
        }
        set
        {
            PlayerGameState.LanguagePreference = value;
        }
    }

    public string Get(string name)
    {
        // Example: Get("title") with preference "fr" and no "fr" section returns "title".
        if (parsedJson == null || !parsedJson.Keys.Contains(LanguagePreference) || !parsedJson[LanguagePreference].Keys.Contains(name))
        {
            return name;
        }

        return parsedJson[LanguagePreference][name].ToString();
    }

    // Parse Unity's SystemLanguage enum and return corresponding ISO 639-1 standard language code.
    private string GetLanguagePreferenceFromSystemLanguage()
    {
        // Both Chinese entries map to "zh"; any language not listed here, including English and
        // ChineseTraditional, falls through to "en".
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese:
                return "zh";
            case SystemLanguage.ChineseSimplified:
                return "zh";
            case SystemLanguage.French:
                return "fr";
            case SystemLanguage.German:
                return "de";
            case SystemLanguage.Indonesian:
                return "id";
            case SystemLanguage.Italian:
                return "it";
            case SystemLanguage.Japanese:
                return "ja";
            case SystemLanguage.Korean:
                return "ko";
            case SystemLanguage.Portuguese:
                return "pt";
            case SystemLanguage.Russian:
                return "ru";
            case SystemLanguage.Spanish:
                return "es";
            case SystemLanguage.Turkish:
                return "tr";
        }

        return "en";
    }
}
