using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts in every language, read from the Translations table in Resources: tab
/// separated, a key column and one column per language, the first two rows giving each language's
/// code and own name. "\n" in a text stands for a new line. A missing text falls back to EN, then
/// to the key itself.
/// </summary>
public class Trl
{
    static Dictionary<string, string[]> texts;
    static LocalizationInfo[] languages;
    static string language = "EN";

    static void Load()
    {
        if( texts != null )
            return;
        texts = new Dictionary<string, string[]>();
        string[] rows = ((TextAsset)Resources.Load("Translations")).text.Replace("\r", string.Empty).Split('\n');
        string[] codes = rows[0].Split('\t');
        string[] names = rows[1].Split('\t');
        languages = new LocalizationInfo[codes.Length - 1];
        for( int i = 1; i < codes.Length; i++ )
            languages[i - 1] = new LocalizationInfo { languageCode = codes[i], name = names[i] };
        for( int r = 2; r < rows.Length; r++ )
        {
            string[] cells = rows[r].Replace("\\n", "\n").Split('\t');
            if( cells[0].Length > 0 )
                texts[cells[0]] = cells;
        }
    }

    public static LocalizationInfo[] GetLanguages()
    {
        Load();
        return languages;
    }

    static string Text(string key, string code)
    {
        Load();
        string[] cells;
        if( ! texts.TryGetValue(key, out cells) )
            return null;
        for( int i = 0; i < languages.Length; i++ )
            if( languages[i].languageCode == code && i + 1 < cells.Length && cells[i + 1].Length > 0 )
                return cells[i + 1];
        return null;
    }

    public static string Get(string key)
    {
        return Text(key, language) ?? Text(key, "EN") ?? key;
    }

    public static bool Has(string key)
    {
        Load();
        return texts.ContainsKey(key);
    }

    public static string GetFormat(string key, params string[] args)
    {
        return string.Format(Get(key), args);
    }

    public static void SetLanguage(string code)
    {
        language = code;
    }

    public static string GetLanguage()
    {
        return language;
    }
}
