using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's save: progress, the current race, mission and difficulty. It is read from
/// save.txt (key=value lines) under persistentDataPath on first use, and again when that folder
/// changes; SaveToDisk writes it back.
/// </summary>
public class Player
{
    static Dictionary<string, string> save;
    static string loadedPath;

    static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "save.txt"); }
    }

    static Dictionary<string, string> Save()
    {
        if( save == null || loadedPath != SavePath )
        {
            loadedPath = SavePath;
            save = new Dictionary<string, string>();
            if( File.Exists(loadedPath) )
            {
                foreach( string line in File.ReadAllLines(loadedPath) )
                {
                    int separator = line.IndexOf('=');
                    if( separator > 0 )
                        save[line.Substring(0, separator)] = line.Substring(separator + 1);
                }
            }
        }
        return save;
    }

    static string Get(string key)
    {
        string value;
        return Save().TryGetValue(key, out value) ? value : string.Empty;
    }

    public static bool HaveGameSave()
    {
        return File.Exists(SavePath);
    }

    public static void SaveToDisk()
    {
        List<string> lines = new List<string>();
        foreach( KeyValuePair<string, string> pair in Save() )
            lines.Add(pair.Key + "=" + pair.Value);
        File.WriteAllLines(SavePath, lines);
    }

    /// <summary>
    /// Forgets the progress; with deleteFile the save file goes too.
    /// </summary>
    public static void ClearSave(bool deleteFile)
    {
        Save().Clear();
        if( deleteFile )
            File.Delete(SavePath);
    }

    public static bool IsTutorialFinished()
    {
        return Get("TutorialFinished") == "1";
    }

    public static bool IsFirstRaceMissionFinished(eRace race)
    {
        return Get("FirstMissionFinished_" + race) == "1";
    }

    public static void SetCurrentMission(string mission)
    {
        Save()["CurrentMission"] = mission;
    }

    public static string GetCurrentMission()
    {
        return Get("CurrentMission");
    }

    public static void SetCurrentRace(eRace race)
    {
        Save()["CurrentRace"] = race.ToString();
    }

    public static eRace GetCurrentRace()
    {
        eRace race;
        return Enum.TryParse(Get("CurrentRace"), out race) ? race : eRace.human;
    }

    /// <summary>
    /// -1 keeps the difficulty the player chose.
    /// </summary>
    public static void OverwriteDifficulty(int difficulty)
    {
        Save()["Difficulty"] = difficulty.ToString();
    }

    /// <summary>
    /// Keeps how the last multiplayer match ended.
    /// </summary>
    public static void BackFromMulti(eBackFromMulti result)
    {
        Save()["BackFromMulti"] = result.ToString();
    }

    public static string GetMapSceneName(eRace race)
    {
        return LoadingLevel.levelMapPrefix + race;
    }

    public static string GetBaseSceneName(eRace race)
    {
        return LoadingLevel.levelBasePrefix + race;
    }
}
