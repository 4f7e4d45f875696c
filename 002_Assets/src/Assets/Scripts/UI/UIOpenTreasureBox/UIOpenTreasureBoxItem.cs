/*
 * Drives one treasure box slot, used both in the main grid and in the intro grid. The parent binds
 * it with SetInstanceScript and feeds it an Item through UpdateData, which sets sprites, labels
 * and button states from that item's template id and count. Both open buttons go through
 * OpenNTreasureBox. With enough keys the box opens at once; otherwise a diamond confirmation
 * dialog appears, whose confirm callback runs CheckOpenTreasureBox and then the open coroutine.
 * _itemInfo and _openTreasureBoxCount carry the box and the count from the click to that later
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.UIOpenTreasureBox
{
    internal class UIOpenTreasureBoxItem : ExtendedMonoBehaviour
    {
        /// <summary>
        /// Upper limit for the multi-open button; fewer boxes are opened when the player owns
        /// fewer.
        /// </summary>
        private const byte OpenNum = 10;

        /// <summary>
        /// Passed to ShowTipBox as the display duration for the reward tip; the failure tip uses
        /// one less.
        /// </summary>
        private const int ShowTipsDuringTime = 5;

        /// <summary>
        /// 宝箱信息
        /// </summary>
        private Item _itemInfo;

        /// <summary>
        /// 父级字段
        /// </summary>
        private UIOpenTreasureBox _openTreasureBoxScript;

        public UISprite SprBox;

        public UISprite SprBoxName;

        public UILabel LblBoxNum;

        public UIButton BtnOpenOne;

        public UIButton BtnOpenTen;
        
        /// <summary>
        /// 宝箱1个/10个 按钮需要添加Label 和SetInstanceScript 函数，才能在UIOpenTreasureBox函数中Set到instance
        /// </summary>
        private UILabel _lblOpenN;

        public UISprite SprBoxOutput;

        public UILabel LblBoxDescription;

        #region internal functions

        /// <summary>
        /// Slots in the intro grid may have no open buttons, so each button is wired only when
        /// present. Clicking the slot itself is always wired.
        /// </summary>
        internal void SetInstanceScript(UIOpenTreasureBox script)
        {
            _openTreasureBoxScript = script;

            if (BtnOpenOne != null)
            {
                UIEventListener.Get(BtnOpenOne.gameObject).onClick = BtnOpenOne_Click;
                BtnOpenOne.transform.FindChild("Label").GetComponent<UILabel>().text = _("开1个");
            }

            if (BtnOpenTen != null)
            {
                UIEventListener.Get(BtnOpenTen.gameObject).onClick = BtnOpenTen_Click;
                // The label is kept because UpdateData rewrites its text with the current count.
                _lblOpenN = BtnOpenTen.transform.FindChild("Label").GetComponent<UILabel>();
            }

            UIEventListener.Get(gameObject).onClick = btnSelf_Click;
        }

        /// <summary>
        /// SprBox is the only widget used without a null check, so every slot must have it; the
        /// other widgets are optional.
        /// </summary>
        internal void UpdateData(Item item)
        {
            _itemInfo = item;
            SprBox.spriteName = GetBoxSpriteName();

            //已去掉宝箱名称
            if (SprBoxName != null)
            {
                SprBoxName.spriteName = GetBoxNameSpriteName();
            }

            if (LblBoxNum != null)
            {
                LblBoxNum.text = string.Format(_("数量：{0}个"), _itemInfo.Count);
            }

            if (BtnOpenOne != null)
            {
                // Both open buttons are disabled when the count is 0.
                BtnOpenOne.isEnabled = _itemInfo.Count > 0;
            }

            if (BtnOpenTen != null)
            {
                BtnOpenTen.isEnabled = _itemInfo.Count > 0;
                // The label shows the smaller of the count and OpenNum. For example, 3 boxes give
                // "开3个" and 25 boxes give "开10个".
                _lblOpenN.text = string.Format(_("开{0}个"), _itemInfo.Count < OpenNum ? _itemInfo.Count : OpenNum);
            }

            if (SprBoxOutput != null)
            {
                SprBoxOutput.spriteName = GetBoxOutputSpriteName();
            }

            if (LblBoxDescription != null)
            {
                LblBoxDescription.text = _itemInfo.Template.Discribe;
            }
        }

        #endregion

        #region private functions

        private string GetBoxGlowSpriteName()
        {
            switch (_itemInfo.TemplateId)
            {
                case UIOpenTreasureBox.GoldTemplateId:
                    return "glow_gold";
                case UIOpenTreasureBox.SilverTemplateId:
                    return "glow_silver";
                case UIOpenTreasureBox.CopperTemplateId:
                    return "glow_copper";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The sprite name lookups map each box template id to a sprite name; any other id gives an
        /// empty string.
        /// </summary>
        private string GetBoxOutputSpriteName()
        {
            switch (_itemInfo.TemplateId)
            {
                case UIOpenTreasureBox.GoldTemplateId:
                    return "output_gold";
                case UIOpenTreasureBox.SilverTemplateId:
                    return "output_silver";
                case UIOpenTreasureBox.CopperTemplateId:
                    return "output_copper";
                default:
                    return string.Empty;
            }
        }

        private string GetBoxNameSpriteName()
        {
            switch (_itemInfo.TemplateId)
            {
                case UIOpenTreasureBox.GoldTemplateId:
                    return "box_name_gold";
                case UIOpenTreasureBox.SilverTemplateId:
                    return "box_name_silver";
                case UIOpenTreasureBox.CopperTemplateId:
                    return "box_name_copper";
                default:
                    return string.Empty;
            }
        }

        private string GetBoxSpriteName()
        {
            switch (_itemInfo.TemplateId)
            {
                case UIOpenTreasureBox.GoldTemplateId:
                    return "box_gold";
                case UIOpenTreasureBox.SilverTemplateId:
                    return "box_silver";
                case UIOpenTreasureBox.CopperTemplateId:
                    return "box_copper";
                default:
                    return string.Empty;
            }
        }

        private void BtnOpenOne_Click(GameObject go)
        {
            OpenNTreasureBox(1, OpenOneTreasureBoxEnsure);
        }

        /// <summary>
        /// With enough keys, the box opens directly, without a dialog or a prior check. When the
        /// key template is null, keyCount is 0, so the dialog is always shown. The diamond cost
        /// covers only the missing keys. For example, RequireRealMoney 20, 3 keys and openNum 10
        /// give 20 * (10 - 3) = 140.
        /// </summary>
        private void OpenNTreasureBox(byte openNum, Action openTreasureBoxEnsureAction)
        {
            PokemonItemTemplate keyTemplate = GameManager.Instance.BackpackLogic.GetOpenTreasureBoxRequireItem(_itemInfo);
            string keyName = keyTemplate == null ? string.Empty : keyTemplate.Name;
            int keyCount = keyTemplate == null ? 0 : ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(keyTemplate.Id);
            if (keyCount >= openNum)
            {
                StartCoroutine(CoOpenTreasureBox(openNum));
            }
            else
            {
                int needRealmoney = GameManager.Instance.BackpackLogic.TreasureBoxTemplates[_itemInfo.TemplateId].RequireRealMoney * (openNum - keyCount);
                UIManager.Instance.ShowMessageBox(_("打开宝箱"),
                                                  string.Format(_("您当前拥有{0}{1}把，可消耗{2}钻石开启{3}个{4}。"), keyName, keyCount, needRealmoney, openNum, _itemInfo.Template.Name), _("确定"), _("取消"), false, false, false, openTreasureBoxEnsureAction, null);
            }
        }

        /// <summary>
        /// The message box callback takes no arguments, so the count of 1 is fixed here.
        /// </summary>
        private void OpenOneTreasureBoxEnsure()
        {
            OpenTreasureBoxEnsure(1);
        }

        /// <summary>
        /// Used only on the diamond path. It validates the box and count before opening, and
        /// reports the error code as a tip when the check fails.
        /// </summary>
        private void OpenTreasureBoxEnsure(byte count)
        {
            var errorCode = GameManager.Instance.BackpackLogic.CheckOpenTreasureBox(_itemInfo, count);
            if (errorCode == GameErrorCode.Success)
            {
                StartCoroutine(CoOpenTreasureBox(count));
            }
            else
            {
                UIManager.Instance.ShowTipBox(string.Format(_("无法打开宝箱，{0}"), GameManager.Instance.GetGameErrorCodeString(errorCode)), 2);
            }
        }

        /// <summary>
        /// Waits for the library's open coroutine, then reads its returned error code. On success,
        /// a reward tip appears only when GotTreasureName is not empty.
        /// </summary>
        private IEnumerator CoOpenTreasureBox(byte count)
        {

            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.BackpackLogic.CoOpenTreasureBox(_itemInfo, count));
            yield return co.ActualCoroutine;
            if (co.ReturnValue == GameErrorCode.Success)
            {
                if (GameManager.Instance.BackpackLogic.GotTreasureName != string.Empty)
                {
                    UIManager.Instance.ShowTipBox(string.Format(_("获得[ff0000]{0}[-]。"), GameManager.Instance.BackpackLogic.GotTreasureName), ShowTipsDuringTime);
                }
            }
            else
            {
                UIManager.Instance.ShowTipBox(string.Format(_("{0}"), GameManager.Instance.GetGameErrorCodeString(co.ReturnValue)), ShowTipsDuringTime - 1);
            }
        }

        /// <summary>
        /// The count is the smaller of OpenNum and the boxes owned. For example, 4 boxes give 4 and
        /// 30 boxes give 10. The result is at most 10, so it fits in a byte. It is stored in a
        /// field because the confirm callback takes no arguments.
        /// </summary>
        private void BtnOpenTen_Click(GameObject go)
        {
            _openTreasureBoxCount = (byte)Math.Min(OpenNum, ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(_itemInfo.TemplateId));
            OpenNTreasureBox(_openTreasureBoxCount, OpenTenTreasureBoxEnsure);
        }

        private byte _openTreasureBoxCount;

        /// <summary>
        /// Reads the count saved by BtnOpenTen_Click, so it opens the same number that the dialog
        /// described.
        /// </summary>
        private void OpenTenTreasureBoxEnsure()
        {
            OpenTreasureBoxEnsure(_openTreasureBoxCount);
        }

        /// <summary>
        /// Clicking a slot hides the parent's main view and shows its details view.
        /// </summary>
        private void btnSelf_Click(GameObject go)
        {
            UITools.Instance.HideGameObject(_openTreasureBoxScript.TfmMain.gameObject);
            UITools.Instance.ShowGameObject(_openTreasureBoxScript.TfmBoxDetails.gameObject);
        }

        #endregion

    }
}
