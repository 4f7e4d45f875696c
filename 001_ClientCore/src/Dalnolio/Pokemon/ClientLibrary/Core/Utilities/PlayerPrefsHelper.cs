/*
 * Stores per-object integers in Unity PlayerPrefs under a key built from a Guid and a property
 * name, such as "<guid>#Count". Each set is saved straight away.
 */
using System;
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Utilities
{
    /// <summary>
    /// 按对象Id保存的本地属性(PlayerPrefs中键为 "Id#属性名")
    /// </summary>
    public static class PlayerPrefsHelper
    {
        private static string GetKey(Guid id, string property)
        {
            return string.Format("{0}#{1}", id, property);
        }

        public static int GetIntProperty(Guid id, string property, int defaultValue)
        {
            // Returns defaultValue when nothing is stored for this id and property.
            return PlayerPrefs.GetInt(GetKey(id, property), defaultValue);
        }

        public static void SetIntProperty(Guid id, string property, int value)
        {
            PlayerPrefs.SetInt(GetKey(id, property), value);
            PlayerPrefs.Save();
        }
    }
}
