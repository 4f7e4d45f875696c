/*
 * Extends the jewel socket view with inlay-screen behaviour driven by the state of the
 * UIPlayerEquJewelInlay singleton. The SetName override, reached through the base UpdateData,
 * rewrites the name text. It shows at most one marker (select sprite, punch sprite or level-up
 * button), depending on whether the socket is closed, empty or filled and whether the panel is in
 * level-up mode. A click opens the jewel picker or the jewel detail page. For a closed socket it
 * runs the drill checks and dialogs that end in CoDrillPlayerEquipmentEnsure. The level-up button
 * reports through a callback supplied by InitShowOtherPageCallback.
 */
using System;
using System.Collections;
using Assets.Scripts.UI.Tools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    internal class UIPlayerEquJewelBaseInlay : UIPlayerEquJewelBase
    {
        public UISprite SprSelect;

        public UISprite SprPunch;

        /// <summary>
        /// 未镶嵌标识
        /// </summary>
        public UILabel LblNotInlay;
        /// <summary>
        /// 珠宝升级按钮
        /// </summary>
        public UIButton BtnLevelup;

        /// <summary>
        /// 显示其他页(升级)回调
        /// </summary>
        private Action<IUIParameter> _showOtherPageCallback;

        /// <summary>
        /// Localised captions are set once here; the level-up button's caption is found through its
        /// child named Label.
        /// </summary>
        private void Awake()
        {
            LblNotInlay.text = _("未镶嵌");
            UIEventListener.Get(BtnLevelup.gameObject).onClick = BtnLevelup_Click;
            BtnLevelup.transform.FindChild("Label").GetComponent<UILabel>().text = _("升级");
        }

        /// <summary>
        /// All four markers are hidden first, so after a refresh only the one chosen below stays
        /// visible. Every non-null branch overwrites lblName.text, so the plain name set by the
        /// base remains only when there is no jewel.
        /// </summary>
        protected override void SetName(string jewelName)
        {
            base.SetName(jewelName);
            UITools.Instance.HideGameObject(SprSelect.gameObject, SprPunch.gameObject, LblNotInlay.gameObject, BtnLevelup.gameObject);
            // A null jewel stops here with every marker hidden.
            if (_playerEquipmentJewel == null)
            {
                return;
            }

            if (_playerEquipmentJewel.IsOpened)
            {
                // An empty opened socket shows the punch sprite in level-up mode and the select
                // sprite otherwise. Its text is blank except in level-up mode.
                if (_playerEquipmentJewel.JewelId.Equals(string.Empty))
                {
                    // 未镶嵌
                    lblName.text = string.Format(UIPlayerEquJewelInlay.Instance.IsClickJewelLevelupButton ? _("未镶嵌") : _(string.Empty));

                    if (UIPlayerEquJewelInlay.Instance.IsClickJewelLevelupButton)
                    {
                        UITools.Instance.ShowGameObject(SprPunch.gameObject);
                    }
                    else
                    {
                        UITools.Instance.ShowGameObject(SprSelect.gameObject);
                    }
                }
                else
                {
                    // 有珠宝
                    string targetAttrDescriptions = string.Empty;
                    // Appends each attribute description on its own line inside an NGUI red colour
                    // block. For two entries A and B the suffix is "\n[ff0000]A\nB\n[-]", placed
                    // after the item name. With no descriptions the label holds only the name.
                    if (_playerEquipmentJewel.JewelTemplateData.AttributeDescriptions != null &&
                        _playerEquipmentJewel.JewelTemplateData.AttributeDescriptions.Count > 0)
                    {
                        targetAttrDescriptions = "\n[ff0000]";
                        foreach (string attributeDescription in _playerEquipmentJewel.JewelTemplateData.AttributeDescriptions)
                        {
                            targetAttrDescriptions += attributeDescription;
                            targetAttrDescriptions += "\n";
                        }

                        targetAttrDescriptions += "[-]";
                    }

                    lblName.text = string.Format(_("{0}{1}"), _playerEquipmentJewel.ItemTemplateData.Name, targetAttrDescriptions);
                    // Only filled sockets can show the level-up button, and only in level-up mode.
                    if (UIPlayerEquJewelInlay.Instance.IsClickJewelLevelupButton)
                    {
                        UITools.Instance.ShowGameObject(BtnLevelup.gameObject);
                    }
                }
            }
            else
            {
                // 没开孔
                lblName.text = string.Format(UIPlayerEquJewelInlay.Instance.IsClickJewelLevelupButton ? _("未镶嵌") : _("点击钻孔"));
                // A closed socket shows the punch sprite in both modes; only its text changes.
                UITools.Instance.ShowGameObject(SprPunch.gameObject);
            }
        }

        /// <summary>
        /// NGUI delivers the click to this method by name. In level-up mode clicks on the socket do
        /// nothing, which leaves BtnLevelup as the only action. In every other case the position is
        /// recorded on the inlay panel before branching, including on the drill path.
        /// </summary>
        private void OnClick()
        {
            if (UIPlayerEquJewelInlay.Instance.IsClickJewelLevelupButton)
            {
                return;
            }

            UIPlayerEquJewelInlay.Instance.CurrentPosition = _playerEquipmentJewel.Position;
            if (_playerEquipmentJewel.IsOpened)
            {
                // 已经开孔
                if (_playerEquipmentJewel.JewelId.Equals(string.Empty))
                {
                    // 空洞口选珠宝
                    UITools.Instance.HideGameObject(UIPlayerEquJewelInlay.Instance.tfmJewelInlay.gameObject);
                    UITools.Instance.ShowGameObject(UIPlayerEquJewelInlay.Instance.tfmJewelSelect.gameObject);

                    // The count passed to wcieContent.Init is read from JewelList after
                    // SetJewelList has run.
                    SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.SetJewelList();

                    UIPlayerEquJewelInlay.Instance.wcieContent.Init(
                        SingletonMonoBehaviourBase<GameManager>.Instance.BackpackLogic.JewelList.Count);
                }
                else
                {
                    // 珠宝详细信息
                    UIPlayerEquJewelInlay.Instance.OpenJewelDetailPage();
                }
            }
            else
            {
                // 没开孔
                // 锤子道具
                var drillItem =
                    SingletonMonoBehaviourBase<GameManager>.Instance.PlayerEquipmentLogic.GetDrillItem(
                        UIPlayerEquJewelInlay.Instance.PlayerEquipment, _playerEquipmentJewel.Position);
                // 需要金币
                ulong needGameMoney =
                    SingletonMonoBehaviourBase<GameManager>.Instance.PlayerEquipmentLogic.GetDrillGameMoneyCost(
                        UIPlayerEquJewelInlay.Instance.PlayerEquipment, _playerEquipmentJewel.Position);
                // Fallback name used in the dialogs when the drill item has no template.
                string drillItemName = _("锤子");
                // 打孔条件检测
                GameErrorCode checkCanDrill =
                   SingletonMonoBehaviourBase<GameManager>.Instance.PlayerEquipmentLogic.CheckCanDrillPlayerEquipment(
                       UIPlayerEquJewelInlay.Instance.PlayerEquipment, _playerEquipmentJewel.Position);
                // Only Success leads to a confirmation dialog. NotEnoughGameMoney offers the gold
                // shop and ProductNotEnoughWithRealMoney offers recharge. Any other code shows a
                // two-second tip with the error text.
                if (checkCanDrill == GameErrorCode.Success)
                {
                    // Each cost fragment is empty when no gold is needed or the drill item has no
                    // template. With 500 gold and an item named H, the confirmation shows the gold
                    // fragment followed by the item fragment, each with its number or name in a
                    // red tag.
                    string drillPlayerEquipmentCost = needGameMoney > 0
                        ? string.Format(_("花费[ff0000]{0}[-]金币"), needGameMoney)
                        : string.Empty;

                    string prodUseCost = drillItem.Template == null
                        ? string.Empty
                        : string.Format(_("使用[ff0000]{0}[-]"), drillItem.Template.Name);

                    // DrillNeedRealMoney is read after CheckCanDrillPlayerEquipment. When it is
                    // positive, the dialog asks to spend that many diamonds, naming the missing
                    // item instead of listing gold and item costs. Both dialogs confirm into
                    // DrillPlayerEquipmentEnsure.
                    if (SingletonMonoBehaviourBase<GameManager>.Instance.PlayerEquipmentLogic.DrillNeedRealMoney > 0)
                    {
                        // 显示需要钻石提示窗口
                        SingletonMonoBehaviourBase<UIManager>.Instance.ShowMessageBox(
                            _("装备打孔"),
                            string.Format(_("{0}不足，是否花费{1}钻石打孔？"),
                                drillItem.Template == null ? drillItemName : drillItem.Template.Name,
                                SingletonMonoBehaviourBase<GameManager>.Instance.PlayerEquipmentLogic.DrillNeedRealMoney),
                            _("确定"),
                            _("取消"),
                            false,
                            false, // 不显示着急购买
                            false,
                            DrillPlayerEquipmentEnsure,
                            null
                            );
                    }
                    else
                    {
                        SingletonMonoBehaviourBase<UIManager>.Instance.ShowMessageBox(
                            _("装备打孔"),
                            string.Format(_("确认{0}{1}打孔？"), drillPlayerEquipmentCost, prodUseCost),
                            _("确定"),
                            _("取消"),
                            false,
                            false, // 不显示着急购买
                            false,
                            DrillPlayerEquipmentEnsure,
                            null
                            );
                    }
                }
                else
                {
                    if (checkCanDrill == GameErrorCode.NotEnoughGameMoney)
                    {
                        // 显示不足提示窗口
                        SingletonMonoBehaviourBase<UIManager>.Instance.ShowMessageBox(
                            _("金币不足"),
                            _("金币不足，是否前往购买金币？"),
                            _("确定"),
                            _("取消"),
                            false,
                            false, // 不显示着急购买
                            true,
                            JumpToBuyGameMoney,
                            null
                           );
                    }
                    else if (checkCanDrill == GameErrorCode.ProductNotEnoughWithRealMoney)
                    {
                        // The message names the missing drill item, or the fallback name, and adds
                        // the error text for the returned code.
                        SingletonMonoBehaviourBase<UIManager>.Instance.ShowMessageBox(
                            _("装备打孔"),
                            string.Format(_("[ff0000]{0}[-]不足且{1}，是否前往充值？"),
                                drillItem.Template == null
                                    ? drillItemName
                                    : drillItem.Template.Name,
                                SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(checkCanDrill)),
                            _("确定"),
                            _("取消"),
                            false,
                            false, // 不显示着急购买
                            false,
                            JumpToBuyRealMoney,
                            null);
                    }
                    else
                    {
                        // 提示无法打孔
                        SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(
                            string.Format(_("无法打孔，{0}"),
                                SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(checkCanDrill)),
                            2f);
                    }
                }
            }
        }

        /// <summary>
        /// Both jump handlers start CoShowUI on this socket, passing the inlay panel instance along
        /// with the screen name.
        /// </summary>
        private void JumpToBuyGameMoney()
        {
            StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_BuyGameMoney", UIPlayerEquJewelInlay.Instance, null));
        }

        private void JumpToBuyRealMoney()
        {
            StartCoroutine(SingletonMonoBehaviourBase<UIManager>.Instance.CoShowUI("UI_RechargeVip", UIPlayerEquJewelInlay.Instance, null));
        }

        private void DrillPlayerEquipmentEnsure()
        {
            StartCoroutine(CoDrillPlayerEquipmentEnsure());
        }

        /// <summary>
        /// Waits for the drill request through a coroutine wrapper that exposes the returned
        /// GameErrorCode. On success the whole inlay panel is refreshed and the equipment id is
        /// broadcast through OnEquipJewelInfoUpdate. Otherwise the error text is shown for two
        /// seconds.
        /// </summary>
        private IEnumerator CoDrillPlayerEquipmentEnsure()
        {
            var co =
                    StartCoroutine<GameErrorCode>(
                        SingletonMonoBehaviourBase<GameManager>.Instance.PlayerEquipmentLogic.CoDrillPlayerEquipment(
                            UIPlayerEquJewelInlay.Instance.PlayerEquipment, _playerEquipmentJewel.Position));
            yield return co.ActualCoroutine;

            if (co.ReturnValue == GameErrorCode.Success)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(_("打孔成功"), 2f);
                UIPlayerEquJewelInlay.Instance.UpdateData();
                UIEventHolder.OnEquipJewelInfoUpdate(UIPlayerEquJewelInlay.Instance.PlayerEquipment.Id);
            }
            else
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format(_("{0}"),
                SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(co.ReturnValue)), 2f);
            }
        }

        /// <summary>
        /// Asks for the jewel level-up page for this socket's position on the panel's equipment.
        /// InitShowOtherPageCallback must have supplied the callback first, since nothing else
        /// assigns it.
        /// </summary>
        private void BtnLevelup_Click(UnityEngine.GameObject go)
        {
            _showOtherPageCallback(new PlayerEquipmentUIParameter()
            {
                ShowPage = PlayerEquipmentUIPages.JewelLevelupPage,
                Equipment = UIPlayerEquJewelInlay.Instance.PlayerEquipment,
                Position = _playerEquipmentJewel.Position
            });
        }

        /// <summary>
        /// Stores the page-switch callback that BtnLevelup_Click invokes.
        /// </summary>
        internal void InitShowOtherPageCallback(Action<IUIParameter> showOtherPageCallback)
        {
            _showOtherPageCallback = showOtherPageCallback;
        }
    }
}
