/*
 * Holds the client's startup settings as a lazily loaded singleton: the first read of any static
 * property goes through inst, which builds the instance once with load_from_json and caches it in
 * _inst. Each setting is a private serialized field that JsonUtility fills from initconf.json,
 * read first from the external persistent-data folder and otherwise from a TextAsset in Resources.
 * When neither source exists, the field initializers act as the defaults. The static properties
 * only read, and svn_version and is_cloudserver are derived from the loaded version string and
 * server type.
 */
using UnityEngine;

namespace JalmeDex
{
    [System.Serializable]
	public class InitConf
    {
        /// <summary>
        /// login_server_type holds one of these values, and is_cloudserver is true only for
        /// CloudServer.
        /// </summary>
        public enum Login_Server_Type {
            InnerServer,            // 内网服务器
            ReleaseServer,          // 外网校内
            CloudServer,            // 云服务器
            CloudTestServer,        // 内网云服务器
        }

        /// <summary>
        /// SerializeField on the private backing field is what lets JsonUtility fill it from the
        /// JSON key of the same name; the static property only exposes it through inst.
        /// </summary>
        [SerializeField]
        private bool patch_on_ = false;
        public static bool patch_on {
            get{
                return inst.patch_on_;
            }
        }

        [SerializeField]
        private string patch_addr_ = "";
        public static string patch_addr {
            get{
                return inst.patch_addr_;
            }
        }

        [SerializeField]
        private bool check_external_bundle_ = false;
        public static bool check_external_bundle {
            get{
                return inst.check_external_bundle_;
            }
        }

        [SerializeField]
        private int patch_port_;
        public static int patch_port {
            get{
                return inst.patch_port_;
            }
        }

        [SerializeField]
        private bool is_debug_ = false;
        public static bool is_debug {
            get{
                return inst.is_debug_;
            }
        }

        [SerializeField]
        private bool is_bugly_ = false;
        public static bool is_bugly {
            get{
                return inst.is_bugly_;
            }
        }

        [SerializeField]
        private string version_ = "invalid version";
        public static string version
        {
            get{
                return inst.version_;
            }
        }

        /// <summary>
        /// Takes the last dot-separated part of version as a number, for example "1.2.345" gives
        /// 345.
        /// </summary>
        public static int svn_version
        {
            get {
                string [] arr = version.Split('.');
                int svn_ver;
                // A last part that isn't an integer, such as the default "invalid version", which
                // has no dot and so is one whole part, gives 0.
                if (arr.Length == 0 || !int.TryParse(arr[arr.Length - 1], out svn_ver))
                    return 0;
                return svn_ver;
            }
        }

        [SerializeField]
        private string init_entry_ = "init_all_coroutine";
        public static string init_entry {
            get{
                return inst.init_entry_;
            }
        }

        [SerializeField]
        private string qq_group_key_ = "YOUR_QQ_GROUP_KEY";
        public static string qq_group_key {
            get{
                return inst.qq_group_key_;
            }
        }

        [SerializeField]
        private bool isinner_ = true;
        public static bool isinner {
            get{
                return inst.isinner_;
            }
        }

        [SerializeField]
        private bool isguide_ = true;
        public static bool isguide {
            get{
                return inst.isguide_;
            }
        }

        [SerializeField]
        private bool jump_login_anim_ = false;
        public static bool jump_login_anim {
            get{
                return inst.jump_login_anim_;
            }
        }

        [SerializeField]
        private bool open_uwa_ = false;
        public static bool open_uwa {
            get{
                return inst.open_uwa_;
            }
        }

        [SerializeField]
        private bool open_hotload_asset_ = true;
        public static bool open_hotload_asset {
            get{
                return inst.open_hotload_asset_;
            }
        }

        [SerializeField]
        private Login_Server_Type login_server_type_;
        public static Login_Server_Type login_server_type {
            get {
                return inst.login_server_type_;
            }
        }

        [SerializeField]
        private bool output_log_ = true;
        public static bool output_log
        {
            get
            {
                return inst.output_log_;
            }
        }

        [SerializeField]
        private bool send_error_log_ = true;
        public static bool send_error_log
        {
            get
            {
                return inst.send_error_log_;
            }
        }

        [SerializeField]
        private bool net_multi_thread_ = false;
        public static bool net_multi_thread {
            get {
                return inst.net_multi_thread_;
            }
        }

        [SerializeField]
        private bool lua_debug_ = true;
        public static bool lua_debug {
            get {
                return inst.lua_debug_;
            }
        }

        [SerializeField]
        private bool binary_setting_ = false;
        public static bool binary_setting {
            get {
                return inst.binary_setting_;
            }
        }

        public static bool is_cloudserver {
            get {
                return login_server_type == Login_Server_Type.CloudServer;
            }
        }

        /// <summary>
        /// Used as the file name with ".json" for the external file and without the extension as
        /// the Resources asset name, because Resources.Load takes paths without extensions.
        /// </summary>
        private const string CONF_NAME = "initconf";
        private static InitConf _inst;
        /// <summary>
        /// The external file takes priority, so a copy in persistentDataPath overrides the one
        /// built into Resources.
        /// </summary>
        private static InitConf load_from_json()
        {
            string conf_path = PathUtils.get_res_path(CONF_NAME + ".json", PathUtils.StoreLocation.External);
            Debug.Log(conf_path);
            if (System.IO.File.Exists(conf_path))
            {
                string json_str = System.IO.File.ReadAllText(conf_path);
                return JsonUtility.FromJson<InitConf>(json_str);
            }
            else
            {
                var resource = Resources.Load<TextAsset>(CONF_NAME);
                if (resource != null )
                {
                    return JsonUtility.FromJson<InitConf>(resource.text);
                }
            }
            
            // Reached only when no external file exists and no Resources asset is found.
            return new InitConf();
        }

        /// <summary>
        /// After the first access, later reads reuse _inst, so a config file changed after that is
        /// not reloaded.
        /// </summary>
        public static InitConf inst
        {
            get {
                if (_inst == null)
                {
                    _inst = load_from_json();
                }
                return _inst;
            }
        }
    }
}
