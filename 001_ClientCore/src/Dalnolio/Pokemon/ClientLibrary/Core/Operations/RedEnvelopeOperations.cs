/*
 * Handles red envelopes on the client. CoGetRedEnvelope asks the server to claim an envelope and,
 * on OK, removes it from RedEnvelopeList. GetRedEnvelopeCallback applies the award carried by a
 * response to the player's gold, diamonds and items, then shows a tip summarizing it. Init builds
 * a fixed table that maps UI ids to panel positions, and OnResetRedEnvelopeUi raises an event
 * carrying one of these entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Utilities;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core;
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations {
    public class RedEnvelopeOperations : OperationsBase {
        public RedEnvelopeOperations() {
        }
        /// <summary>
        /// May be null; CoGetRedEnvelope checks for that before removing an entry.
        /// </summary>
        public List<RedEnvelope> RedEnvelopeList { get; internal set; }

        /// <summary>
        /// 红包界面弹出位置字典。
        /// 
        /// <para>key: UI id.</para>
        /// <para>value: RedEnvolopeLocalPosition object:</para>
        /// <para>——UiAssetId</para>
        /// <para>——PanelLocalPosition</para>
        /// </summary>
        public Dictionary<string, RedEnvolopeLocalPosition> CanShowRedEnvelopePanelDict { get; private set; }

        internal override void Init() {
            base.Init();
            // Each of the three keys equals the UI id stored in its own entry. The dictionary is
            // null until Init runs.
            CanShowRedEnvelopePanelDict = new Dictionary<string, RedEnvolopeLocalPosition>() {
                { "UI_MainMenu", new RedEnvolopeLocalPosition("UI_MainMenu", new Vector3(0, -270, 0)) },
                { "UI_Fight", new RedEnvolopeLocalPosition("UI_Fight", new Vector3(0, -470, 0)) },
                { "UI_Chat", new RedEnvolopeLocalPosition("UI_Chat", new Vector3(0, 0, 0)) },
            };
        }
        public IEnumerator CoGetRedEnvelope(RedEnvelope redEnvelope) {
            var result = StartCoroutine<GameErrorCode>(NetworkManager.Instance.RedEnvelope.CoGetRedEnvelope(redEnvelope.EnvelopeId));
            yield return result.ActualCoroutine;
            // The envelope is removed only on OK; any other code leaves it in the list and only
            // logs the code.
            if (result.ReturnValue == GameErrorCode.OK) {
                if (RedEnvelopeList != null && RedEnvelopeList.Contains(redEnvelope)) {
                    RedEnvelopeList.Remove(redEnvelope);
                }
            }
            else {
                DebugTools.DebugLog.LogDebug(string.Format("[Debug] {0}", result.ReturnValue), new object[] { });
            }
            // The error code is the coroutine's final yielded value, whatever the outcome.
            yield return result.ReturnValue;
        }

        internal void GetRedEnvelopeCallback(GetRedEnvelopeResponse response) {
            string gameMoneyStr = string.Empty;
            string realMoneyStr = string.Empty;
            string itemDataStr = string.Empty;
            // A null award changes nothing and shows no tip.
            if (response.AwardFromRedEnvelope != null) {
                // Zero amounts are skipped, so they neither change the balance nor appear in the
                // tip text.
                if (response.AwardFromRedEnvelope.GameMoneyAddition != 0) {
                    gameMoneyStr = string.Format("金币{0}".@_(), response.AwardFromRedEnvelope.GameMoneyAddition);
                    ClientApplication.Instance.CurrentPlayer.GameMoney += response.AwardFromRedEnvelope.GameMoneyAddition;
                }
                if (response.AwardFromRedEnvelope.RealMoneyAddition != 0) {
                    realMoneyStr = string.Format("钻石{0}".@_(), response.AwardFromRedEnvelope.RealMoneyAddition);
                    ClientApplication.Instance.CurrentPlayer.RealMoney += response.AwardFromRedEnvelope.RealMoneyAddition;
                }
                // Each item is added to the inventory and appended as "name×count". Parts and
                // items are concatenated with no separator.
                if (response.AwardFromRedEnvelope.ItemsAddition.Items != null && response.AwardFromRedEnvelope.ItemsAddition.Items.Count > 0) {
                    foreach (var item in response.AwardFromRedEnvelope.ItemsAddition.Items) {
                        ClientApplication.Instance.CurrentPlayer.ItemInventory.AddItem(item.Key, item.Value, ServerClientShared.Definations.LogEventTypes.ItemChangeReason.Gained);
                        // This entity is built only to read the template name for the text; it is
                        // not the one stored in the inventory.
                        var itemEnity = new Item(0, item.Key, item.Value);
                        var itemStr = string.Format("{0}×{1}".@_(), itemEnity.Template.Name, itemEnity.Count);
                        itemDataStr = itemDataStr + itemStr;
                    }
                }
                var awardStr = string.Empty;
                // When gold, diamonds and items all contributed nothing, a "nothing obtained"
                // message is shown instead of an empty gain line.
                if (gameMoneyStr == string.Empty && realMoneyStr == string.Empty && itemDataStr == string.Empty) {
                    awardStr = "很遗憾，您未抢到任何物品".@_();
                }
                else {
                    awardStr = string.Format("获得{0}{1}{2}".@_(), gameMoneyStr, realMoneyStr, itemDataStr);
                }
                UIManager.Instance.ShowTipBox(awardStr, 2);
            }
        }
        public event Action<RedEnvolopeLocalPosition> ResetRedEnvelopeUi;
        public void OnResetRedEnvelopeUi(RedEnvolopeLocalPosition obj) {
            // The delegate is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot make the call fail.
            var evt = this.ResetRedEnvelopeUi;
            if (evt != null) {
                evt(obj);
            }
        }

        /// <summary>
        /// “红包”或“粽子”
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetEnvelopeNameByEnvelopeType(RedEnvelopeContentTypes type) {
            // Money maps to one label and ItemForDragonBoat to another; any other type gives an
            // empty string.
            switch (type) {
                case RedEnvelopeContentTypes.Money:
                    return "红包".@_();
                case RedEnvelopeContentTypes.ItemForDragonBoat:
                    return "粽子".@_();
                default:
                    return string.Empty;
            }
        }
    }
}
