/*
 * A page that moves relic attributes from one piece of equipment (Src) to another (Des) and shows
 * the gold the move costs. InitCallbacks must run first, because every page change goes through
 * the stored show-page callback. OnStartInternal takes both pieces from a
 * PlayerEquipmentUIParameter. It then runs InitUi, ResetUi and InitData, which fill the icons,
 * borders, jewel tables, attribute text and cost. Clicking the Des slot either clears the chosen
 * target or opens the RelicChoose page with a filtered list. The inherit button checks the pair
 * locally, sends the request, and applies the result in InheritCallBack. The icon textures loaded
 * from the resource cache are kept in two fields and released on reset, on clearing the target,
 * and on destroy.
 */
using System;
using System.Collections;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using IFilter = Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters.IFilter<Dalnolio.Pokemon.ClientLibrary.Core.Entities.PlayerEquipment>;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    class UIEquipInheritRelic : UIBase, IPlayerEquipmentUIGroupMember
    {
        public UITable IconJewelSrcUITable; //神器的传家宝镶嵌数量
        public UITable IconJewelDesUITable; //神器的传家宝镶嵌数量
        public UISprite ItemSrcIconBgUISprite;
        public UITexture ItemSrcIconUITexture;
        public UITexture ItemSrcBorderUITexture;
        public UISprite ItemSrcBorder6UISprite;
        public UISprite ItemSrcEffectFrameSprite; //品质左三角
        public UISprite ItemSrcEffectCentreSprite; //方块
        public UISprite ItemDesIconBgUISprite;
        public UITexture ItemDesIconUITexture;
        public UITexture ItemDesBorderUITexture;
        public UISprite ItemDesBorder6UISprite;
        public UISprite ItemDesEmptyUISprite;
        public UILabel ItemSrcLevelUILabel;
        public UILabel ItemSrcPartUILabel;
        public UILabel TipUILabel; //传承提示
        public UILabel DescTitleUILabel; //神器属性：
        public UILabel DescUILabel; //神器属性
        public UILabel GoldUILabel; //金币消耗
        /// <summary>
        /// The two loaded icon textures are kept so they can be returned with DestroyCachedResource
        /// and not just dropped.
        /// </summary>
        private Texture2D _srcIconTexture2D;
        private Texture2D _desIconTexture2D;
        private PlayerEquipment _dataEquipmentSrc;
        /// <summary>
        /// Null means no target is chosen yet; the Des slot then shows its empty sprite, and the
        /// inherit button refuses to send.
        /// </summary>
        private PlayerEquipment _dataEquipmentDes;
        private Action _closeCallback;
        /// <summary>
        /// Both the close button and the page's other navigation go through this callback, so it
        /// must be set before any click arrives.
        /// </summary>
        private Action<IUIParameter> _showOtherPageCallback;

        //释放Src的资源
        private void FreeSrcRes()
        {
            // The widget is cleared before the texture is destroyed, so it never refers to a
            // released texture. The null check makes repeated calls harmless.
            ItemSrcIconUITexture.mainTexture = null;
            if (_srcIconTexture2D != null)
            {
                ResourceManager.Instance.DestroyCachedResource(_srcIconTexture2D);
                _srcIconTexture2D = null;
            }
        }

        //释放Des的资源
        private void FreeDesRes()
        {
            // Same order as FreeSrcRes: clear the widget first, then release the cached texture
            // once and forget it.
            ItemDesIconUITexture.mainTexture = null;
            if (_desIconTexture2D != null)
            {
                ResourceManager.Instance.DestroyCachedResource(_desIconTexture2D);
                _desIconTexture2D = null;
            }
        }

        //初始化界面
        private void InitUi()
        {
            TipUILabel.text = _("同部位的装备之间神器属性可以传承");
            DescTitleUILabel.text = _("传承属性：");
        }

        //重置界面
        private void ResetUi()
        {
            // Returns every widget to its empty state, so nothing from an earlier start remains
            // before InitData fills the page again.
            FreeSrcRes();
            FreeDesRes();
            CommonUtility.SetEquipDiamondInfo(IconJewelSrcUITable, false, null);
            CommonUtility.SetEquipDiamondInfo(IconJewelDesUITable, false, null);
            ItemSrcLevelUILabel.text = String.Empty;
            ItemSrcPartUILabel.text = String.Empty;
            DescUILabel.text = String.Empty;
            GoldUILabel.text = String.Empty;
            ItemSrcBorderUITexture.enabled = false;
            ItemSrcBorder6UISprite.enabled = false;
            ItemSrcEffectFrameSprite.gameObject.SetActive(false);
            ItemSrcEffectCentreSprite.gameObject.SetActive(false);
            ItemDesBorderUITexture.enabled = false;
            ItemDesBorder6UISprite.enabled = false;
            // The Des slot starts as empty; SetItemDesInfo hides this sprite only when a Des item
            // exists.
            ItemDesEmptyUISprite.enabled = true;
        }

        //初始化数据
        private void InitData()
        {
            // InitData reads _dataEquipmentSrc without a null check, so a Src item must have been
            // supplied.
            CommonUtility.SetEquipDiamondInfo(IconJewelSrcUITable, true, _dataEquipmentSrc);

            string pictureSmall = _dataEquipmentSrc.Template.PictureSmall;
            // The icon loads asynchronously. If loading does not report Completed, the icon stays
            // blank, as ResetUi left it.
            StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(pictureSmall, (texId, o, v, result, data) =>
            {
                if (result != ResourceLoadResult.Completed)
                    return;
                _srcIconTexture2D = o;
                ItemSrcIconUITexture.mainTexture = _srcIconTexture2D;
            }, true, false, false, null));

            var equipTemplate = _dataEquipmentSrc.Template;
            SpriteTools.Instance.SetIconBGByRarity(ItemSrcIconBgUISprite, equipTemplate.Rarity);
            CommonUtility.SetBorderColor(HSBShader, ItemSrcBorderUITexture, ItemSrcBorder6UISprite, equipTemplate.Rarity);

            var type = _dataEquipmentSrc.GetAttribType();
            // StrUp hides both effect sprites, LucUp shows only the frame, and Relic shows both.
            // Any other type keeps the hidden state set by ResetUi.
            switch (type)
            {
                case EquipAttribType.StrUp:
                    ItemSrcEffectFrameSprite.gameObject.SetActive(false);
                    ItemSrcEffectCentreSprite.gameObject.SetActive(false);
                    break;
                case EquipAttribType.LucUp:
                    ItemSrcEffectFrameSprite.gameObject.SetActive(true);
                    ItemSrcEffectCentreSprite.gameObject.SetActive(false);
                    break;
                case EquipAttribType.Relic:
                    ItemSrcEffectFrameSprite.gameObject.SetActive(true);
                    ItemSrcEffectCentreSprite.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }

            SetItemDesInfo();

            // For example, a template Level of 30 shows "LV30".
            ItemSrcLevelUILabel.text = "LV" + equipTemplate.Level.ToString();
            ItemSrcPartUILabel.text = CommonUtility.GetEquipPartName(equipTemplate.Part);
            var attrDesc = String.Empty;
            // Each relic attribute becomes "description value%". A newline goes only between
            // entries, so two entries with values 5 and 12 give "descA 5%\ndescB 12%". No
            // attributes leaves the label empty.
            foreach (var attribute in _dataEquipmentSrc.RelicAttributes)
            {
                var attributeTemplate = TemplateManager.Instance.FindTemplateFromCache<RelicAttributeTemplate>(attribute.Value.TemplateId);
                if (attrDesc != String.Empty)
                {
                    attrDesc += "\n";
                }
                attrDesc += attributeTemplate.Description + " " + attribute.Value.AttributeValue + "%";
            }

            DescUILabel.text = attrDesc;

            //金币消耗
            uint gold = PlayerEquipmentLogic.GetInheritRelicCost(_dataEquipmentSrc);
            // The player's gold is only displayed here; whether it is enough is decided by
            // CheckCanInheritRelicEquipment or by the request result.
            ulong playerGold = ClientApplication.Instance.CurrentPlayer.GameMoney;
            GoldUILabel.text = _("金币消耗：") + gold + " (" + _("当前拥有：") + playerGold + ")";
        }

        //设置传承属性界面
        private void SetItemDesInfo()
        {
            // With no target, only the background is hidden. The jewel table, borders and empty
            // sprite stay as ResetUi set them.
            if (null == _dataEquipmentDes)
            {
                ItemDesIconBgUISprite.enabled = false;
                return;
            }

            ItemDesIconBgUISprite.enabled = true;
            SpriteTools.Instance.SetIconBGByRarity(ItemDesIconBgUISprite, _dataEquipmentDes.Template.Rarity);

            CommonUtility.SetEquipDiamondInfo(IconJewelDesUITable, true, _dataEquipmentDes);
            string pictureSmall = _dataEquipmentDes.Template.PictureSmall;
            // The Des icon is loaded the same way as the Src icon; a failed load leaves the Des
            // icon blank.
            StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, int>(pictureSmall, (texId, o, v, result, data) =>
            {
                if (result != ResourceLoadResult.Completed)
                    return;
                _desIconTexture2D = o;
                ItemDesIconUITexture.mainTexture = _desIconTexture2D;
            }, true, false, false, 0));

            var quality = _dataEquipmentDes.Template.Rarity;
            CommonUtility.SetBorderColor(HSBShader, ItemDesBorderUITexture, ItemDesBorder6UISprite, quality);
            ItemDesEmptyUISprite.enabled = false;
        }

        //点击传承属性
        public void OnClickItemDes()
        {
            // The slot acts as a toggle. A chosen target is cleared and its texture released;
            // otherwise the chooser page opens.
            if (null != _dataEquipmentDes)
            {
                ItemDesIconBgUISprite.enabled = false;
                CommonUtility.SetEquipDiamondInfo(IconJewelDesUITable, false, null);
                ItemDesBorderUITexture.enabled = false;
                ItemDesBorder6UISprite.enabled = false;
                ItemDesEmptyUISprite.enabled = true;
                FreeDesRes();
                _dataEquipmentDes = null;
                return;
            }

            // The filter is built as a chain in which each new filter takes the previous one as
            // its input. It starts empty, then narrows to Normal relics and to the Src item's
            // part.
            IFilter filter = new EmptyFilter();
            filter = new RelicFilter(filter, PlayerEquipmentOperations.RelicType.Normal);
            filter = new PartFilter(filter, _dataEquipmentSrc.Template.Part);
            var currentEquipment = ClientApplication.Instance.CurrentPlayer.PlayerEquipments;
            // The equipped item for this part is appended only when the player has one there, so
            // the indexer is never read for a missing part.
            if (currentEquipment.ContainsKey(_dataEquipmentSrc.Template.Part))
            {
                filter =
                    new AppendFilter(filter,
                        new System.Collections.Generic.List<PlayerEquipment>()
                        {currentEquipment[_dataEquipmentSrc.Template.Part]});
            }
            filter = new SortFilter(filter, false);
            var filter1 = filter;
            // The last filter in the chain is given the Src Id, so the Src item cannot be picked
            // as its own target.
            filter =
                new ExcludeFilter(filter1,
                    new System.Collections.Generic.HashSet<Guid>() {_dataEquipmentSrc.Id});
            // The chooser gets the Src item and the filter, and RelicInherit is recorded as its
            // previous page.
            _showOtherPageCallback.Invoke(new PlayerEquipmentUIParameter()
            {
                ShowPage = PlayerEquipmentUIPages.RelicChoose,
                Equipment = _dataEquipmentSrc,
                EquipmentFilter = filter,
                PreviousPage = PlayerEquipmentUIPages.RelicInherit,
            });
        }

        /// <summary>
        /// Handles the result of the inherit request. A NoEnoughGold error opens a message box
        /// whose confirm action shows the UI_BuyGameMoney page; any other error shows a 2-second
        /// tip.
        /// </summary>
        private void InheritCallBack(GameErrorCode gameErrorCode)
        {
            if (gameErrorCode != GameErrorCode.Success)
            {
                var tipString = SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(gameErrorCode);
                if (GameErrorCode.NoEnoughGold == gameErrorCode)
                {
                    SingletonMonoBehaviourBase<UIManager>.Instance.ShowMessageBox(_("友情提示"), tipString, _("购买"),
                        _("取消"), false, false, false,
                        () =>
                        {
                            StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_BuyGameMoney", this,
                                null, false));
                        }, null);
                }
                else
                {
                    Manager.ShowTipBox(tipString, 2.0f);
                }
            }
            else
            {
                // The local state changes only after the request reports Success. After that, the
                // page switches to the List page on the Src item.
                PlayerEquipmentLogic.InheritRelicEquipment(_dataEquipmentSrc, _dataEquipmentDes);
                _showOtherPageCallback.Invoke(new PlayerEquipmentUIParameter
                                             {
                                                 ShowPage = PlayerEquipmentUIPages.List,
                                                 Equipment = _dataEquipmentSrc
                                             });
                // The equipped-update event fires only when the Src item is worn, and it is keyed
                // by its part. The inventory-changed event fires in either case.
                if (_dataEquipmentSrc.IsEquipped)
                {
                    var callbackSender = _dataEquipmentSrc.Template.Part;
                    UIEventHolder.OnUpdatePlayerEquipFinished(callbackSender);
                }
                LogicEventHolder.OnPlayerEquipmentInventroyChanged(_dataEquipmentSrc, false);
                Manager.ShowTipBox(_("神器传承成功!"), 2.0f);
            }
        }

        public void OnClickBtnInherit()
        {
            // Without a target, no check or request is made.
            if (null == _dataEquipmentDes)
            {
                Manager.ShowTipBox(_("请选择神器传承对象!"), 2.0f);
                return;
            }

            // The pair is checked locally before sending. An error found here, even NoEnoughGold,
            // shows only the plain tip and not the buy prompt used in InheritCallBack.
            var err = PlayerEquipmentLogic.CheckCanInheritRelicEquipment(_dataEquipmentSrc, _dataEquipmentDes);
            if (err == GameErrorCode.Success)
            {
                StartCoroutine(PlayerEquipmentLogic.CoSendInheritRelicEquipment(_dataEquipmentSrc.Id,
                    _dataEquipmentDes.Id, InheritCallBack));
            }
            else
            {
                var tipString = SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(err);
                Manager.ShowTipBox(tipString, 2.0f);
            }

        }

        public void OnClickBtnClose()
        {
            // Close returns to the List page with the Src item still selected, through the
            // page-switch callback.
            _showOtherPageCallback.Invoke(new PlayerEquipmentUIParameter()
            {
                ShowPage = PlayerEquipmentUIPages.List,
                Equipment = _dataEquipmentSrc,
            });
        }

        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        protected override void OnEnableInternal()
        {
        }

        /// <summary>
        /// If param is not a PlayerEquipmentUIParameter, both fields keep whatever they held
        /// before, and InitData uses those values.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            var architectureParameter = param as PlayerEquipmentUIParameter;
            if (null != architectureParameter)
            {
                _dataEquipmentSrc = architectureParameter.Equipment;
                _dataEquipmentDes = architectureParameter.Equipment2;
            }
            
            // The order matters. InitData must follow ResetUi, because ResetUi clears the labels,
            // hides the effect sprites and releases the old textures that InitData replaces.
            InitUi();
            ResetUi();
            InitData();
        }

        protected override void OnDisableInternal()
        {

        }

        protected override void OnDestroyInternal()
        {
            // Both cached textures are released when the page is destroyed, so neither is held
            // after the widgets are gone.
            FreeSrcRes();
            FreeDesRes();
        }

        protected override void InitializeComponents()
        {
            // the handlers the page's prefab wired
            UIEventListener.Get(transform.Find("ItemDes").gameObject).onClick = go => OnClickItemDes();
            // Each handler ignores the clicked GameObject and calls the matching method directly.
            UIEventListener.Get(transform.Find("BtnInherit").gameObject).onClick = go => OnClickBtnInherit();
            UIEventListener.Get(transform.Find("BtnClose").gameObject).onClick = go => OnClickBtnClose();
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            // No loading is needed before start, so the coroutine finishes at once.
            yield break;
        }

        /// <summary>
        /// Stores both callbacks. The click handlers and InheritCallBack use the show-page
        /// callback.
        /// </summary>
        public void InitCallbacks(Action closeCallback, Action<IUIParameter> showOtherPageCallback)
        {
            _closeCallback = closeCallback;
            _showOtherPageCallback = showOtherPageCallback;
        }
    }
}
