/*
 * Holds the current language's texts in a key-to-text dictionary. CoLoadLanguage fills it by
 * loading StreamingAssets/Languages/<language>.txt through WWW, and GetI10NString reads it. A null
 * key, or a key with no entry, is returned unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Utilities
{
    /// <summary>
    /// The texts of the current language. A language file (StreamingAssets/Languages/NAME.txt)
    /// holds one "key TAB text" a line; a key without a text stands for itself.
    /// </summary>
    public class I10N : SingletonMonoBehaviourBase<I10N>
    {
        public static string CurrentLanguage = "zh-CN";

        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        private I10N()
        {
        }

        protected override void OnAwake()
        {
        }

        public IEnumerator CoLoadLanguage(string language)
        {
            var www = new WWW(GamePath.GetUrlForWww(Application.streamingAssetsPath + "/Languages/" + language + ".txt"));
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                DebugLog.LogError("[ERROR] Language {0} can't be loaded: {1}", language, www.error);
                yield break;
            }

            // The old texts are cleared only after a successful download, so a failed load keeps
            // the previous language.
            _texts.Clear();
            foreach (var line in www.text.Split('\n'))
            {
                var tab = line.IndexOf('\t');
                // The check tab > 0 skips lines with no tab and lines that start with one, since
                // those would have an empty key. The text after the first tab has any trailing \r
                // from CRLF files removed and each literal backslash-n turned into a line break. A
                // repeated key overwrites the earlier one.
                if (tab > 0)
                    _texts[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
        }

        public string GetI10NString(string original)
        {
            string text;
            return original != null && _texts.TryGetValue(original, out text) ? text : original;
        }
    }
}
