using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's settings from the config server. One instance lives across scene loads; on start it
/// downloads config.txt (key=value lines) from serverUrl, and the static getters answer from it.
/// It also knows the build's version and notices when the player picks a language other than the
/// one the menu was built in.
/// </summary>
[System.Serializable]
public class GameConfig : MonoBehaviour
{
    [NonSerialized]
    public static GameConfig instance;

    public string serverUrl;

    const string applicationVersion = "1.0";

    List<string> keys = new List<string>();
    List<string> values = new List<string>();
    bool downloadFinished;
    bool downloadSucceeded;
    string menuLanguage;
    bool newLanguageInfo;

    public void Awake()
    {
        if( instance )
            Destroy(gameObject);
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void OnDestroy()
    {
        if( instance == this )
            instance = null;
    }

    public IEnumerator Start()
    {
        menuLanguage = Trl.GetLanguage();
        WWW www = new WWW(serverUrl + "/config.txt");
        yield return www;

        downloadSucceeded = string.IsNullOrEmpty(www.error);
        if( downloadSucceeded )
        {
            foreach( string line in www.text.Replace("\r", string.Empty).Split('\n') )
            {
                int separator = line.IndexOf('=');
                if( separator <= 0 )
                    continue;
                keys.Add(line.Substring(0, separator));
                values.Add(line.Substring(separator + 1));
            }
        }
        else
            Debug.Log("Config download failed: " + www.error);
        www.Dispose();
        downloadFinished = true;
    }

    public static bool IsConfigDownloadAttemptFinished()
    {
        return instance && instance.downloadFinished;
    }

    public static bool IsCurrentConfigDownloadConnectionSucceeded()
    {
        return IsConfigDownloadAttemptFinished() && instance.downloadSucceeded;
    }

    /// <summary>
    /// An empty string when the key is missing.
    /// </summary>
    public static string GetConfigValue(string key)
    {
        int i = instance ? instance.keys.IndexOf(key) : -1;
        return i < 0 ? string.Empty : instance.values[i];
    }

    /// <summary>
    /// The keys and values in the file's order.
    /// </summary>
    public static TwoStringArrays GetConfigKeysAndValuesStartingWith(string prefix)
    {
        List<string> foundKeys = new List<string>();
        List<string> foundValues = new List<string>();
        for( int i = 0; instance && i < instance.keys.Count; i++ )
        {
            if( instance.keys[i].StartsWith(prefix, StringComparison.Ordinal) )
            {
                foundKeys.Add(instance.keys[i]);
                foundValues.Add(instance.values[i]);
            }
        }
        return new TwoStringArrays { array1 = foundKeys.ToArray(), array2 = foundValues.ToArray() };
    }

    public static string GetApplicationVersion()
    {
        return applicationVersion;
    }

    /// <summary>
    /// The config's NewestVersion when it is above the build's version, else an empty string.
    /// </summary>
    public static string GetNewerApplicationVersionAvailable()
    {
        string newest = GetConfigValue("NewestVersion");
        Version version;
        if( Version.TryParse(newest, out version) && version > Version.Parse(applicationVersion) )
            return newest;
        return string.Empty;
    }

    public static LocalizationInfo[] GetLocalizationsInfo()
    {
        return Trl.GetLanguages();
    }

    public void CheckUpdateChangedLanguage(string languageCode)
    {
        newLanguageInfo = languageCode != menuLanguage;
    }

    public static bool HaveNewLanguageInfo()
    {
        return instance && instance.newLanguageInfo;
    }

    public static string GetNewLanguageInfoMessage()
    {
        return Trl.Get("tNewLanguageInfo");
    }

    /// <summary>
    /// Reloads the main menu, so the texts it builds on start come up in the new language.
    /// </summary>
    public void OnApplyNewLanguageChange()
    {
        newLanguageInfo = false;
        menuLanguage = Trl.GetLanguage();
        LoadingLevel.LoadLevel(LoadingLevel.levelMainMenu, false);
    }
}
