/*
 * Reloads the active scene by its build index when reloadKey (R by default) is pressed.
 */
using UnityEngine.SceneManagement;
using UnityEngine;


public class ReloadSceneOnKeyDown : MonoBehaviour
{
    public KeyCode reloadKey = KeyCode.R;

    void Update()
    {
        if (Input.GetKeyDown(reloadKey))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }
}
