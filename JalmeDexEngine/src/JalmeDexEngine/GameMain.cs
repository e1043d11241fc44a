/*
 * Unity entry component. On Awake it records itself as inst and starts a coroutine that checks
 * once per frame end until SystemManager and the loader report ready, then launches the systems
 * and waits for the Lua load. Unity's fixed, normal and late frame callbacks and OnDestroy are
 * forwarded to SystemManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JalmeDexEngine
{
public class GameMain : MonoBehaviour
{
    public static GameMain inst = null;

    void Awake()
    {
        JalmeDex.JalmeDexLog.log("[GameInit]Awake: {0}", Time.realtimeSinceStartup);
        inst = this;
        StartCoroutine(init_corutine());
    }
    private IEnumerator init_corutine()
    {
        while (false == TSingleton<SystemManager>.Instance.is_ready ||
                false == JalmeDex.Loader.is_ready)
        {
            yield return new WaitForEndOfFrame();
        }

        TSingleton<SystemManager>.Instance.Launch();
        yield return TCoreSystem<XLuaManager>.Instance.LoadLua();
    }

    void FixedUpdate()
    {
        TSingleton<SystemManager>.Instance.OnFixedUpdate();
    }

    void Update()
    {
        TSingleton<SystemManager>.Instance.OnUpdate();
    }

    void LateUpdate()
    {
        TSingleton<SystemManager>.Instance.OnLateUpdate();
    }

    void OnDestroy()
    {
        TSingleton<SystemManager>.Instance.OnRelease();
    }
}
}
