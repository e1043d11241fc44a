/*
 * Shared test helpers: Start resets loader and loading-panel state, applies "field=value"
 * overrides to the battle prefab and loads a scene; the others find objects, list scene roots by
 * name and active flag, and read non-public instance fields. The static constructor hooks the log
 * once, so Errors gathers across tests until Start clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// Starts the host's scenes for a test and keeps the errors the engine logs.
static class Game
{
    public static readonly List<string> Errors = new List<string>();

    static Game()
    {
        Application.logMessageReceived += (message, stack, type) =>
        {
            if (type == LogType.Error || type == LogType.Exception) Errors.Add(message);
        };
    }

    public static void Start(int scene, params string[] sets)
    {
        Scenes.Register();
        Errors.Clear();
        JalmeDex.Loader.is_ready = false;
        SceneLoadingConfig.Instance().skipEnterGamePanel = false;
        // Overrides go onto the prefab before loading, so the ChessBox built from it sees them.
        foreach (string set in sets) Program.SetField(Scenes.ChessBoxPrefab, set);
        EngineHost.LoadScene(scene);
    }

    public static GameObject Child(string root, string path)
    {
        return GameObject.Find(root).transform.Find(path).gameObject;
    }

    public static List<GameObject> Roots(string name, bool active)
    {
        var found = new List<GameObject>();
        foreach (GameObject go in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            // Only root objects with this exact name and own active flag match.
            if (go.name == name && go.activeSelf == active) found.Add(go);
        }
        return found;
    }

    public static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
    }
}
