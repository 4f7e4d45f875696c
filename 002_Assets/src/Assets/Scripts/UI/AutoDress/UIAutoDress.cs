/*
 * Shows the one-click equipment change dialog. It lists up to ten old/new equipment pairs from
 * GameLogic.AutoDressLogic, lets the player choose per slot whether jewels move to the new item,
 * shows the total cost, and sends the change request. OnStartInternal runs InitUI, which sets up
 * text templates and finds the slots, before InitData, which fetches the list and fills the slots.
 * Each UIDressItem reports a toggle back through UpdateSelectDressState. That method flips
 * IsSwapJewel on the shared _dressList entry and recomputes the cost text. The same _dressList
 * object feeds the cost calculation, the pre-check and the request, so toggles reach the server
 * request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.AutoDress
{
    /// <summary>
    /// Dialog component; owns the change list and the slot rows, and closes itself once the request
    /// reports back.
    /// </summary>
    class UIAutoDress : UIBase
    {
        public UILabel BtnDressUILabel;

        public UILabel NeedRealMoneyTip;
        public UILabel DressTip1;
        public UILabel DressTip2;
        public UILabel NeedRealMoneyTip2;
        public GameObject RealMoneyIcon;

        /// <summary>
        /// Ten row components found under ScrollView/Grid as Item0..Item9; row i shows
        /// _dressList[i].
        /// </summary>
        List<UIDressItem> _dressItems = new List<UIDressItem>();

        private string _realMoneyTip;
        private string _realMoneyTip2;
        private string _dressTip1;
        private string _dressTip2;

        /// <summary>
        /// The list returned by GetAutoDressList, kept as one object; rows change its entries in
        /// place and every later cost or request call reads those changes.
        /// </summary>
        List<FastChangePlayerEquipmentInfo<PlayerEquipment>> _dressList;

        private void InitUI()
        {
            BtnDressUILabel.text = _("确认换装");

            // {0} is a hex colour inside NGUI colour brackets and {1} the real-money amount; "[-]"
            // ends the colour.
            _realMoneyTip = _("所需道具不足,需要花费[{0}]{1}[-]");
            _realMoneyTip2 = _("补足道具");

            // The two templates form one sentence across DressTip1 and DressTip2. Tip1 takes the
            // item count, then colour/count pairs for gold and silver; Tip2 takes a colour/count
            // pair for copper and one for game money.
            _dressTip1 = _("[ffe50f]本次换装{0}件,共需消耗[{1}]{2}[-]个金锤子,[{3}]{4}[-]个银锤子,");
            _dressTip2 = _("[ffe50f][{0}]{1}[-]个铜锤子,金币[{2}]{3}[-],原装备宝石将继承到新装备");

            Transform tran = transform.Find("ScrollView/Grid");
            // The prefab must contain Item0..Item9; a missing child makes Find return null and
            // GetComponent throw.
            for(int i = 0; i < 10; ++i)
                _dressItems.Add(tran.Find("Item" + i).GetComponent<UIDressItem>());
        }

        /// <summary>
        /// Finds the first entry whose new equipment has this part and stores the jewel choice on
        /// it. With no match nothing changes, but the tip is still rebuilt. Only the first entry
        /// per part can be updated this way.
        /// </summary>
        public void UpdateSelectDressState(PlayerEquipmentPart part, bool isSwapJewel)
        {
            FastChangePlayerEquipmentInfo<PlayerEquipment> info = null;

            foreach(FastChangePlayerEquipmentInfo<PlayerEquipment> tmpInfo in _dressList)
            {
                if(tmpInfo.NewPlayerEquipment.Template.Part == part)
                {
                    info = tmpInfo;
                    break;
                }
            }

            if(info != null)
            {
                info.IsSwapJewel = isSwapJewel;
            }

            // The cost is recomputed from the whole list, so the text reflects the flag just
            // stored.
            UpdateDressTip();
        }

        private void InitData()
        {
            // If the list has more than ten entries, only the first ten get rows, but the count in
            // the tip and the request still use every entry.
            _dressList = GameLogic.AutoDressLogic.GetAutoDressList();

            for(int i = 0; i < 10; ++i)
            {
                if(i < _dressList.Count)
                {
                    _dressItems[i].UpdateItem(_dressList[i].OldPlayerEquipment, _dressList[i].NewPlayerEquipment, _dressList[i].IsSwapJewel, this);
                }
                else
                {
                    // Unused rows are hidden rather than cleared.
                    _dressItems[i].gameObject.SetActive(false);
                }
            }

            UpdateDressTip();
        }

        /// <summary>
        /// Asks AutoDressLogic for the totals and the required item list, then colours each figure
        /// green (00ff00) when the player has enough and red (ff0000) when short.
        /// </summary>
        private void UpdateDressTip()
        {
            Player player = ClientApplication.Instance.CurrentPlayer;

            ulong totalCost_game_money = 0;
            uint totalCost_real_money = 0;
            List<TemplateWithCount> enhanceitemlist = null;

            GameLogic.AutoDressLogic.CalculateChangeEquipmentCost(player.ItemInventory, _dressList, 
                                                        out totalCost_game_money, out totalCost_real_money, 
                                                        out enhanceitemlist);

            int goldCount = 0;
            string goldColor = "00ff00";

            int silverCount = 0;
            string silverColor = "00ff00";

            int copperCount = 0;
            string copperColor = "00ff00";

            // Non-Compound templates are skipped, and so are ids other than the three below. If
            // one id appears twice, the later count replaces the earlier one.
            foreach(TemplateWithCount info in enhanceitemlist)
            {
                PokemonItemTemplate itemtemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(info.TemplateId);

                if(itemtemplate.Type != ItemType.Compound)
                    continue;

                // Checks the inventory against the required count; any result other than Success
                // turns that figure red.
                GameErrorCode error = ClientApplication.Instance.CurrentPlayer.ItemInventory.HasEnoughItem(info.TemplateId, info.Count);

                // Each of three fixed template ids fills one pair used below: item0157 copper,
                // item0158 silver, item0159 gold.
                if(info.TemplateId.Equals("item0157"))
                {
                    copperCount = info.Count;
                    if(error != GameErrorCode.Success)
                        copperColor = "ff0000";
                }
                else if(info.TemplateId.Equals("item0158"))
                {
                    silverCount = info.Count;
                    if(error != GameErrorCode.Success)
                        silverColor = "ff0000";
                }
                else if(info.TemplateId.Equals("item0159"))
                {
                    goldCount = info.Count;
                    if(error != GameErrorCode.Success)
                        goldColor = "ff0000";
                }
            }

            string _realMoneyColor = "00ff00";
            // Example: RealMoney 50 against a total of 80 shows the amount in red; at 80 or more
            // it stays green.
            if(ClientApplication.Instance.CurrentPlayer.RealMoney < totalCost_real_money)
                _realMoneyColor = "ff0000";

            NeedRealMoneyTip.text = string.Format(_realMoneyTip, _realMoneyColor, totalCost_real_money);
            NeedRealMoneyTip2.text = _realMoneyTip2;
            // The money icon is hidden when no real money is needed, though the labels are still
            // filled.
            RealMoneyIcon.SetActive(totalCost_real_money != 0);

            // Argument order matches _dressTip1: list count, gold colour and count, silver colour
            // and count.
            DressTip1.text = string.Format(_dressTip1, _dressList.Count, goldColor, goldCount, silverColor, silverCount);

            string _gameMoneyColor = "00ff00";
            if(ClientApplication.Instance.CurrentPlayer.GameMoney < totalCost_game_money)
                _gameMoneyColor = "ff0000";
            // Copper colour and count, then the game-money colour and total, matching _dressTip2.
            DressTip2.text = string.Format(_dressTip2, copperColor, copperCount, _gameMoneyColor, totalCost_game_money);
        }

        public void OnClickBtnClose()
        {
            Manager.HideUI(Id);
        }

        /// <summary>
        /// Runs the logic check first. On Success it sends the request. When game money is short,
        /// it offers the buy screen. When real money is short, it shows a tip and raises the
        /// need-more-money event. Any other error only shows a tip.
        /// </summary>
        public void OnClickBtnDress()
        {
            GameErrorCode error = GameLogic.AutoDressLogic.CheckCanChangeEquipment(_dressList);

            string errorTip = GameManager.Instance.GetGameErrorCodeString(error);

            if (error == GameErrorCode.Success)
            {
                // The coroutine runs on this component, so it stops if this object is deactivated
                // before it finishes, and DressCallBack is then not called.
                StartCoroutine(GameLogic.AutoDressLogic.CoSendAutoDressRequest(_dressList, DressCallBack));
            }
            else if (error == GameErrorCode.NoEnoughGameMoney)
            {
                // The first callback opens UI_BuyGameMoney with this dialog as its parameter; the
                // second is null.
                UIManager.Instance.ShowMessageBox(_("友情提示"), errorTip, _("购买"), _("取消"),
                    false, false, false, 
                    () => { StartCoroutine(UIManager.Instance.CoShowUI("UI_BuyGameMoney", this)); }, 
                        null);
            }
            else if (error == GameErrorCode.NoEnoughRealMoney)
            {
                Manager.ShowTipBox(errorTip, 2.0f);

                // Lets other listeners react to the shortage beyond this dialog's tip.
                Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders.LogicEventHolder.OnNeedMoreRealMoney();
            }
            else
            {
                Manager.ShowTipBox(errorTip, 2.0f);
            }
        }

        /// <summary>
        /// Shows a success text or the error's text, then closes the dialog whatever the result.
        /// </summary>
        private void DressCallBack(GameErrorCode gec)
        {
            Manager.ShowTipBox(gec == GameErrorCode.Success ? _("一键换装成功!") : GameManager.Instance.GetGameErrorCodeString(gec), 2.0f);

            Manager.HideUI(Id);
        }

        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        protected override void OnEnableInternal()
        {
        }

        /// <summary>
        /// InitUI must run before InitData, because InitData indexes _dressItems and UpdateDressTip
        /// formats the templates set in InitUI.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            InitUI();

            InitData();

            BindEvent();
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
            UnBindEvent();
        }

        /// <summary>
        /// Wires the buttons by child names BtnDress and BtnClose; the prefab must contain both.
        /// </summary>
        protected override void InitializeComponents()
        {
            UIEventListener.Get(transform.Find("BtnDress").gameObject).onClick = go => OnClickBtnDress();
            UIEventListener.Get(transform.Find("BtnClose").gameObject).onClick = go => OnClickBtnClose();
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        private void BindEvent()
        {
        }

        private void UnBindEvent()
        {
        }
    }

    /// <summary>
    /// One row showing old equipment (Src*, or empty) against new equipment (Des*), with a
    /// jewel-transfer toggle. It loads both icons asynchronously and releases them when destroyed.
    /// </summary>
    class UIDressItem : ExtendedMonoBehaviour
    {
        public GameObject SrcItem;
        public UISprite SrcEmpty;
        public UITexture SrcIcon;
        public UISprite SrcBg;
        public UITexture SrcBorder;
        public UISprite SrcBorder6;
        public UILabel SrcPartName;
        public UILabel SrcLevel;
        public UILabel SrcForceLevel;
        public UISprite SrcEffectFrame;
        public UISprite SrcEffectCenter;
        public UITable SrcJewelUITable;

        public UITexture DesIcon;
        public UISprite DesBg;
        public UITexture DesBorder;
        public UISprite DesBorder6;
        public UILabel DesLevel;
        public UILabel DesForceLevel;
        public UISprite DesEffectFrame;
        public UISprite DesEffectCenter;
        public UITable DesJewelUITable;

        public UISprite SelectBg;
        public UISprite SelectTag;

        private UIAutoDress _autoDress;
        /// <summary>
        /// Set from the new equipment in UpdateItem; it is the key the dialog uses to find this
        /// row's list entry.
        /// </summary>
        private PlayerEquipmentPart _part = PlayerEquipmentPart.Cloth;

        private void Awake()
        {
            // SelectBg must carry a UIEventListener; clicks on it toggle the jewel choice.
            SelectBg.transform.GetComponent<UIEventListener>().onClick += OnClickSelectTag;
        }

        /// <summary>
        /// SelectTag.enabled is the row's stored state; the new value is passed straight to the
        /// dialog.
        /// </summary>
        public void OnClickSelectTag(GameObject go)
        {
            if(SelectTag.enabled)
            {
                SelectTag.enabled = false;
            }
            else
            {
                SelectTag.enabled = true;
            }

            _autoDress.UpdateSelectDressState(_part, SelectTag.enabled);
        }

        /// <summary>
        /// newEquipment must not be null, since it is read without a check. A null oldEquipment
        /// shows an empty source side.
        /// </summary>
        public void UpdateItem(PlayerEquipment oldEquipment, PlayerEquipment newEquipment, bool dressWithJewel, UIAutoDress autoDress)
        {
            _autoDress = autoDress;
            _part = newEquipment.Template.Part;

            // Both sprites follow the initial flag; later clicks change only SelectTag.
            if(dressWithJewel)
            {
                SelectBg.enabled = true;
                SelectTag.enabled = true;
            }
            else
            {
                SelectBg.enabled = false;
                SelectTag.enabled = false;
            }

            if(oldEquipment != null)
            {
                SrcEmpty.enabled = false;

                SrcForceLevel.text = "+" + oldEquipment.EnhanceLevel;
                string name = CommonUtility.GetEquipPartName(oldEquipment.Template.Part);
                // Two part names are replaced with shorter forms; all others pass through
                // unchanged.
                if(name == "主手武器")
                    name = "主手";
                else if(name == "副手武器")
                    name = "副手";

                SrcPartName.text = name;
                SrcLevel.text = "LV" + oldEquipment.Template.Level;
                CommonUtility.SetBorderColor(UIBase.HSBShader, SrcBorder, SrcBorder6, oldEquipment.Template.Rarity);
                // Normal hides both effects, FrameEffect shows the frame only, and AllEffect shows
                // both; any other value leaves them as they were.
                switch(oldEquipment.GetAttribType())
                {
                    case EquipAttribType.Normal:
                        SrcEffectFrame.gameObject.SetActive(false);
                        SrcEffectCenter.gameObject.SetActive(false);
                        break;
                    case EquipAttribType.FrameEffect:
                        SrcEffectFrame.gameObject.SetActive(true);
                        SrcEffectCenter.gameObject.SetActive(false);
                        break;
                    case EquipAttribType.AllEffect:
                        SrcEffectFrame.gameObject.SetActive(true);
                        SrcEffectCenter.gameObject.SetActive(true);
                        break;
                }

                string item_picture_url = oldEquipment.Template.PictureSmall;
                // On a failed load the icon keeps whatever texture it had.
                StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(item_picture_url,
                    (id, o, data, result, state) =>
                    {
                        if (result != ResourceLoadResult.Success)
                        {
                            return;
                        }

                        SrcIcon.mainTexture = o;
                    }));


                CommonUtility.SetEquipDiamondInfo(SrcJewelUITable, true, oldEquipment);
            }
            else
            {
                // With no old equipment, the whole source block is hidden, its labels are cleared
                // and no icon is loaded.
                SrcItem.SetActive(false);
                SrcForceLevel.text = string.Empty;
                SrcPartName.text = string.Empty;
                SrcLevel.text = string.Empty;
            }

            // The destination side is filled the same way as the source, for every row.
            DesForceLevel.text = "+" + newEquipment.EnhanceLevel;
            DesLevel.text = "LV" + newEquipment.Template.Level;
            CommonUtility.SetBorderColor(UIBase.HSBShader, DesBorder, DesBorder6, newEquipment.Template.Rarity);
            switch (newEquipment.GetAttribType())
            {
                case EquipAttribType.Normal:
                    DesEffectFrame.gameObject.SetActive(false);
                    DesEffectCenter.gameObject.SetActive(false);
                    break;
                case EquipAttribType.FrameEffect:
                    DesEffectFrame.gameObject.SetActive(true);
                    DesEffectCenter.gameObject.SetActive(false);
                    break;
                case EquipAttribType.AllEffect:
                    DesEffectFrame.gameObject.SetActive(true);
                    DesEffectCenter.gameObject.SetActive(true);
                    break;
            }

            string item_picture_url2 = newEquipment.Template.PictureSmall;
            StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(item_picture_url2,
                (id, o, data, result, state) =>
                {
                    if (result != ResourceLoadResult.Success)
                    {
                        return;
                    }
                    DesIcon.mainTexture = o;
                }));

            CommonUtility.SetEquipDiamondInfo(DesJewelUITable, true, newEquipment);
        }

        /// <summary>
        /// Each loaded icon is detached from its widget before ResourceManager destroys it. Widgets
        /// with no texture are skipped, for example the source icon of an empty slot.
        /// </summary>
        private void OnDestroy()
        {
            if (SrcIcon.mainTexture != null)
            {
                Texture tex = SrcIcon.mainTexture;
                SrcIcon.mainTexture = null;
                ResourceManager.Instance.DestroyCachedResource(tex);
            }

            if (DesIcon.mainTexture != null)
            {
                Texture tex = DesIcon.mainTexture;
                DesIcon.mainTexture = null;
                ResourceManager.Instance.DestroyCachedResource(tex);
            }
        }
    }
}
