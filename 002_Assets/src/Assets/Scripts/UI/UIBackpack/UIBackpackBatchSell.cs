/*
 * Shows how many pieces of equipment the player has in each of four rarity groups and sells a
 * whole group at once. UpdateData has BackpackLogic split the equipment into four lists and
 * updates the counts and frames. Each sell button passes its list to CheckCanSell. CheckCanSell
 * runs a local check and then starts the sale coroutine. After a successful sale the coroutine
 * rebuilds the counts and asks the owning UIBackpack to redraw its capacity and list, so
 * SetBackpackScript must be called before any sale can finish.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.UIBackpack
{
    class UIBackpackBatchSell : ExtendedMonoBehaviour
    {
        public UILabel lblTitle;

        public UILabel lblSellHint;

        public UILabel lblWhiteNum;

        public UILabel lblGreenNum;

        public UILabel lblBlueNum;

        public UILabel lblPurpleNum;

        public UITexture texWhiteFrame;

        public UITexture texGreenFrame;

        public UITexture texBlueFrame;

        public UITexture texPurpleFrame;

        public UIButton btnExit;

        public UIButton btnWhiteSell;

        public UIButton btnGreenSell;

        public UIButton btnBlueSell;

        public UIButton btnPurpleSell;

        /// <summary>
        /// Backpack view that is refreshed after a sale succeeds; it is only read on the success
        /// path of CoSellPlayerEquipments.
        /// </summary>
        private UIBackpack _backpackScript;

        /// <summary>
        /// Each rarity group's equipment is filled by UpdateData through out parameters; the lists
        /// stay null until UpdateData first runs, and CheckCanSell treats null as nothing to sell.
        /// </summary>
        private List<PlayerEquipment> whiteEquipments;

        private List<PlayerEquipment> greenEquipments;

        private List<PlayerEquipment> blueEquipments;

        private List<PlayerEquipment> purpleEquipments;

        private void Awake()
        {
            this.lblTitle.text = @_("批量卖出");
            this.lblSellHint.text = @_("卖出装备可获得金币");
            UIEventListener.Get(this.btnExit.gameObject).onClick = new UIEventListener.VoidDelegate(this.btnExit_Click);
            // The four sell buttons are wired the same way and share the same child Label lookup;
            // only the list each handler passes to CheckCanSell differs.
            UIEventListener.Get(this.btnWhiteSell.gameObject).onClick = this.btnWhiteSell_Click;
            this.btnWhiteSell.transform.FindChild("Label").GetComponent<UILabel>().text = @_("卖出");
            UIEventListener.Get(this.btnGreenSell.gameObject).onClick = this.btnGreenSell_Click;
            this.btnGreenSell.transform.FindChild("Label").GetComponent<UILabel>().text = @_("卖出");
            UIEventListener.Get(this.btnBlueSell.gameObject).onClick = this.btnBlueSell_Click;
            this.btnBlueSell.transform.FindChild("Label").GetComponent<UILabel>().text = @_("卖出");
            UIEventListener.Get(this.btnPurpleSell.gameObject).onClick = this.btnPurpleSell_Click;
            this.btnPurpleSell.transform.FindChild("Label").GetComponent<UILabel>().text = @_("卖出");
        }

        internal void SetBackpackScript(UIBackpack backpackScript)
        {
            _backpackScript = backpackScript;
        }

        internal void UpdateData()
        {
            GameManager.Instance.BackpackLogic.SetFourRarityPlayerEquipments(out whiteEquipments, out greenEquipments, out blueEquipments, out purpleEquipments);

            this.lblWhiteNum.text = string.Format(@_("白色装备*{0}"), this.whiteEquipments.Count);

            this.lblGreenNum.text = string.Format(@_("绿色装备*{0}"), this.greenEquipments.Count);

            this.lblBlueNum.text = string.Format(@_("蓝色装备*{0}"), this.blueEquipments.Count);

            this.lblPurpleNum.text = string.Format(@_("紫色装备*{0}"), this.purpleEquipments.Count);

            // The four frames get rarity values 1, 2, 3 and 4, in the same order as the white,
            // green, blue and purple groups counted above.
            SpriteTools.Instance.SetTextureColorByRarity(this.texWhiteFrame, 1, null);
            SpriteTools.Instance.SetTextureColorByRarity(this.texGreenFrame, 2, null);
            SpriteTools.Instance.SetTextureColorByRarity(this.texBlueFrame, 3, null);
            SpriteTools.Instance.SetTextureColorByRarity(this.texPurpleFrame, 4, null);
        }

        private void btnWhiteSell_Click(GameObject go)
        {
            CheckCanSell(whiteEquipments);
        }

        private void btnGreenSell_Click(GameObject go)
        {
            CheckCanSell(greenEquipments);
        }

        private void btnBlueSell_Click(GameObject go)
        {
            CheckCanSell(blueEquipments);
        }

        private void btnPurpleSell_Click(GameObject go)
        {
            CheckCanSell(purpleEquipments);
        }

        private void CheckCanSell(List<PlayerEquipment> playerEquipments)
        {
            // A null list and an empty list end with the same tip and no sale; the null case
            // happens when a button is clicked before UpdateData has run.
            if (playerEquipments == null)
            {
                UIManager.Instance.ShowTipBox(@_("无法出售，无该类型装备"), 2f);
                return;
            }

            if (playerEquipments.Count <= 0)
            {
                UIManager.Instance.ShowTipBox(@_("无法出售，无该类型装备"), 2f);
                return;
            }

            // Only a Success code from this local check starts the sale coroutine; any other code
            // is turned into text for the tip instead.
            var errorCode = GameManager.Instance.BackpackLogic.CheckCanSellPlayerEquipments(playerEquipments);
            if (errorCode == GameErrorCode.Success)
            {
                StartCoroutine(CoSellPlayerEquipments(playerEquipments));
            }
            else
            {
                UIManager.Instance.ShowTipBox(string.Format(@_("无法出售，{0}"), GameManager.Instance.GetGameErrorCodeString(errorCode)), 2f);
            }
        }

        private IEnumerator CoSellPlayerEquipments(List<PlayerEquipment> playerEquipments)
        {
            // The backpack logic coroutine is wrapped so its GameErrorCode result can be read from
            // ReturnValue once ActualCoroutine has finished.
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.BackpackLogic.CoSellPlayerEquipments(playerEquipments));
            yield return co.ActualCoroutine;

            if (co.ReturnValue != GameErrorCode.Success)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(co.ReturnValue), 2f);
            }
            else
            {
                // On success the gold gained is read from DeltaGameMoney. UpdateData then rebuilds
                // the counts before the backpack capacity and list are redrawn, so the panel
                // reflects the sold items.
                UIManager.Instance.ShowTipBox(string.Format(@_("出售成功，获得{0}金币"), GameManager.Instance.BackpackLogic.DeltaGameMoney), 2f);
                UpdateData();
                _backpackScript.UpdateBackCapacity();
                _backpackScript.RefreshListOnCurrentPos();
            }
        }

        private void btnExit_Click(GameObject go)
        {
            // The panel is only hidden; its lists keep the last grouping until UpdateData runs
            // again.
            UITools.Instance.HideGameObject(this.gameObject);
        }
    }
}
