/*
 * Singleton helpers that show or hide any number of objects, skipping nulls and objects already in
 * the wanted state, and set a toggle only when its value differs.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using UnityEngine;

namespace Assets.Scripts.UI.Tools
{
    /// <summary>
    /// Small helpers the screens share for showing, hiding and setting widgets.
    /// </summary>
    public class UITools : SingletonBase<UITools>
    {
        private UITools()
        {
        }

        public void ShowGameObject(params GameObject[] gos)
        {
            foreach (var go in gos)
                if (go != null && !go.activeSelf)
                    go.SetActive(true);
        }

        public void HideGameObject(params GameObject[] gos)
        {
            foreach (var go in gos)
                if (go != null && go.activeSelf)
                    go.SetActive(false);
        }

        /// <summary>
        /// toggle must not be null; assigning only on a difference avoids setting a value it
        /// already holds.
        /// </summary>
        public void SetToggleValue(UIToggle toggle, bool value)
        {
            if (toggle.value != value)
                toggle.value = value;
        }
    }
}
