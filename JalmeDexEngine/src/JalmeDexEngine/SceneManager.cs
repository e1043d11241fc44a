/*
 * Core system created in the first launch pass. change_scene announces BeforeChangeScene to
 * listeners, then starts loading the scene through the loader with an empty completion callback.
 */
using JalmeDex;
using System;

namespace JalmeDexEngine
{
    [RegisterSystem(typeof(SceneManager), true)]
    public class SceneManager : TCoreSystem<SceneManager>, IInitializable
    {
        public void Init()
        {

        }

        public void Release()
        {

        }

        public void change_scene(string scene_path)
        {
            EventMgr.dispatch(JalmeDexEvent.EID.BeforeChangeScene);

            Request req =  Loader.load_scene(scene_path);
            req.on_load_finish_ += delegate (Request _req, System.Boolean succ)
            {
            };
        }
    }
}
