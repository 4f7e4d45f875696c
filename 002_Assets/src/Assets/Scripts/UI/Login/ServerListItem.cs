/*
 * A clickable list row that shows a caption in TextColor and passes its stored integer value to
 * the public Clicked delegate.
 */
using System;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI.Login
{
    internal class ServerListItem : ExtendedMonoBehaviour
    {
        public Color32 TextColor;
        /// <summary>
        /// A plain field rather than an event, so assigning it replaces any earlier handler. While
        /// it is null, clicks are ignored.
        /// </summary>
        public Action<int> Clicked;

        void Awake()
        {
            _label = gameObject.transform.Find("Label").GetComponent<UILabel>();

            _button = GetComponent<UIButton>();
            _button.onClick.Add(new EventDelegate(OnClicked));

            // -1 means no value has been set yet. A click before SetCaptionAndValue passes -1.
            _value = -1;
        }

        public void SetCaptionAndValue(string caption, int value)
        {
            // The caption is wrapped in TextColor at call time, so TextColor must be set
            // beforehand to take effect.
            _label.text = CommonUtility.GetColoredTextString(caption, TextColor);
            _value = value;
        }

        private void OnClicked()
        {
            if(Clicked != null)
            {
                Clicked(_value);
            }
        }

        private UILabel _label;
        private UIButton _button;
        private int _value;
    }
}
