/*
 * Shows a details panel for one inventory item: a rarity-coloured frame, the name, the description
 * and the icon, plus only the action buttons that fit the item's type and the place the panel was
 * opened from. OnStartInternal reads the item, the source flag and the backpack component from its
 * parameter and hands them to UpdateData, which hides every action button, shows a subset again
 * and reloads the icon. Most button handlers first run a synchronous check on the backpack logic
 * and then start the matching coroutine. On success they show a tip and close through
 * btnExitDetails_Click, which refreshes the backpack list when needed before hiding the panel. The
 * icon texture is released through the resource manager on disable, on destroy and before a new
 * icon loads.
 */
using Assets.Scripts.UI.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.UIBackpack
{
    /// <summary>
    /// _item and _enmFromFlag are set by OnStartInternal or UpdateData and read by every click
    /// handler, so the handlers assume UpdateData has already run with a non-null item.
    /// </summary>
    public class UIBackpackGoodsDetails : UIBase
    {
        /// <summary>
        /// Caps the batch-disassemble count: with 7 jewels the batch splits 7, with 25 it splits
        /// 10.
        /// </summary>
        private const byte SplitNum = 10;
        /// <summary>
        /// Caps the batch-open count; it is a byte so the capped value fits the byte count that
        /// OpenNTreasureBox and OpenTreasureBoxEnsure take.
        /// </summary>
        private const byte OpenNum = 10;
        /// <summary>
        /// Passed as the duration argument of ShowTipBox only for the treasure reward tip; the
        /// other tips pass a literal 2 or 4.
        /// </summary>
        public int ShowTipsDuringTime = 5;

        private Item _item;
        /// <summary>
        /// Set from the start parameter or through SetBackpackScript; used to load backpack icons,
        /// to refresh the backpack list and as the parent of the egg panel.
        /// </summary>
        private UIBackpack _backpackScript;
        public UIButton BtnExitDetails;
        public UILabel LblTitle;
        public UITexture TexFrame;
        public UISprite SprFrameColor;
        public UITexture TexIcon;
        public UILabel LblName;
        public UILabel LblDescription;
        public UIGrid GrdButton;
        public UIButton BtnSell;
        /// <summary>
        /// The sell, use, split-10 and use-10 labels are cached because UpdateData rewrites their
        /// text for each item.
        /// </summary>
        private UILabel _lblSellLabel;
        public UIButton BtnUse;
        private UILabel _lblUseLabel;
        public UIButton BtnSplit;
        public UIButton BtnJumpTo;
        public UIButton BtnSplit10;
        private UILabel _lblSplit10;
        public UIButton BtnUse10;
        private UILabel _lblUse10;
        public UIButton BtnLevelup;
        /// <summary>
        /// Chooses which buttons UpdateData shows, which icon loader it uses and whether closing
        /// refreshes the backpack.
        /// </summary>
        private ItemUIParameter.FromFlag _enmFromFlag;

        /// <summary>
        /// Stored by BtnUse10_Click so that OpenTenTreasureBoxEnsure, a confirm callback that takes
        /// no arguments, can reuse the same count.
        /// </summary>
        private byte _openTreasureBoxCount = 0;

        public override bool NeedMainMenuMask
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Loads nothing; the item data arrives later through OnStartInternal.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        /// <summary>
        /// Binds each button to its handler and sets the labels that never change. Each button must
        /// have a child named Label, because FindChild returns null otherwise and the GetComponent
        /// call on it throws.
        /// </summary>
        protected override void InitializeComponents()
        {
            LblTitle.text = "物品查看".@_();

            UIEventListener.Get(BtnExitDetails.gameObject).onClick = btnExitDetails_Click;
            UIEventListener.Get(BtnSell.gameObject).onClick = btnSell_Click;
            _lblSellLabel = BtnSell.transform.FindChild("Label").GetComponent<UILabel>();
            UIEventListener.Get(BtnUse.gameObject).onClick = btnUse_Click;
            _lblUseLabel = BtnUse.transform.FindChild("Label").GetComponent<UILabel>();
            UIEventListener.Get(BtnSplit.gameObject).onClick = btnSplit_Click;
            BtnSplit.transform.FindChild("Label").GetComponent<UILabel>().text = "分解".@_();

            UIEventListener.Get(BtnJumpTo.gameObject).onClick = btnJumpTo_Click;
            BtnJumpTo.transform.FindChild("Label").GetComponent<UILabel>().text = "去收集".@_();
            UIEventListener.Get(BtnSplit10.gameObject).onClick = BtnSplit10_Click;
            _lblSplit10 = BtnSplit10.transform.FindChild("Label").GetComponent<UILabel>();
            UIEventListener.Get(BtnUse10.gameObject).onClick = BtnUse10_Click;
            _lblUse10 = BtnUse10.transform.FindChild("Label").GetComponent<UILabel>();
            UIEventListener.Get(BtnLevelup.gameObject).onClick = BtnLevelup_Click;
            BtnLevelup.transform.FindChild("Label").GetComponent<UILabel>().text = "升级".@_();
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            // A parameter of any other type returns early, so the panel keeps whatever item it
            // showed before.
            var paramBackpack = param as ItemUIParameter;
            if (null == paramBackpack) return;

            // The backpack object is optional; without it the component set earlier, for example
            // by SetBackpackScript, stays in use.
            if (paramBackpack.BackpackGameObject != null)
            {
                _backpackScript = paramBackpack.BackpackGameObject.GetComponent<UIBackpack>();
            }
            _item = paramBackpack.Item;
         
            _enmFromFlag = paramBackpack.EnmFromFlag;

            UpdateData(_item, _enmFromFlag);
        }

        protected override void OnEnableInternal()
        {
            
        }

        protected override void OnDisableInternal() 
        {
            // Releases the icon whenever the panel is hidden, so a cached texture is not kept
            // alive while the panel is inactive.
            DestroyTexture();
        }

        protected override void OnDestroyInternal()
        {
            DestroyTexture();
        }

        /// <summary>
        /// Lets a caller attach the backpack component directly instead of through
        /// ItemUIParameter.BackpackGameObject.
        /// </summary>
        internal void SetBackpackScript(UIBackpack backpackScript)
        {
            this._backpackScript = backpackScript;
        }

        /// <summary>
        /// Detaches the texture from the widget before destroying it, so the widget never points at
        /// a destroyed texture; the null check skips the release when no icon was loaded.
        /// </summary>
        private void DestroyTexture()
        {
            var oldMainTexture = TexIcon.mainTexture;
            TexIcon.mainTexture = null;
            if (oldMainTexture != null)
            {
                SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(oldMainTexture);
            }
        }

        /// <summary>
        /// Can also be called on a panel that is already open. A null item returns before the flag
        /// is touched, which leaves the previous labels and buttons on screen.
        /// </summary>
        internal void UpdateData(Item pdata, ItemUIParameter.FromFlag fromFlag)
        {
            this._item = pdata;
            if (null == this._item) return;

            this._enmFromFlag = fromFlag;

            SpriteTools.Instance.SetTextureColorByRarity(TexFrame, _item.Template.Rarity, SprFrameColor);
            LblName.text = _item.Template.Name;
            LblDescription.text = _item.Template.Discribe;

            // Hides all seven action buttons first so that buttons from a previously shown item do
            // not linger; the branches below then show only those that apply.
            UITools.Instance.HideGameObject(BtnUse.gameObject, BtnSell.gameObject, BtnSplit.gameObject, BtnJumpTo.gameObject, BtnSplit10.gameObject, BtnUse10.gameObject, BtnLevelup.gameObject);

            // From the backpack the use button depends on the item type, while the sell and jewel
            // buttons are added by separate checks, so one item can get several buttons.
            if (this._enmFromFlag == ItemUIParameter.FromFlag.Backpack)
            {
                if (_item.Template.Type == ItemType.ExpItem || _item.Template.Type == ItemType.GoodItem)
                {
                    UITools.Instance.ShowGameObject(BtnUse.gameObject);
                    _lblUseLabel.text = "使用".@_();
                }
                else if (_item.Template.Type == ItemType.MaterialItem || _item.Template.Type == ItemType.EquipMaterialPack || _item.Template.Type == ItemType.EquipEvolveStone)
                {
                    UITools.Instance.ShowGameObject(BtnUse.gameObject);
                    _lblUseLabel.text = "使用".@_();
                }
                else if (_item.Template.Type == ItemType.TreasureBox)
                {
                    UITools.Instance.ShowGameObject(BtnUse.gameObject, BtnUse10.gameObject);
                    _lblUseLabel.text = "开启".@_();
                    // Shows the smaller of the stack count and OpenNum: 3 boxes give 3 and 15
                    // boxes give 10.
                    _lblUse10.text = string.Format("开{0}个".@_(), _item.Count < OpenNum ? _item.Count : OpenNum);
                }
                // Shown when either sell price is positive. Exp and good items get a different
                // label, but the click still goes to btnSell_Click.
                if (_item.Template.SellGameMoney > 0 || _item.Template.SellRealMoney > 0)
                {
                    UITools.Instance.ShowGameObject(BtnSell.gameObject);
                    if (_item.Template.Type == ItemType.ExpItem || _item.Template.Type == ItemType.GoodItem)
                    {
                        _lblSellLabel.text = "全部使用".@_();
                    }
                    else
                    {
                        _lblSellLabel.text = "出售".@_();

                    }
                }
                // Jewels get single split, batch split and level-up; the batch label uses the same
                // cap as BtnSplit10_Click, so 4 jewels read 4 and 12 read 10.
                if (_item.Template.Type == ItemType.Jewel)
                {
                    UITools.Instance.ShowGameObject(BtnSplit.gameObject, BtnSplit10.gameObject, BtnLevelup.gameObject);
                    _lblSplit10.text = string.Format("分解{0}个".@_(), _item.Count < SplitNum ? _item.Count : SplitNum);
                }
            }
            else if (this._enmFromFlag == ItemUIParameter.FromFlag.Drop)
            {
                // Items viewed from a drop list get only the jump button, which leads to where the
                // item can be collected.
                UITools.Instance.ShowGameObject(BtnJumpTo.gameObject);
            }
            // Re-lays out the grid after the visibility changes above so the visible buttons are
            // arranged again.
            GrdButton.Reposition();
            // Backpack icons go through the backpack's own loader; every other source loads the
            // texture here through CoLoadIcon.
            if (this._enmFromFlag == ItemUIParameter.FromFlag.Backpack)
            {
                _backpackScript.SetIconByAssetId(TexIcon, _item.Template.Picture);
            }
            else
            {
                StartCoroutine(CoLoadIcon(_item.Template.Picture));
            }

        }

        /// <summary>
        /// Releases the previous icon first, then waits for the resource manager to load the asset;
        /// the loaded object is assigned to the widget inside the callback.
        /// </summary>
        private IEnumerator CoLoadIcon(string assetId)
        {
            var oldMainTexture = TexIcon.mainTexture;
            TexIcon.mainTexture = null;
            if (oldMainTexture != null)
            {
                SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(oldMainTexture);
            }
            yield return StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(assetId,
                (id, o, v, result, data) => { 
                    TexIcon.mainTexture = o;
                }, true));
        }

        #region call back

        /// <summary>
        /// Both price branches lead to the same SellItemEnsure; the tip is reached only when
        /// neither price is positive.
        /// </summary>
        private void btnSell_Click(GameObject pbutton)
        {
            if (this._item.Template.SellGameMoney > 0)
            {
                this.SellItemEnsure();
            }
            else if (this._item.Template.SellRealMoney > 0)
            {
                this.SellItemEnsure();
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox("无法出售该道具".@_(), 2);
            }
        }

        /// <summary>
        /// Runs the synchronous CanSellItems check on a one-item list, so a rejected sale shows its
        /// error without starting CoSellItems.
        /// </summary>
        private void SellItemEnsure()
        {
            var tmpItemList = new List<Item> { this._item };

            var result = SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.CanSellItems(tmpItemList);
            if (result == GameErrorCode.ERR_SUCCEED)
            {
                this.StartCoroutine(CoSellItem());
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format("{0}".@_(), SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(result)), 2);
            }
        }

        /// <summary>
        /// StartCoroutine&lt;GameErrorCode&gt; returns a wrapper: its ActualCoroutine is yielded
        /// until the sale ends, and its ReturnValue is read afterwards.
        /// </summary>
        private IEnumerator CoSellItem()
        {
            var tmpItemList = new List<Item> { this._item };
            var co = StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.CoSellItems(tmpItemList));
            yield return co.ActualCoroutine;
            if (co.ReturnValue == GameErrorCode.ERR_SUCCEED)
            {
                // Defaults to game money, but a positive real-money gain replaces both the amount
                // and the currency word, so the tip names only one currency.
                var moneytypestr = "金币".@_();
                var gainmoney = SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.GainGameMoneyOfSellItem;
                if (SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.GainRealMoneyOfSellItem > 0)
                {
                    moneytypestr = "钻石".@_(); ;
                    gainmoney = SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.GainRealMoneyOfSellItem;
                }
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format("出售成功，获得{0}{1}".@_(), gainmoney, moneytypestr), 2);
                // Closes the panel only after a successful sale; on failure the panel stays open
                // with an error tip.
                btnExitDetails_Click(BtnExitDetails.gameObject);
            }
            else
            {
                Manager.ShowTipBox(string.Format("{0}".@_(), GameLogic.GetGameErrorCodeString(co.ReturnValue)), 4);
            }
        }

        /// <summary>
        /// Dispatches by item type. Treasure boxes go through the key check, exp and good items are
        /// used directly, and evolve stones open another panel.
        /// </summary>
        private void btnUse_Click(GameObject pbutton)
        {
            if (_item.Template.Type == ItemType.TreasureBox)
            {
                // Opens one box; OpenOneTreasureBoxEnsure runs only if the player confirms paying
                // for a missing key.
                this.OpenNTreasureBox(1, this.OpenOneTreasureBoxEnsure);
            }
            else if (_item.Template.Type == ItemType.ExpItem || _item.Template.Type == ItemType.GoodItem)
            {
                this.UseItemEnsure();
            }
            else if (_item.Template.Type == ItemType.EquipEvolveStone)
            {
                this.StartCoroutine(CoOpenPokemonEggUi());
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format("未知道具类型，{0}".@_(), _item.Template.Type), 2);
            }
        }

        /// <summary>
        /// Waits until CoShowUI finishes showing UI_PokemonEgg before closing this panel, and
        /// passes the same item to the new panel.
        /// </summary>
        private IEnumerator CoOpenPokemonEggUi()
        {
            var param = new ItemUIParameter { Item = _item };
            yield return StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_PokemonEgg", _backpackScript, param));
            btnExitDetails_Click(BtnExitDetails.gameObject);
        }

        private void OpenOneTreasureBoxEnsure()
        {
            OpenTreasureBoxEnsure(1);
        }

        /// <summary>
        /// Reads the count that BtnUse10_Click stored before showing the confirm box.
        /// </summary>
        private void OpenTenTreasureBoxEnsure()
        {
            OpenTreasureBoxEnsure(_openTreasureBoxCount);
        }

        /// <summary>
        /// Runs only from a message-box confirm. CheckOpenTreasureBox runs before the coroutine, so
        /// a refused open shows the error text without a request.
        /// </summary>
        private void OpenTreasureBoxEnsure(byte count)
        {
            var result = SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.CheckOpenTreasureBox(_item, count);
            if (result == GameErrorCode.ERR_SUCCEED)
            {
                StartCoroutine(CoOpenTreasureBox(count));
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format("无法打开宝箱，{0}".@_(), SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(result)), 2);
            }
        }

        /// <summary>
        /// On success the reward name is shown only when non-empty. The backpack list is then
        /// refreshed and the panel closed, and closing may refresh the list a second time.
        /// </summary>
        private IEnumerator CoOpenTreasureBox(byte count)
        {
            var co = StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.CoOpenTreasureBox(_item, count));
            yield return co.ActualCoroutine;
            if (co.ReturnValue == GameErrorCode.ERR_SUCCEED)
            {
                if (SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.GotTreasureName != string.Empty)
                {
                    SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format("获得[ff0000]{0}[-]。".@_(),
                        SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.GotTreasureName), ShowTipsDuringTime);
                }
                _backpackScript.RefreshListOnCurrentPos();
                btnExitDetails_Click(BtnExitDetails.gameObject);
            }
            else
            {
                Manager.ShowTipBox(string.Format("{0}".@_(), GameLogic.GetGameErrorCodeString(co.ReturnValue)), 4);

            }
        }


        /// <summary>
        /// 请求打开N(1-10)个宝箱
        /// </summary>
        private void OpenNTreasureBox(byte openNum, System.Action openTreasureBoxEnsureAction)
        {
            // When there is no key template, keyname is empty and keycount is 0, so every open
            // goes through the message box.
            PokemonItemTemplate keyTemplate = SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.GetOpenTreasureBoxRequireItem(_item);
            string keyname = keyTemplate == null ? string.Empty : keyTemplate.Name;
            int keycount = keyTemplate == null ? 0 : SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.ItemInventory.GetItemCount(keyTemplate.Id);
            // With enough keys the boxes open at once, with no confirmation and no
            // CheckOpenTreasureBox call.
            if (keycount >= openNum)
            {
                StartCoroutine(CoOpenTreasureBox(openNum));
                return;
            }
            else
            {
                var count = (openNum - keycount);
                // Charges only for the missing keys: opening 10 boxes with 4 keys at a per-box
                // price of 20 costs 6 × 20 = 120. Confirming runs openTreasureBoxEnsureAction.
                var realMoney = GameLogic.BackpackLogic.TreasureBoxTemplates[_item.TemplateId].RequireRealMoney * count;
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowMessageBox("打开宝箱".@_(), string.Format("您当前拥有{0}{1}把，可消耗{2}钻石开启{3}个{4}。".@_(), keyname, keycount, realMoney, openNum, _item.Template.Name),
                    "确定".@_(), "取消".@_(), false, false, false, openTreasureBoxEnsureAction);
                return;
            }
        }

        /// <summary>
        /// Reads the count from the player's inventory rather than from _item.Count and caps it at
        /// OpenNum: 4 boxes give 4 and 30 give 10. The byte cast cannot overflow because the value
        /// is at most 10.
        /// </summary>
        private void BtnUse10_Click(GameObject go)
        {
            if (_item.Template.Type == ItemType.TreasureBox)
            {
                _openTreasureBoxCount = (byte)Math.Min(OpenNum, SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.ItemInventory.GetItemCount(_item.TemplateId));
                OpenNTreasureBox(_openTreasureBoxCount, this.OpenTenTreasureBoxEnsure);
            }

        }

        /// <summary>
        /// CoUseItems reports the money gained through UseItemCallback, which shows the result and
        /// closes the panel; a failed check only shows a tip.
        /// </summary>
        private void UseItemEnsure()
        {
            var result = SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.CheckCanUseItems(_item);
            if (result == GameErrorCode.ERR_SUCCEED)
            {
                StartCoroutine(SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.CoUseItems(_item, this.UseItemCallback));
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format("无法使用道具，{0}".@_(), SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(result)), 2);
            }
        }

        /// <summary>
        /// Picks the tip by which amounts are positive: gold only, gold and diamonds, or diamonds
        /// only. With both at zero no tip appears, but the panel still closes.
        /// </summary>
        private void UseItemCallback(ulong gameMoney, uint realMoney)
        {
            if(gameMoney > 0)
            {
                if (realMoney == 0)
                {
                    SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format("获得{0}金币。".@_(), gameMoney), 2);
                }
                else
                {
                    SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format("获得{0}金币, {1}钻石。".@_(), gameMoney, realMoney), 2);
                }
            }
            else if(realMoney > 0)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format("获得{0}钻石。".@_(), realMoney), 2);
            }
            btnExitDetails_Click(BtnExitDetails.gameObject);
        }

        /// <summary>
        /// Checks and splits exactly one jewel of this template.
        /// </summary>
        private void btnSplit_Click(GameObject go)
        {
            var result = SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.CheckCanDisassembleJewel(_item.TemplateId, 1);
            if (result == GameErrorCode.ERR_SUCCEED)
            {
                StartCoroutine(CoSplit(1));
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format("{0}".@_(), SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(result)), 2);
            }
        }
        /// <summary>
        /// Splits min(count, SplitNum), e.g. 7 jewels give 7 and 25 give 10, the same number the
        /// batch button shows.
        /// </summary>
        private void BtnSplit10_Click(GameObject go)
        {
            uint num = 0;
            if (_item.Count >= SplitNum)
            {
                num = SplitNum;
            }
            else
            {
                num = (uint)_item.Count;
            }
            var result = SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.CheckCanDisassembleJewel(_item.TemplateId, num);
            if (result == GameErrorCode.ERR_SUCCEED)
            {
                StartCoroutine(CoSplit(num));
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format("{0}".@_(), SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(result)), 2);
            }
        }

        /// <summary>
        /// On success the panel closes; on failure it stays open and shows the error text.
        /// </summary>
        private IEnumerator CoSplit(uint num)
        {
            var co = StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.CoDisassembleJewel(_item, num));
            yield return co.ActualCoroutine;
            if (co.ReturnValue == GameErrorCode.ERR_SUCCEED)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox("分解成功".@_(), 2);
                btnExitDetails_Click(BtnExitDetails.gameObject);
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(co.ReturnValue), 2);
            }
        }

        /// <summary>
        /// Walks LootStages from last to first and opens the first reachable source: a stage entry
        /// counts when its SerialNum is below MaxStageNum, a tower entry when its Layer is at most
        /// DestinyTowerLayer. Entries with neither substring are skipped.
        /// </summary>
        private void btnJumpTo_Click(GameObject go)
        {
            string stageName = string.Empty;
            byte stageNum = 0;
            if (_item.Template.LootStages != null && _item.Template.LootStages.Count > 0)
            {

                // Example: for [stageA, stageB] with MaxStageNum 5, stageB (serial 8) fails, then
                // stageA (serial 3) passes and UI_Fight opens at stage 3.
                for (int index = _item.Template.LootStages.Count - 1; index >= 0; index--)
                {
                    if (_item.Template.LootStages[index].Contains("stage"))
                    {
                        var tmpStageTemplate = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<StageTemplate>(_item.Template.LootStages[index]);
                        var serialNum = tmpStageTemplate.SerialNum;
                        stageName = tmpStageTemplate.Name;
                        if (serialNum < SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.MaxStageNum)
                        {
                            ItemDropUIParameter param = new ItemDropUIParameter();
                            param.StageNum = serialNum;
                            UIEventHolder.OnCloseAllPanelAndOpenOne(
                                new global::Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs.ClosePanelEventArgs(
                                    "UI_Fight", param));
                            return;
                        }
                    }
                    else if (_item.Template.LootStages[index].Contains("destinytower"))
                    {
                        var destinyTemplate = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<DestinyTowerTemplate>(_item.Template.LootStages[index]);
                        stageNum = destinyTemplate.Layer;
                        if (stageNum <= SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.DestinyTowerLayer)
                        {
                            UIEventHolder.OnCloseAllPanelAndOpenOne(
                                new global::Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs.ClosePanelEventArgs(
                                    "UI_Tower", null));
                            return;
                        }
                    }
                }

                // Nothing was reachable. The loop ends on index 0, so when entry 0 is a stage or
                // tower, stageName or stageNum still hold entry 0's values for this tip.
                if (_item.Template.LootStages[0].Contains("stage"))
                {
                    SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format("道具将在{0}挑战BOSS后掉落。".@_(), stageName), 2);
                }
                else if (_item.Template.LootStages[0].Contains("destinytower"))
                {
                    SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format("道具将在命运之塔第{0}层掉落。".@_(), stageNum), 2);

                }
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox("无可掉落该道具的关卡".@_(), 2);
                
            }
            
        }

        /// <summary>
        /// Opens the equipment panel on its jewel level-up page for this item with this panel as
        /// parent; this panel stays open.
        /// </summary>
        private void BtnLevelup_Click(GameObject go)
        {
            StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_PlayerEquipmentGroup", this, new PlayerEquipmentUIParameter { ShowPage = PlayerEquipmentUIPages.JewelLevelup, JewelItemInfo = _item }));
        }

        /// <summary>
        /// Refreshes the backpack list only when the panel came from the backpack and the backpack
        /// flags a refresh, then hides this panel by its Id.
        /// </summary>
        private void btnExitDetails_Click(GameObject go)
        {
            if (_enmFromFlag == ItemUIParameter.FromFlag.Backpack && _backpackScript.NeedRefreshEquipmentBackpack)
            {
                _backpackScript.RefreshListOnCurrentPos();
            }
            SingletonMonoBehaviourBase<UIManager>.Instance.HideUI(this.Id);
        }

        #endregion
    }
}
