/*
 * Stores the resource-update version in PlayerPrefs under a key that includes InitConf.version.
 * Each app version therefore keeps its own record, and a new app version starts with an empty
 * resource version. res_version reads the preference once and caches it, and update_res_version
 * writes both the cache and the preference.
 */
using UnityEngine;

namespace JalmeDex
{
	public static class VersionHelper
    {
        const string RES_VERSION = "CLIENT_RES_VERSION";

        static string res_version_ = null;

        public static string app_version
        { 
            get { return InitConf.version; } 
        }

        static string res_version_label
        { 
            // For example, app version "1.2.345" gives the key "CLIENT_RES_VERSION-1.2.345".
            get { return RES_VERSION + "-" + app_version; } 
        }

        /// 获取资源更新版本号。
        public static string res_version
        { 
            get {
                // A missing preference is cached as an empty string, which isn't null, so
                // PlayerPrefs is read only once.
                if( res_version_ == null ) { 
                    res_version_ = PlayerPrefs.GetString(res_version_label, string.Empty);
                }

                return res_version_;
            } 
        }

        // 资源更新完成后，保存版本号
        public static void update_res_version( string res_ver )
        {
             res_version_ = res_ver;
             PlayerPrefs.SetString(res_version_label, res_ver);
             // Writes to disk right away, so the new version is kept even if the app exits before
             // Unity saves on quit.
             PlayerPrefs.Save();
        }
    }
}
