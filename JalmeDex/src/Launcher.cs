/*
 * Bootstraps the client by creating the persistent MainModule object and attaching the Loader that
 * JalmeDex load requests run on.
 */
using System.Collections;
using UnityEngine;
using JalmeDex;

public class Launcher : MonoBehaviour
{
    void Awake ()
    {
        JalmeDexLog.log ("[Launcher]Awake: {0}", Time.realtimeSinceStartup);
        StartCoroutine (initialize());
    }

    IEnumerator initialize ()
    {
        // A prefab named "MainModule" must exist in a Resources folder.
        GameObject go = Instantiate<GameObject>(Resources.Load<GameObject>("MainModule"), null, true);
        // Instantiate appends "(Clone)" to the name, and this restores the plain name.
        go.name = "MainModule";
        // Keeps the object, and with it the Loader and its coroutines, alive across scene loads,
        // including those started by SceneRequest.
        DontDestroyOnLoad(go);

        // Adding the component to an active object runs Loader.Awake at once, which sets
        // Loader.loader and is_ready.
        go.AddComponent<JalmeDex.Loader>();
        yield break;
    }
}
