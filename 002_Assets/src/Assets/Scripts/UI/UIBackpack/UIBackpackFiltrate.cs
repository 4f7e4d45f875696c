/*
 * On Awake, sets the panel's title label, registers the exit button's click handler and stores
 * itself as the static instance. Other code reaches the panel through the Instance property.
 */
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.UIBackpack
{
    class UIBackpackFiltrate : ExtendedMonoBehaviour
    {
        /// <summary>
        /// Overwritten by every Awake, so when more than one instance exists, Instance refers to
        /// the one that awoke last.
        /// </summary>
        private static UIBackpackFiltrate _instance;

        public UILabel lblTitle;

        public UIButton btnExit;

        public UIToggle tglWhite;

        public UIToggle tglGreen;

        public UIToggle tglBlue;

        public UIToggle tglPueple;

        public UIToggle tglOrange;

        public UIToggle tglColor;

        public UIToggle tglAll;

        public static UIBackpackFiltrate Instance
        {
            get { return _instance; }
        }

        private void Awake()
        {
            _instance = this;

            lblTitle.text = @_(@"装备筛选");

            UIEventListener.Get(this.btnExit.gameObject).onClick = this.btnExit_Click;
        }

        private void RefreshEquipmentList()
        {
        }

        private void btnExit_Click(GameObject go)
        {
        }
    }
}
