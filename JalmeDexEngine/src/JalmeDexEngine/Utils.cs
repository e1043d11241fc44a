/*
 * Shared helpers: logging delegates, Unity null checks, child lookup by name, renderer toggling,
 * byte-size text and frustum corner queries.
 */
using UnityEngine;
using System.Linq;
using System;

namespace JalmeDexEngine
{
    public static class Utils
    {
        internal static JalmeDex.JalmeDexLog.log_func log_format = JalmeDex.JalmeDexLog.log;
        internal static JalmeDex.JalmeDexLog.log_func err_format = JalmeDex.JalmeDexLog.error;

        public static bool is_null(UnityEngine.Object _object)
        {
            // Uses UnityEngine.Object's == overload, so a destroyed object also counts as null.
            return _object == null;
        }
        public static Transform get_socket_by_name(GameObject gameObject, string _socket_name)
        {
            // Includes the root and, by default, only active children. The first case-insensitive
            // name match in that order is returned, or null if there is none.
            Transform[] trans = gameObject.GetComponentsInChildren<Transform>();
            for (int i = 0; i < trans.Length; ++i)
            {
                if (string.Compare(trans[i].gameObject.name, _socket_name, true) == 0)
                {
                    return trans[i];
                }
            }

            return null;
        }

        public static void set_renderers_enabled(Renderer[] _coms, bool _able)
        {
            for (int i = 0; i < _coms.Length; ++i)
            {
                _coms[i].enabled = _able;
            }
        }

        private const float M_SIZE = 1024f * 1024f;
        private const float KB_SIZE = 1024f;

        /// <summary>
        /// Sizes of 1048576 and up are shown in megabytes and smaller ones in kilobytes, both with
        /// three decimals: 1572864 gives "1.500 mb" and 512 gives "0.500 kb".
        /// </summary>
        public static string get_filesize_string(int size)
        {
            if (size >= M_SIZE)
            {
                float count = size / M_SIZE;
                return string.Format("{0:f3} mb", count);
            }
            else
            {
                float count = size / KB_SIZE;
                return string.Format("{0:f3} kb", count);
            }
        }

        //计算摄像机投影平面上四个角的坐标
        //rect means position on project plane
        //z means distance from camera to project plane along camera.forward
        //return position in camera space
        public static Vector3[] CalculateFrustumCorners(Camera _cam, Rect _rect, float z, Camera.MonoOrStereoscopicEye eye)
        {
            // Unity's call fills a caller-supplied array of four, so a new one is made per call.
            Vector3[] corners = new Vector3[4];
            _cam.CalculateFrustumCorners(_rect, z, eye, corners);
            return corners;
        }
    }
}
