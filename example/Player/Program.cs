// The host: does what the Unity player does for these scripts. It registers the scenes and
// prefabs, loads the start scene, runs frames, feeds timed input, prints the engine's log and,
// on request, the hierarchy, and destroys everything at the end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const string Usage = "usage: Player [--scene N] [--seconds S] [--set field=value]... [--at T click NAME | --at T key KEY | --at T print]...";

    /// <summary>
    /// Parses options, registers scenes and prefabs, applies --set to the ChessBox prefab, loads
    /// the scene and steps frames until Time.time reaches the requested seconds, running each timed
    /// action before the first frame at or after its time. Returns 2 on bad arguments, else 0.
    /// </summary>
    public static int Main(string[] args)
    {
        int scene = 0;
        float seconds = 10f;
        var sets = new List<string>();
        var actions = new List<(float time, string kind, string arg)>();
        try
        {
            for (int i = 0; i < args.Length; ++i)
            {
                switch (args[i])
                {
                    case "--scene": scene = int.Parse(args[++i]); break;
                    case "--seconds": seconds = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    case "--set": sets.Add(args[++i]); break;
                    case "--at":
                        float at = float.Parse(args[++i], CultureInfo.InvariantCulture);
                        string kind = args[++i];
                        // print takes no argument; click and key consume one more.
                        actions.Add((at, kind, kind == "print" ? null : args[++i]));
                        break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            // An option missing its value reads past args and lands here too, so the run stops
            // with the usage and exit code 2.
            Console.Error.WriteLine(e.Message);
            Console.Error.WriteLine(Usage);
            return 2;
        }

        Scenes.Register();
        // Assignments go to the prefab before any scene is loaded.
        foreach (string set in sets) SetField(Scenes.ChessBoxPrefab, set);
        actions.Sort((a, b) => a.time.CompareTo(b.time));
        EngineHost.LoadScene(scene);
        int next = 0;
        // The 1e-4 tolerances absorb float error in Time.time: an action at --at 2 runs once time
        // is 1.9999 or later, and no extra frame runs when time is a hair under seconds.
        while (Time.time < seconds - 1e-4f)
        {
            for (; next < actions.Count && actions[next].time <= Time.time + 1e-4f; ++next) Perform(actions[next].kind, actions[next].arg);
            EngineHost.Step();
        }
        // Actions timed at or after the end still run, after the last frame.
        for (; next < actions.Count; ++next) Perform(actions[next].kind, actions[next].arg);
        Console.WriteLine("[Player] scene " + SceneManager.GetActiveScene().path + " after " + Time.time.ToString("F2", CultureInfo.InvariantCulture) + " s");
        EngineHost.Quit();
        return 0;
    }

    static void Perform(string kind, string arg)
    {
        switch (kind)
        {
            case "click":
                if (!EngineHost.Click(arg)) Console.WriteLine("[Player] no active object named " + arg);
                break;
            // Key names match KeyCode case-insensitively; an unknown name throws, as this is
            // outside Main's argument try block.
            case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
            case "print": PrintHierarchy(); break;
            default: Console.WriteLine("[Player] unknown action " + kind); break;
        }
    }

    public static void PrintHierarchy()
    {
        Console.WriteLine("[Player] hierarchy at " + Time.time.ToString("F2", CultureInfo.InvariantCulture) + " s");
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects()) Print(root.transform, "");
    }

    static void Print(Transform t, string parentPath)
    {
        // Inactive objects and all their children are left out.
        if (!t.gameObject.activeSelf) return;
        // Paths start with a slash, e.g. /Canvas/upHealthBar, followed by world position and any
        // text or fill amount.
        string path = parentPath + "/" + t.name;
        Vector3 p = t.position;
        string line = string.Format(CultureInfo.InvariantCulture, "  {0} ({1:F1}, {2:F1}, {3:F1})", path, p.x, p.y, p.z);
        TMP_Text text = t.GetComponent<TMP_Text>();
        if (text != null) line += " text=\"" + text.text + "\"";
        Image image = t.GetComponent<Image>();
        if (image != null) line += string.Format(CultureInfo.InvariantCulture, " fill={0:F2}", image.fillAmount);
        Console.WriteLine(line);
        foreach (Transform child in t) Print(child, path);
    }

    // Sets a field of the prefab's component as the inspector would: a dotted path, list indices
    // as numbers, values parsed to the field's type (bool, number, enum, string).
    public static void SetField(object target, string assignment)
    {
        // Example: for a.b.1=5, a and b are walked as fields or list indices, then element 1 of
        // list b is set to 5 converted to its element type; if b is not a list, 1 must name a
        // field.
        int eq = assignment.IndexOf('=');
        if (eq < 0) throw new ArgumentException("--set needs field=value: " + assignment);
        string[] parts = assignment.Substring(0, eq).Split('.');
        string value = assignment.Substring(eq + 1);
        object obj = target;
        for (int i = 0; i < parts.Length - 1; ++i) obj = Member(obj, parts[i]).GetValue(obj, parts[i]);
        string last = parts[parts.Length - 1];
        if (obj is IList list && int.TryParse(last, out int index))
        {
            // Arrays give their element type; other lists are read as generic with the element as
            // first type argument.
            Type element = list.GetType().IsArray ? list.GetType().GetElementType() : list.GetType().GetGenericArguments()[0];
            list[index] = Parse(value, element);
            return;
        }
        FieldInfo field = (FieldInfo)Member(obj, last).member;
        field.SetValue(obj, Parse(value, field.FieldType));
    }

    static (MemberInfo member, Func<object, string, object> GetValue) Member(object obj, string name)
    {
        // A numeric part on a list indexes it and returns no MemberInfo, so SetField takes this
        // path only for intermediate parts.
        if (obj is IList list && int.TryParse(name, out int index)) return (null, (o, n) => list[index]);
        // Finds public and private instance fields by exact name; properties are not found.
        FieldInfo field = obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (field == null) throw new ArgumentException("no field " + name + " on " + obj.GetType().Name);
        return (field, (o, n) => field.GetValue(o));
    }

    static object Parse(string value, Type type)
    {
        // Enum names are case-insensitive; other values go through Convert.ChangeType with the
        // invariant culture, so decimals use a dot.
        if (type.IsEnum) return Enum.Parse(type, value, true);
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
