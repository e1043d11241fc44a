/*
 * Keeps one lazily created shared instance carrying skipEnterGamePanel in a static field, so the
 * flag outlasts scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoadingConfig
{
    private static SceneLoadingConfig _instance;
	public bool skipEnterGamePanel;
    public static SceneLoadingConfig Instance()
    {
        if (_instance == null)
        {
            _instance = new SceneLoadingConfig();
        }
        return _instance;
    }

    private SceneLoadingConfig() { }
}
