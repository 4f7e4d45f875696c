/*
 * Extension helpers for enum flag tests, changing the layer of a whole object tree, and turning a
 * DateTime into a millisecond or second count from a fixed tick reference.
 */
using System;
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Utilities
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Tick count that both timestamp methods subtract from UTC ticks, so their results count
        /// from this reference point.
        /// </summary>
        private const long UnixTimeTick = 621355968000000000;

        /// <summary>
        /// Both values become Int64, and the result is true if they share any bit: o=5 (101),
        /// flag=6 (110) gives 4, so true. A zero flag always gives false.
        /// </summary>
        public static bool HasFlag(this Enum o, Enum flag)
        {
            var oValue = ((IConvertible) o).ToInt64(null);
            var flagValue = ((IConvertible) flag).ToInt64(null);

            return (oValue & flagValue) != 0;
        }

        /// <summary>
        /// Change Layers Recursively
        /// </summary>
        /// <param name="trans">目標物件</param>
        /// <param name="name">欲修改成的Layer的名字</param>
        /// <remarks>
        /// Layer從0~31，
        /// 0~7 知名
        /// 8~31自訂
        /// </remarks>
        public static void ChangeLayersRecursively(this Transform trans, string name)
        {
            // Sets this object's layer first, then recurses depth-first into every child, so the
            // whole hierarchy ends up on the named layer.
            trans.gameObject.layer = LayerMask.NameToLayer(name);

            foreach (Transform child in trans)
            {
                ChangeLayersRecursively(child, name);
            }
        }

        /// <summary>
        /// 轉成時間戳(毫秒)
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static long ToTimestamp(this DateTime time)
        {
            // The time is converted to UTC first, so local and UTC values for the same instant
            // give the same result; integer division drops any leftover ticks below a millisecond.
            return (time.ToUniversalTime().Ticks - UnixTimeTick) / TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// 轉成Unix時間戳
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static int ToUnixTimestamp(this DateTime time)
        {
            // Same reference as ToTimestamp but in whole seconds; partial seconds are dropped by
            // the integer division before the int cast.
            return (int) ((time.ToUniversalTime().Ticks - UnixTimeTick) / TimeSpan.TicksPerSecond);
        }
    }
}
