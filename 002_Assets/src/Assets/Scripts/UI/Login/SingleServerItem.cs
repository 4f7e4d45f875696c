/*
 * A server entry button that shows a name and a tag, and raises Clicked with its stored index only
 * when the entry is marked open.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI.Login
{
    internal class SingleServerItem : ExtendedMonoBehaviour
    {
        public event Action<int> Clicked;

        void Awake()
        {
            _name = transform.Find("lblName").GetComponent<UILabel>();

            _tag = transform.Find("lblTag").GetComponent<UILabel>();

            _button = GetComponent<UIButton>();
            _button.onClick.Add(new EventDelegate(OnClicked));
        }

        /// <summary>
        /// Stores the index and the open flag, which are read when the button is clicked. Until
        /// this is called, _open is false, so clicks do nothing.
        /// </summary>
        public void SetNameAndTag(int index, string n, string t, bool open)
        {
            _index = index;
            _name.text = n;
            _tag.text = t;
            _open = open;
        }

        private void OnClicked()
        {
            // A closed entry ignores the click without raising Clicked, even if handlers are
            // attached.
            if (!_open)
                return;
            
            if (Clicked != null)
            {
                Clicked(_index);
            }
        }

        private UILabel _name;
        private UILabel _tag;
        private UIButton _button;
        private int _index;
        private bool _open;
    }
}
