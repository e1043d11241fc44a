/*
 * Geometry helpers that mostly work in the horizontal XZ plane and ignore y: planar distances,
 * per-axis angle wrapping into 0..360, and line and segment intersection through a parametric
 * form. Also provides ratios of the fixed widths 2340 and 1080 to the screen's width and height.
 */
namespace JalmeDexEngine
{
    using UnityEngine;
    using System;

    public static class MathUtils
    {
        //计算两个三维坐标的平面距离
        public static float dist_2d(Vector3 v1, Vector3 v2)
        {
            float x = v1.x - v2.x;
            float z = v1.z - v2.z;
            return Mathf.Sqrt(x * x + z * z);
        }
        //计算两个二维坐标的距离
        public static float dist_2d(Vector2 v1, Vector2 v2)
        {
            return Vector2.Distance(v1, v2);
        }
        public static Func<Vector3, Vector3, float> sqr_dist_2d_ = delegate(Vector3 v1, Vector3 v2)
        {
            float x = v1.x - v2.x;
            float z = v1.z - v2.z;
            return x * x + z * z;
        };
        public static float sqr_dist_2d(Vector3 v1, Vector3 v2)
        {
            float x = v1.x - v2.x;
            float z = v1.z - v2.z;
            return x * x + z * z;
        }

        //设置添加受限制的角度
        public static Vector3 ClampAngle(Vector3 ang)
        {
            ang.x = ClampAngleAxis(ang.x, 0, 360);
            ang.y = ClampAngleAxis(ang.y, 0, 360);
            ang.z = ClampAngleAxis(ang.z, 0, 360);
            return ang;
        }

        /// <summary>
        /// Wraps only once by 360 before clamping. With 0..360, -30 becomes 330 and 370 becomes 10,
        /// but -400 only reaches -40 and is clamped to 0.
        /// </summary>
        public static float ClampAngleAxis(float angle, float min, float max)
        {
            // if angle is out of bounds, wrap it back
            if (angle < min)
                angle += 360f;

            if (angle > max)
                angle -= 360f;

            return Mathf.Clamp(angle, min, max);
        }

        //计算两个线段的交点，参数以向量的形式给出
        //当两条直线平行时无交点，返回NaN
        public static float LineCDCutAB(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            // Returns t such that a + t(b - a) lies on line CD, using CD's perpendicular n = CDVh:
            // t = dot(c - a, n) / dot(b - a, n). For a(0,0), b(2,0), c(1,-1), d(1,1), n is (2,0)
            // and t = 2/4 = 0.5, which is the point (1,0). A zero denominator, as with parallel
            // lines, gives NaN.
            Vector2 CD = d - c;
            Vector2 CDVh = new Vector2(CD.y, -CD.x);
            float dotABsCD = Vector2.Dot(b - a, CDVh);
            if (dotABsCD != 0)
            {
                return Vector2.Dot(c - a, CDVh) / dotABsCD;
            }
            return float.NaN;
        }

        public static bool CalculateCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d,
            out Vector2 cross
            )
        {
            float ABC = LineCDCutAB(a, b, c, d);
            float CDC = LineCDCutAB(c, d, a, b);
            if (float.IsNaN(ABC) || float.IsNaN(CDC))
            {
                cross = new Vector2(float.NaN, float.NaN);
                return false;
            }
            // cross is the intersection of the infinite lines. The return value says whether it
            // lies within both segments (both parameters in 0..1), so cross is set even when false
            // is returned.
            cross = (b - a) * ABC + a;
            return ABC >= 0 && ABC <= 1 && CDC >= 0 && CDC <= 1;
        }

        public static bool CalculateCross(Vector3 a, Vector3 b, Vector3 c, Vector3 d,
            out Vector3 cross
            )
        {
            // Projects to XZ. The result's y stays 0, and x and z are NaN for parallel input.
            cross = new Vector3(0, 0, 0);
            Vector2 cross_2d;
            bool succeed = MathUtils.CalculateCross(new Vector2(a.x, a.z), new Vector2(b.x, b.z), new Vector2(c.x, c.z), new Vector2(d.x, d.z), out cross_2d);
            cross.x = cross_2d.x;
            cross.z = cross_2d.y;
            return succeed;
        }

        public static float pixel_ratio_x
        {
            get
            {
                return 2340f / Screen.width;
            }
        }
        public static float pixel_ratio_y
        {
            get
            {
                return 1080f / Screen.height;
            }
        }
    }
}
