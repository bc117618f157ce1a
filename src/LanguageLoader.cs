/*
 * Loads localized strings from one XML TextAsset. For the current Language, every string element
 * with a name attribute under /languages/<language> goes into a dictionary that GetString reads.
 * Update compares CurrentLanguage each frame; on a change it reloads and calls UpdateLabel on
 * every subscribed LanguageSetter. GetString needs Shared, set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Xml;

public class LanguageLoader : MonoBehaviour
{
    public static LanguageLoader Shared;

    public Language CurrentLanguage;
    public TextAsset StringFiles;
    public bool LanguageDetection;

    /// <summary>
    /// Language last loaded, compared with the public field in Update.
    /// </summary>
    private Language _currentLanguage;

    XmlDocument xmlFile = null;

    Dictionary<string, string> _strings = null;

    private List<LanguageSetter> _subscribers = new List<LanguageSetter>();

    private void Awake()
    {
        if (Shared != null)
        {
            Destroy(gameObject);
            return;
        }

        Shared = this;

        // With detection enabled, a Portuguese system language selects Portugues and any other language
        // selects English, overriding the inspector value.
        if (LanguageDetection)
        {
            if (Application.systemLanguage == SystemLanguage.Portuguese)
            {
                CurrentLanguage = Language.Portugues;
            }
            else
            {
                CurrentLanguage = Language.English;
            }
        }
        
        _currentLanguage = CurrentLanguage;        
        SetLanguage();       
    }

    private void Update()
    {
        if(_currentLanguage != CurrentLanguage)
        {
            _currentLanguage = CurrentLanguage;
            SetLanguage();
            UpdateSubscribers();
        }
    }

    private void SetLanguage()
    {
        // Rebuilt on each load; Dictionary.Add throws if a language repeats a name.
        _strings = new Dictionary<string, string>();

        xmlFile = new XmlDocument();
        // A null resolver keeps the parser from fetching external resources while loading.
        xmlFile.XmlResolver = null;
        xmlFile.LoadXml(StringFiles.text);
        // For Language.English the query is /languages/English/string[@name].
        XmlNodeList languageStrings = xmlFile.SelectNodes("/languages/" + CurrentLanguage.ToString() + "/string[@name]");
        
        foreach (XmlNode stringNode in languageStrings)
        {
            _strings.Add(stringNode.Attributes["name"].Value, stringNode.InnerText);
        }              
    }

    public static string GetString(string desiredString)
    {
        // A missing key returns STRING_NOT_FOUND instead of throwing.
        if (Shared._strings.ContainsKey(desiredString))
        {
            return Shared._strings[desiredString];
        }
        else
        {
            return "STRING_NOT_FOUND";
        }
    }

    /// <summary>
    /// Each call adds the setter again, so a setter subscribed twice is updated twice.
    /// </summary>
    public static void Subscribe(LanguageSetter setter)
    {
        if (Shared._subscribers == null)
        {
            Shared._subscribers = new List<LanguageSetter>();
        }

        Shared._subscribers.Add(setter);
    }

    private void UpdateSubscribers()
    {
        if (_subscribers != null)
        {
            for (int x = 0; x < _subscribers.Count; x++)
            {
                _subscribers[x].UpdateLabel();
            }
        }
    }
}
