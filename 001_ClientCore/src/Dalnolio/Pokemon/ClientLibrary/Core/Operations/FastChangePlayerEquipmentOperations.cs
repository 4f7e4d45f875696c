/*
 * Builds, checks, prices and sends lists of equipment changes for the current player.
 * GetAutoDressList sorts all owned equipment by base fight point into a shared list. It then walks
 * the parts in DressPriority and picks, for each part, the strongest unequipped piece that beats
 * the worn one, or any piece if the slot is empty. It also records whether the replaced piece
 * holds jewels. The check and cost methods pass such a list to a
 * FastChangePlayerEquipmentOperator. CoSendAutoDressRequest sends the list as ids, applies it
 * locally on success, and then calls back with the server's code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Item = Dalnolio.Pokemon.ClientLibrary.Core.Entities.Item;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class FastChangePlayerEquipmentOperations : OperationsBase
    {
        /// <summary>
        /// Filled only by SortEquipments in descending fight point order. FindBetterEquipByPart
        /// reads it as is, so it is stale or empty until SortEquipments has run.
        /// </summary>
        private List<PlayerEquipment> _sortedEquipments = new List<PlayerEquipment>();

        public FastChangePlayerEquipmentOperations()
        {
        }

        internal override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// 检查换装是否可行
        /// </summary>
        /// <param name="dressData"></param>
        /// <returns></returns>
        public GameErrorCode CheckCanChangeEquipment(List<FastChangePlayerEquipmentInfo<PlayerEquipment>> dressData)
        {

            // An empty list is rejected before an operator is built; a null list throws on Count.
            if (dressData.Count == 0) return GameErrorCode.NoEquipmentCanBeChanged;

            var operation = new FastChangePlayerEquipmentOperator<PlayerEquipment>(Game.PlayerLogic.SharedPlayerOperator, dressData);

            // Validates against the current player's item inventory, unlike
            // CalculateChangeEquipmentCost, which takes the inventory as an argument.
            return operation.CheckCanChangeEquipment(Client.CurrentPlayer.ItemInventory);
        }

        /// <summary>
        /// 自动换装请求发送
        /// </summary>
        /// <returns></returns>
        public IEnumerator CoSendAutoDressRequest(List<FastChangePlayerEquipmentInfo<PlayerEquipment>> dataList, Action<GameErrorCode> dressCallback)
        {
            // The network call takes ids, so each entry is converted from equipment objects to
            // Guids.
            List<FastChangePlayerEquipmentInfo<Guid>> infoList = new List<FastChangePlayerEquipmentInfo<Guid>>();

            foreach (var equipment in dataList)
            {
                // Without an old piece only the new id is sent; otherwise both ids and the entry's
                // IsSwapJewel flag are sent.
                if (equipment.OldPlayerEquipment==null)
                    infoList.Add(new FastChangePlayerEquipmentInfo<Guid>(equipment.NewPlayerEquipment.Id, true));
                else
                    infoList.Add(new FastChangePlayerEquipmentInfo<Guid>(equipment.NewPlayerEquipment.Id, equipment.OldPlayerEquipment.Id,equipment.IsSwapJewel));
            }

            var autoDressCoroutine = this.StartCoroutine<GameErrorCode>(this.Network.AutoDress.CoSendAutoDressRequest(infoList));
            yield return autoDressCoroutine.ActualCoroutine;

            // The local inventories change only after the server has accepted the request, so a
            // failed send leaves them untouched.
            if (autoDressCoroutine.ReturnValue == GameErrorCode.Success)
            {
                Player currentPlayer = this.Client.CurrentPlayer;

                int changeResult = 0;
                FastChangePlayerEquipmentOperator<PlayerEquipment> operation = new FastChangePlayerEquipmentOperator<PlayerEquipment>(Game.PlayerLogic.SharedPlayerOperator, dataList);
                // Applies the same dataList to the current player's equipment and item
                // inventories.
                operation.ChangeEquipment(currentPlayer.PlayerEquipmentInventory, currentPlayer.ItemInventory, out changeResult);

                /* broadcast event */
                UIEventHolder.OnUpdatePlayerEquipFinished(PlayerEquipmentPart.None);
            }

            // Runs on both success and failure and passes the server's code through.
            dressCallback(autoDressCoroutine.ReturnValue);
        }

        /// <summary>
        /// 计算换装消耗
        /// </summary>
        /// <param name="itemInventory"></param>
        /// <param name="dressData"></param>
        /// <param name="gameMoneyCost"></param>
        /// <param name="realMoneyCost"></param>
        /// <param name="itemCost"></param>
        public void CalculateChangeEquipmentCost(ItemInventory itemInventory, List<FastChangePlayerEquipmentInfo<PlayerEquipment>> dressData, out ulong gameMoneyCost, out uint realMoneyCost, out List<TemplateWithCount> itemCost)
        {
            // Results come back only through the out parameters; no state of this class changes.
            FastChangePlayerEquipmentOperator<PlayerEquipment> operation = new FastChangePlayerEquipmentOperator<PlayerEquipment>(Game.PlayerLogic.SharedPlayerOperator, dressData);
            operation.CalculateChangeEquipmentCost(itemInventory, out gameMoneyCost, out realMoneyCost, out itemCost);
        }

        public void GetAutoDressData(ErrorCodeResponse Response)
        {
        }

        /// <summary>
        /// 排序可更换换装
        /// </summary>
        public void SortEquipments()
        {
            // Cleared first so that repeated calls rebuild the list instead of appending
            // duplicates.
            _sortedEquipments.Clear();

            foreach (KeyValuePair<Guid, PlayerEquipment> pair in SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PlayerEquipmentInventory.Equipments)
            {
                _sortedEquipments.Add(pair.Value);
            }

            // Negating CompareTo sorts in descending order; for example, 300, 120 and 500 become
            // 500, 300, 120.
            _sortedEquipments.Sort((x, y) => -x.BaseFightPoint.CompareTo(y.BaseFightPoint));
        }

        

        /// <summary>
        /// 找到同类型的更好一级的装备
        /// </summary>
        /// <param name="part"></param>
        /// <returns></returns>
        public PlayerEquipment FindBetterEquipByPart(PlayerEquipmentPart part)
        {
            // Because _sortedEquipments is in descending order, the first match in either loop is
            // the strongest candidate.
            var playerEquipments = Client.CurrentPlayer.PlayerEquipments;
            // For an empty slot, any unequipped piece of that part qualifies.
            if (!playerEquipments.ContainsKey(part))
            {
                foreach (var playerEquipment in _sortedEquipments)
                {
                    if (!playerEquipment.IsEquipped && playerEquipment.Template.Part == part)
                    {
                        return playerEquipment;
                    }
                }
            }
            else
            {
                var currentEquipment = playerEquipments[part];

                foreach (var playerEquipment in _sortedEquipments)
                {
                    // Requires strictly more base fight point. With a worn piece at 200 and
                    // unequipped pieces at 250 and 180, the result is 250; a piece equal to 200 is
                    // never chosen.
                    if (!playerEquipment.IsEquipped && playerEquipment.Template.Part == part && playerEquipment.BaseFightPoint > currentEquipment.BaseFightPoint)
                    {
                        return playerEquipment;
                    }
                }
            }

            // Null when no piece qualifies, including when SortEquipments has not filled the list.
            return null;
        }

        /// <summary>
        /// 获得换装列表
        /// </summary>
        /// <returns></returns>
        public List<FastChangePlayerEquipmentInfo<PlayerEquipment>> GetAutoDressList()
        {
            // Re-sorts first so that FindBetterEquipByPart works on the player's current
            // inventory.
            SortEquipments();

            List<FastChangePlayerEquipmentInfo<PlayerEquipment>> infoList = new List<FastChangePlayerEquipmentInfo<PlayerEquipment>>();

            var playerEquipments = Client.CurrentPlayer.PlayerEquipments;

            // The order of DressPriority decides the order of entries in the returned list; parts
            // with no better piece are skipped.
            foreach (PlayerEquipmentPart part in PlayerEquipmentExtensions.DressPriority)
            {
                var isEmptyPart = !playerEquipments.ContainsKey(part);

                var nextEquip = FindBetterEquipByPart(part);
                if (nextEquip == null)
                    continue;

                if (isEmptyPart)
                    infoList.Add(new FastChangePlayerEquipmentInfo<PlayerEquipment>(nextEquip, false));
                else
                {
                    var currentEquip = playerEquipments[part];

                    // The worn piece counts as holding jewels if any slot has a non-empty
                    // JewelItemId; the loop stops at the first one found.
                    bool haveInlaidJewel = false;
                    for (var i = 0; i < currentEquip.JewelList.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(currentEquip.JewelList[(byte)i].JewelItemId))
                        {
                            haveInlaidJewel = true;
                            break;
                        }
                    }


                    infoList.Add(new FastChangePlayerEquipmentInfo<PlayerEquipment>(nextEquip, currentEquip, haveInlaidJewel));

                }
            }

            return infoList;
        }

        /// <summary>
        /// 得到单件换装
        /// </summary>
        /// <param name="oldEquipment"></param>
        /// <param name="newEquipment"></param>
        /// <returns></returns>
        public List<FastChangePlayerEquipmentInfo<PlayerEquipment>> GetSingleReplaceDressList(PlayerEquipment oldEquipment, PlayerEquipment newEquipment)
        {
            List<FastChangePlayerEquipmentInfo<PlayerEquipment>> infoList = new List<FastChangePlayerEquipmentInfo<PlayerEquipment>>();

            // Returns null rather than an empty list when either piece is missing, so callers must
            // check for null.
            if (oldEquipment == null || newEquipment == null) return null;



            // Same jewel check as in GetAutoDressList, applied to the piece being replaced.
            bool haveInlaidJewel = false;
            for (var i = 0; i < oldEquipment.JewelList.Count; i++)
            {
                if (!string.IsNullOrEmpty(oldEquipment.JewelList[(byte)i].JewelItemId))
                {
                    haveInlaidJewel = true;
                    break;
                }
            }

            // A one-entry list in the same shape as GetAutoDressList, so it can go to the check,
            // cost and send methods.
            infoList.Add(new FastChangePlayerEquipmentInfo<PlayerEquipment>(newEquipment, oldEquipment, haveInlaidJewel));

            return infoList;
        }

        /// <summary>
        /// 检测新换装是否镶嵌了宝石
        /// </summary>
        /// <param name="dataList"></param>
        /// <returns></returns>
        public bool CheckNeedAutoDressWithJewel(List<FastChangePlayerEquipmentInfo<PlayerEquipment>> dataList)
        {
            // True as soon as one entry has IsSwapJewel; an empty list gives false.
            foreach (FastChangePlayerEquipmentInfo<PlayerEquipment> equipment in dataList)
            {
                if (equipment.IsSwapJewel)
                    return true;
            }

            return false;
        }
    }
}
