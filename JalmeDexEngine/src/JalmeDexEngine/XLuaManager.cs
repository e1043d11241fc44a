/*
 * Owns one Lua environment, created in Init and disposed and cleared in Release. LoadLua needs
 * Init first: it requires the Lua module main, then calls the global function named by
 * InitConf.init_entry.
 */
using JalmeDex;
using System;
using System.Collections;
using XLua;

namespace JalmeDexEngine
{
    [RegisterSystem(typeof(XLuaManager), true)]
    public class XLuaManager : TCoreSystem<XLuaManager>, IInitializable
    {
        private LuaEnv lua_env_ = null;

        public void Init()
        {
            lua_env_ = new LuaEnv();
        }

        public void Release()
        {
            if (lua_env_ != null)
            {
                lua_env_.Dispose();
                lua_env_ = null;
            }
        }

        public IEnumerator LoadLua()
        {
            lua_env_.DoString("require 'main'");

            Action init_entry = lua_env_.Global.Get<Action>(InitConf.init_entry);
            init_entry();

            yield break;
        }
    }
}
