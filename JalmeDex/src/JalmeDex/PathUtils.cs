using UnityEngine;

namespace JalmeDex
{
	public static class PathUtils
    {
        public enum StoreLocation{
            Package,
            External,
        }
        static string data_path_hash_ = null;
        /// <summary>
        /// The absolute hash code of dataPath as a decimal string, computed once and then cached.
        /// </summary>
        public static string data_path_hash{
            get{
                if( string.IsNullOrEmpty(data_path_hash_) )
                {
                    data_path_hash_ = string.Format("{0}", Mathf.Abs(Application.dataPath.GetHashCode()));
                }

                return data_path_hash_;
            }
        }
    
        public static string bundle_root = "BundlesNew/";
        public static string get_platform_name()
        {
            return "android";
        }

        /// <summary>
        /// On Android dataPath is the archive file, and "!/assets/" addresses the entries inside
        /// it.
        /// </summary>
        static string package_path_prefix = Application.dataPath + "!/assets/";

        static string external_path_prefix = Application.persistentDataPath + "/";

        public static string get_bundle_dir()
        {
            return bundle_root + get_platform_name();
        }

        /// <summary>
        /// For example, "UI\\Main/" becomes "ui/main".
        /// </summary>
        public static string format_bundle_path( string bundle_path )
        {
            bundle_path = bundle_path.Replace("\\", "/");
            bundle_path = bundle_path.TrimEnd('/');
            bundle_path = bundle_path.ToLower();
            return bundle_path;
        }

        static string get_path_prefix( StoreLocation loc )
        {
            // Any unlisted location falls back to the Package prefix.
            switch(loc)
            {
                case StoreLocation.Package:
                default:
                    return package_path_prefix;

                case StoreLocation.External:
                    return external_path_prefix;
            }
        }

        public static string get_res_path( string path, StoreLocation loc )
        {
            return string.Format("{0}{1}", get_path_prefix(loc), path);
        }

        /// <summary>
        /// External gives a plain path for file reads, and Package gives a jar URL because archive
        /// entries have no ordinary file path.
        /// </summary>
        public static string get_bundle_path( string bundle_name, StoreLocation loc = StoreLocation.Package )
        {
            string path = bundle_name;

            if( loc == StoreLocation.External )
                path = get_res_path(path, loc);
            else
                path = get_res_www_path(path, loc);

            return path;
        }

        public static string get_res_www_path( string path, StoreLocation loc )
        {
            string prefix = get_path_prefix(loc);
            if( loc == StoreLocation.Package )
                path = string.Format("{0}{1}{2}", "jar:file://", prefix, path);
            else
                path = string.Format("{0}{1}{2}", "file://", prefix, path);
            return path;
        }
	}
}
