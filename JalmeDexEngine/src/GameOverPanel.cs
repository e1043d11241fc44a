/*
 * Hides the win and lose panels at start and makes a click on either one return to the login
 * scene, after flagging the scene config to skip the enter-game panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverPanel : MonoBehaviour
{
    GameObject losePanel;
    GameObject winPanel;

    void Start()
    {
        InitPanel();
        RegisterPanelClickEvent();
    }

    void InitPanel()
    {
        losePanel = transform.Find("losePanel").gameObject;
        winPanel = transform.Find("winPanel").gameObject;
        losePanel.SetActive(false);
        winPanel.SetActive(false);
    }

    void RegisterPanelClickEvent()
    {
        losePanel.transform.GetComponent<ActionListener>().RegisterClickEvent(OnGameOverPanelClick);
        winPanel.transform.GetComponent<ActionListener>().RegisterClickEvent(OnGameOverPanelClick);
    }

    void OnGameOverPanelClick()
    {
        StartCoroutine(SwitchToBattleScene());
    }

    /// <summary>
    /// The flag is set before loading begins, and the coroutine then yields each frame until the
    /// asynchronous load reports done.
    /// </summary>
    IEnumerator SwitchToBattleScene()
    {
        SceneLoadingConfig.Instance().skipEnterGamePanel = true;
        var asyncLoad = SceneManager.LoadSceneAsync("Assets/Res/Scene/WoWLogin/Login.unity");
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    void Update()
    {
        
    }
}
