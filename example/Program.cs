// The host's part: it starts the game at a level, runs frames and takes the player's input lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Starts at the level named by the first argument (mainmenu by default), with --multiplayer in a
/// match that the lobby has set up, and reads lines from
/// standard input: "Object Message [arg]" sends a message to the named object, "Type.Member
/// [args]" calls a static method or sets a static field, "wait N" runs N seconds. After each line
/// a second of frames runs, then the level and every text shown are printed.
/// </summary>
public static class Program
{
    static string shownLevel;

    public static void Main(string[] args)
    {
        Scenes.Register();
        if (args.Contains("--multiplayer"))
            Scenes.CreateMultiplayerGame();
        Application.LoadLevel(args.FirstOrDefault(a => !a.StartsWith("--")) ?? LoadingLevel.levelMainMenu);
        Run(1);
        string line;
        while (!UnityHost.quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                Do(Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray());
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
            }
            Run(1);
        }
    }

    static void Do(string[] words)
    {
        if (words.Length == 0)
            return;
        if (words[0] == "wait")
        {
            Run(float.Parse(words[1], CultureInfo.InvariantCulture), false);
            return;
        }
        GameObject target = GameObject.Find(words[0]);
        if (target || !words[0].Contains('.'))
        {
            if (!target)
                throw new ArgumentException("no object " + words[0]);
            if (words.Length > 2)
                target.SendMessage(words[1], int.TryParse(words[2], out int number) ? number : (object)words[2]);
            else
                target.SendMessage(words[1]);
            return;
        }
        string typeName = words[0].Substring(0, words[0].LastIndexOf('.')), member = words[0].Substring(typeName.Length + 1);
        Type type = typeof(LoadingLevel).Assembly.GetType(typeName) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + typeName)
            ?? throw new ArgumentException("no type " + typeName);
        FieldInfo field = type.GetField(member, BindingFlags.Public | BindingFlags.Static);
        if (field != null)
        {
            field.SetValue(null, Parse(words[1], field.FieldType));
            return;
        }
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
            .First(m => m.Name == member && m.GetParameters().Length == words.Length - 1);
        method.Invoke(null, method.GetParameters().Select((p, i) => Parse(words[i + 1], p.ParameterType)).ToArray());
    }

    static object Parse(string text, Type type) =>
        type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

    /// <summary>Runs frames for the given seconds, telling each level change, then prints what is shown.</summary>
    static void Run(float seconds, bool print = true)
    {
        for (float t = 0; t < seconds && !UnityHost.quit; t += UnityHost.frameTime)
        {
            UnityHost.Frame();
            if (Application.loadedLevelName != shownLevel)
                Console.WriteLine("load " + (shownLevel = Application.loadedLevelName));
        }
        if (!print)
            return;
        Console.WriteLine("level " + Application.loadedLevelName);
        foreach (TextMesh text in Resources.FindObjectsOfTypeAll(typeof(TextMesh)))
            if (text.gameObject.activeInHierarchy && text.renderer.enabled && text.text.Length > 0)
                Console.WriteLine("  " + text.name + ": " + text.text.Replace("\n", "\n    "));
    }
}
