/*
 * Shows the player's gold, silver and copper treasure boxes and key counts, and switches between a
 * main view (TfmMain) and a box details view (TfmBoxDetails). InitializeComponents collects the
 * slot components from two grids, binds each slot back to this panel and wires the buttons.
 * UpdateData reads counts from the current player's inventory and passes one Item per box kind to
 * the same index in both slot lists. UpdateData runs once on start and again on every
 * ItemInventoryChanged event while the panel is enabled. Slots switch to the details view when
 * clicked, and the close button switches back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI.UIOpenTreasureBox
{
    internal class UIOpenTreasureBox : UIBase
    {
        #region public fields


        //金牌ItemId
        internal const string GoldTemplateId = "item0059";

        //银牌ItemId
        internal const string SilverTemplateId = "item0058";

        //铜牌ItemId
        internal const string CopperTemplateId = "item0057";

        //金钥匙ItemId
        internal const string GoldKeyTemplateId = "item0056";

        //银钥匙ItemId
        internal const string SilverKeyTemplateId = "item0055";

        //铜钥匙ItemId
        internal const string CopperKeyTemplateId = "item0054";

        #endregion

        #region unity inspector fields

        public UIButton BtnExit;

        public UILabel LblIntro;

        public UIButton BtnClose;

        public UILabel LblKeyNumGold;

        public UILabel LblKeyNumSilver;

        public UILabel LblKeyNumCopper;

        //宝箱UIGrid
        public UIGrid GrdTreasureBox;

        private List<UIOpenTreasureBoxItem> _treasureBoxList;

        public UIGrid GrdTreasureBoxIntro;

        private List<UIOpenTreasureBoxItem> _treasureBoxIntroList;

        //对应主面板
        public Transform TfmMain;

        //对应宝箱详情面板
        public Transform TfmBoxDetails;

        #endregion

        #region UIBase override    

        public override bool NeedMainMenuMask
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Nothing is loaded asynchronously, so the coroutine ends at once.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        protected override void InitializeComponents()
        {
            UIEventListener.Get(BtnExit.gameObject).onClick = BtnExit_Click;
            UIEventListener.Get(BtnClose.gameObject).onClick = BtnClose_Click;
            BtnClose.transform.FindChild("Label").GetComponent<UILabel>().text = ExtendedMonoBehaviour._("关闭");

            // The order of the children found here sets which slot receives gold, silver and
            // copper in UpdateData. Each grid therefore needs at least three slots, in that order.
            _treasureBoxList = GrdTreasureBox.GetComponentsInChildren<UIOpenTreasureBoxItem>().ToList();
            _treasureBoxIntroList = GrdTreasureBoxIntro.GetComponentsInChildren<UIOpenTreasureBoxItem>().ToList();

            // Slots get their back reference and click handlers here. This must happen before
            // UpdateData reaches them, because their open-N label is only looked up in
            // SetInstanceScript.
            foreach (UIOpenTreasureBoxItem lists in _treasureBoxList)
            {
                lists.SetInstanceScript(this);
            }

            foreach (UIOpenTreasureBoxItem lists in _treasureBoxIntroList)
            {
                lists.SetInstanceScript(this);
            }

            LblIntro.text = ExtendedMonoBehaviour._("钥匙不足时，可使用钻石直接开启宝箱，点击宝箱可查看宝箱产出");
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            UpdateData();
        }

        protected override void OnEnableInternal()
        {
            // Subscribing on enable and unsubscribing on disable keeps the pair balanced.
            // Otherwise a disabled panel would keep refreshing on inventory changes.
            EventCenter.LogicEvents.ItemInventoryChanged += UpdateData;
        }

        protected override void OnDisableInternal()
        {
            EventCenter.LogicEvents.ItemInventoryChanged -= UpdateData;
        }

        protected override void OnDestroyInternal()
        {

        }

        #endregion

        /// <summary>
        /// Whichever of the two views is hidden is shown first, so both slot lists are active while
        /// they are refreshed, and hidden again at the end. If neither view is active, neither is
        /// touched.
        /// </summary>
        private void UpdateData()
        {
            if (TfmMain.gameObject.activeInHierarchy)
            {
                UITools.Instance.ShowGameObject(TfmBoxDetails.gameObject);
            }
            else if (TfmBoxDetails.gameObject.activeInHierarchy)
            {
                UITools.Instance.ShowGameObject(TfmMain.gameObject);
            }


            // Invariant culture keeps the digit format independent of the device locale.
            LblKeyNumGold.text = ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(GoldKeyTemplateId).ToString(CultureInfo.InvariantCulture);
            LblKeyNumSilver.text = ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(SilverKeyTemplateId).ToString(CultureInfo.InvariantCulture);
            LblKeyNumCopper.text = ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(CopperKeyTemplateId).ToString(CultureInfo.InvariantCulture);

            // One Item is built per box kind from the current count, with 0 as its first argument.
            // The same instance is shared by the main slot and the intro slot of that kind.
            var goldTreasureBox = new Item(0, GoldTemplateId, ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(GoldTemplateId));
            var silverTreasureBox = new Item(0, SilverTemplateId, ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(SilverTemplateId));
            var copperTreasureBox = new Item(0, CopperTemplateId, ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(CopperTemplateId));

            // Slot index 0 is gold, 1 is silver and 2 is copper. The intro list below uses the
            // same order.
            _treasureBoxList[0].UpdateData(goldTreasureBox);
            _treasureBoxList[1].UpdateData(silverTreasureBox);
            _treasureBoxList[2].UpdateData(copperTreasureBox);

            _treasureBoxIntroList[0].UpdateData(goldTreasureBox);
            _treasureBoxIntroList[1].UpdateData(silverTreasureBox);
            _treasureBoxIntroList[2].UpdateData(copperTreasureBox);

            // This undoes the temporary show above. TfmMain is checked first, so if the main view
            // was visible, the details view goes back to hidden.
            if (TfmMain.gameObject.activeInHierarchy)
            {
                UITools.Instance.HideGameObject(TfmBoxDetails.gameObject);
            }
            else if (TfmBoxDetails.gameObject.activeInHierarchy)
            {
                UITools.Instance.HideGameObject(TfmMain.gameObject);
            }
        }

        /// <summary>
        /// Leaves the details view and returns to the main view; the panel itself stays open.
        /// </summary>
        private void BtnClose_Click(GameObject go)
        {
            UITools.Instance.HideGameObject(TfmBoxDetails.gameObject);
            UITools.Instance.ShowGameObject(TfmMain.gameObject);
        }

        /// <summary>
        /// Closes the whole panel through the UI manager, using this panel's Id.
        /// </summary>
        private void BtnExit_Click(GameObject go)
        {
            UIManager.Instance.HideUI(Id);
        }
    }
}
