/*
 * Runs the title panel. Start finds the Title, Loading, EnterGame, Background and StartBattle
 * children by name and registers their click handlers through each button's ActionListener. If
 * SceneLoadingConfig asks to skip it, the intro is hidden. InitPanel must run first because both
 * later steps use the fields it fills. Enter game briefly shows the loading text before hiding the
 * panel. Start battle shows the loading screen and then loads the battle scene asynchronously.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class LoginPanel : MonoBehaviour
{
    //加载过程中的文本
    GameObject titleText;
    //加载文字
    GameObject loadingText;
    //进入游戏
    GameObject enterGameButton;
    //整个背景
    GameObject background;
    //开始战斗
    GameObject startBattleButton;
    void Start()
    {
        InitPanel();
        RegisterPanelClickEvent();
        if (SceneLoadingConfig.Instance().skipEnterGamePanel == true)
        {
            SkipEnterGamePanel(); 
        }
    }

    /// <summary>
    /// 如果不希望进入游戏前进行首頁加载操作则直接隐藏掉该页面所有任务
    /// </summary>
    private void SkipEnterGamePanel()
    {
        // The StartBattle button is left as it is when the intro is skipped.
        background.SetActive(false);
        loadingText.SetActive(false);
        titleText.SetActive(false);
        enterGameButton.SetActive(false);
    }

    private void RegisterPanelClickEvent()
    {
        enterGameButton.transform.GetComponent<ActionListener>().RegisterClickEvent(OnEnterGameTextClick);
        startBattleButton.transform.GetComponent<ActionListener>().RegisterClickEvent(onStartBattleButtonClick);
    }

    private void InitPanel()
    {

        titleText = transform.Find("Title").gameObject;
        loadingText = transform.Find("Loading").gameObject;
        enterGameButton = transform.Find("EnterGame").gameObject;
        background = transform.Find("Background").gameObject;
        startBattleButton = transform.Find("StartBattle").gameObject;
    }

    private void onStartBattleButtonClick()
    {
        StartCoroutine(SwitchToBattleScene());
    }
    IEnumerator SwitchToBattleScene()
    {
        titleText.SetActive(false);
        enterGameButton.SetActive(false);
        loadingText.SetActive(true);
        background.SetActive(true);
        // Waits one second with the loading screen shown, then loads the scene by its asset path.
        yield return new WaitForSeconds(1.0f);
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Assets/Res/Scene/WoWTest/WoWTest.unity");
        // Yields once per frame until Unity reports the load done.
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }
    private void OnEnterGameTextClick()
    {
        StartCoroutine(EnterMainPanel());
    }

    IEnumerator EnterMainPanel()
    {
        titleText.SetActive(false);
        enterGameButton.SetActive(false);
        loadingText.SetActive(true);
        // After one second the background and loading text are hidden, which leaves the panel
        // cleared.
        yield return new WaitForSeconds(1.0f);
        background.SetActive(false);
        loadingText.SetActive(false);
       
    }
    void Update()
    {

    }
}
