/*
 * Routes logging through three replaceable delegates that default to Unity's format-style Debug
 * methods; log_format and err_format return whatever log and error currently hold.
 */
using UnityEngine;

namespace JalmeDex
{
	public static class JalmeDexLog
    {
        public delegate void log_func(string fmt, params object[] args);

        public static log_func log = new log_func(UnityEngine.Debug.LogFormat);
        public static log_func error = new log_func(UnityEngine.Debug.LogErrorFormat);
        public static log_func warning = new log_func(UnityEngine.Debug.LogWarningFormat);

        public static log_func log_format{ get{ return log; } }
        public static log_func err_format{ get{ return error; } }
    }
}
