/*
 * Loads one language's strings from a JSON text resource into a static dictionary, looks up
 * display strings by key, and maps language display names to backend names and culture codes.
 * GetText and GetAvailableLanguages load lazily on first use. The load reads the saved language
 * from PlayerPrefs, falling back to "English" when none is saved. It lists the JSON object's
 * top-level keys as the available languages and copies the chosen language's key/value pairs into
 * translationDictionary. UpdateLanguage posts the new language, saves its key, and its callback
 * reloads the dictionary and the active scene.
 */
using UnityEngine;
using System.Collections.Generic; //Dictionary
using System.Linq;
using SimpleJSON;
using UnityEngine.SceneManagement;

public class Translation : MonoBehaviour {
    //GLOBAL! loaded language dictionary
    public static Dictionary<string, string> translationDictionary;
    public static List<string> availableLanguages;

    //Retrieve a string given a key
    public static string GetText (string key) {
        // Fallback for a missing key, e.g. GetText("title") with no "title" entry returns
        // "###title###".
        string text = "###" + key + "###";

        //Load translations if not already stored
        if(translationDictionary == null) {
            // One load serves every later call; only UpdateLanguageCallback reloads afterwards.
            LoadTranslationsFromFile();
        }

        // With saved key "ZULU", a found value equal to "ZZZZ" is returned as is and any other
        // found value becomes "Z..Z"; a missing key still gives the ### form.
        if (GetSavedLanguage() == "ZULU") {
            if (translationDictionary.ContainsKey(key)) {
                text = translationDictionary[key];

                if (text.Equals("ZZZZ")) {
                    //do nothing

                } else {
                    text = "Z..Z";
                }

            } else {
                Util.DebugLog("###Translation.GetText(), no translation for: " + key);
            }
        } else {
            if (translationDictionary.ContainsKey(key)) {
                text = translationDictionary[key];
            } else {
                Util.DebugLog("###Translation.GetText(), no translation for: " + key);
            }
        }
        return text;
    }

    //Get saved language (multiple places so make into method)
    private static string GetSavedLanguage () {
        // PlayerPrefs.GetString returns an empty string when the key is absent, which is why
        // LoadTranslationsFromFile seeds the key before reading.
        string language = PlayerPrefs.GetString("ASDFLKJASFD2321-O3000zk");
        return language;
    }

    //Load translations
    private static void LoadTranslationsFromFile () {
        //If no key found, set to english
        if(!PlayerPrefs.HasKey("ASDFLKJASFD2321-O3000zk")) {
            // First run: the key is seeded so later reads and UpdateLanguage agree on a value.
            PlayerPrefs.SetString("ASDFLKJASFD2321-O3000zk", "English");
        }

        //Get saved language
        string language = GetSavedLanguage();

        TextAsset txtData = Resources.Load ("sma-translations") as TextAsset;
        var textData = txtData.ToString ();
        // The resource is one JSON object whose top-level keys are languages, each holding a
        // key-to-string object.
        JSONNode json = SimpleJSON.JSON.Parse(textData);
        var obj = json.AsObject;

        //Get the keys of the JSON object (the languages available)
        availableLanguages = new List<string>();
        // Language names come straight from the JSON's top-level keys, so adding a language object
        // to the resource adds it to this list.
        foreach (string langKey in obj.keys) {
            availableLanguages.Add(langKey);
            Util.DebugLog(langKey);
        }

        //set language to available language or english if invalid code
        string languageSelection = availableLanguages.Contains(language) ? language : "English";

        //Select the JSON depending on the translation set
        JSONClass chosenlanguageObj = (JSONClass)json.AsObject[languageSelection];

        //Once JSON object has been grabbed into dictionary, no need to parse for every request
        translationDictionary = new Dictionary<string, string>();
        foreach (string key in chosenlanguageObj.keys) {
            // The cast takes the node's string value for each translation key.
            translationDictionary.Add(key, (string)chosenlanguageObj[key]);
        }
    }

    //Grab language code to send to backend
    public static string GetLanguageCodeForBackEnd (string languageCode) {
        // Keys are display names; "English" and any unknown name fall to the default and return
        // "English".
        switch (languageCode) {
            case "Español":
                return "Spanish";
            case "Français":
                return "French";
            case "Deutsch":
                return "German";
            case "Italiano":
                return "Italian";
            case "Nederlands":
                return "Dutch";
            case "Português":
                return "Portuguese";
            case "Türkçe":
                return "Turkish";
            case "Русский":
                return "Russian";
            case "日本語":
                return "Japanese";
            case "한국어":
                return "Korean";
            case "中文 (简体)":
                return "ChineseSimplified";
            case "中文 (繁體)":
                return "ChineseTraditional";
            case "Zulu":
                return "Zulu";
            case "Polski":
                return "Polish";
            default:
                return "English";
        }
    }

    /// <summary>
    /// Same display names as the backend mapping, giving culture codes; unknown names return
    /// "en-US".
    /// </summary>
    public static string GetLanguageISOCultureCode (string languageCode) {
        switch (languageCode) {
            case "English":
                return "en-US";
            case "Español":
                return "es-ES";
            case "Français":
                return "fr-FR";
            case "Deutsch":
                return "de-DE";
            case "Italiano":
                return "it-IT";
            case "Nederlands":
                return "nl-NL";
            case "Português":
                return "pt-PT";
            case "Türkçe":
                return "tr-TR";
            case "Русский":
                return "ru-RU";
            case "日本語":
                return "ja-JP";
            case "한국어":
                return "ko-KR";
            case "中文 (简体)":
                return "zh-CN";
            case "中文 (繁體)":
                return "zh-TW";
            case "Zulu":
                return "zu-ZA";
            case "Polski":
                    return "pl-PL";
            default:
                return "en-US";
        }
    }

    /// <summary>
    /// newLanguage is what the server receives, while languageKey is what gets saved locally and
    /// later selects the JSON object.
    /// </summary>
    public void UpdateLanguage (string newLanguage, string languageKey) {
        Util.DebugLog("###UpdateLanguage, language param = " + newLanguage);
        // The saved key "ZULU" overrides the requested name so the server receives "Zulu".
        if (languageKey == "ZULU") {
            newLanguage = "Zulu";
        }
        // Each call adds a fresh AjaxRequest component to this GameObject to carry the post.
        AjaxRequest ajaxManager = gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> postParameters = new Dictionary<string, string>();
        postParameters.Add("postaction", "updatelang");
        postParameters.Add("lang", newLanguage);
        ajaxManager.Post( postParameters, UpdateLanguageCallback );
        // Saved right after the post is started, so by the time the callback runs, the reload
        // picks the new language.
        PlayerPrefs.SetString("ASDFLKJASFD2321-O3000zk", languageKey);
    }

    /// <summary>
    /// The response text is only logged; the reload happens whatever the server answered.
    /// </summary>
    private void UpdateLanguageCallback (WWW response) {
        Util.DebugLog("UpdateLanguageCallback, response.text = " + response.text);
        LoadTranslationsFromFile (); //reset the dictionary, as new language has been received
        GameObject gameManager = GameObject.Find("GameManager");
        // The GameManager object is destroyed before the scene reloads, so the reloaded scene does
        // not start alongside the existing one.
        Destroy (gameManager);
        // Reloading the current scene rebuilds its UI with the freshly loaded strings.
        SceneManager.LoadScene(SceneManager.GetActiveScene ().name);
    }

    /// <summary>
    /// Same lazy load as GetText, so the list is ready even if no text has been requested yet.
    /// </summary>
    public static List<string> GetAvailableLanguages () {
        if(availableLanguages == null) {
            LoadTranslationsFromFile();
        }
        return availableLanguages;
    }
}
