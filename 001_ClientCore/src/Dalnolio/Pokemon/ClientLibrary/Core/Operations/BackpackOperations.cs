/*
 * Keeps the client's view of the player's bag and applies bag actions to it. Equipment is listed
 * by total fight point, highest first, and items are split into stacks no larger than
 * MaxPileCount, ordered by category and then rarity. Most actions share one pattern: a Check
 * method asks an operator over the current player's inventory whether the action is allowed, and a
 * Co coroutine sends the request. Only when the server returns Success does the coroutine repeat
 * the change locally through the same operator and rebuild the lists. Opening a treasure box and
 * levelling up a jewel instead save state in fields, and a separate callback applies the change
 * when the response arrives. Init must run first, because it builds the treasure box lookup and
 * subscribes to equipment changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class BackpackOperations : OperationsBase
    {
        /// <summary>
        /// Written through an out argument by SellPlayerEquipments, as the game money gained from
        /// the last equipment sale.
        /// </summary>
        private ulong _deltaGameMoney;
        /// <summary>
        /// Written through out arguments by ExpandPlayerEquipmentBag, together with
        /// _deltaBagCellNum, after the server accepts a bag expansion.
        /// </summary>
        private uint _deltaRealMoney;
        private int _deltaBagCellNum;
        private byte _deltaEnhanceLevel;
        private int _deltaFightPoint;
        /// <summary>
        /// Keyed by TreasureBoxId and built in Init. Every treasure box method indexes it with an
        /// item's TemplateId, so an item whose template id is not a box id throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, TreasureBoxTemplate> _treasureBoxTemplates;

        public ulong DeltaGameMoney { get { return _deltaGameMoney; } private set { _deltaGameMoney = value; } }
        public uint DeltaRealMoney { get { return _deltaRealMoney; } private set { _deltaRealMoney = value; } }
        public int DeltaBagCellNum { get { return _deltaBagCellNum; } private set { _deltaBagCellNum = value; } }
        public byte DeltaEnhanceLevel { get { return _deltaEnhanceLevel; } private set { _deltaEnhanceLevel = value; } }
        public int DeltaFightPoint { get { return _deltaFightPoint; } private set { _deltaFightPoint = value; } }

        public Dictionary<string, TreasureBoxTemplate> TreasureBoxTemplates
        {
            get { return _treasureBoxTemplates; }
        }
        /// <summary>
        /// Overwritten by each successful CoSellItems with what the last item sale returned,
        /// through out arguments of the operator.
        /// </summary>
        public ulong GainGameMoneyOfSellItem;
        public uint GainRealMoneyOfSellItem;
        private List<Item> _itemList = new List<Item>();
        /// <summary>
        /// Remembered by CoOpenTreasureBox so that OpenTreasureBoxCallback knows which box to
        /// remove locally. It is cleared after use.
        /// </summary>
        private Item _itemTreasureBox;
        /// <summary>
        /// Written by CheckOpenTreasureBox through an out argument.
        /// </summary>
        private bool _needCostGameMoney;

        /// <summary>
        /// Stored by CoLevelUpJewel and invoked by LevelUpJewelCallback, which then clears both
        /// callbacks so a later response cannot fire them again.
        /// </summary>
        private Action<uint> _levelUpJewelSuccessCallback;
        private Action<uint> _levelUpJewelFailCallback;
        /// <summary>
        /// Item whose jewel level-up was last requested. LevelUpJewelCallback reads it, and it is
        /// not cleared afterwards.
        /// </summary>
        private Item _item;

        /// <summary>
        /// Filled through out arguments by UseItems or UsetItem, then handed to the CoUseItems
        /// callback.
        /// </summary>
        public uint IncreaseRealMoney = 0;
        public ulong IncreaseGameMoney = 0;

        /// <summary>
        /// ToDictionary throws if two cached TreasureBoxTemplates share a TreasureBoxId.
        /// </summary>
        internal override void Init()
        {
            base.Init();
            EventCenter.LogicEvents.PlayerEquipmentInventroyChanged += LogicEventsOnPlayerEquipmentInventroyChanged;
            _treasureBoxTemplates = TemplateManager.Instance.FindTemplateFromCache<TreasureBoxTemplate>()
                .ToDictionary(template => template.TreasureBoxId);
        }

        private List<PlayerEquipment> _playerEquipmentList = new List<PlayerEquipment>();
        /// <summary>
        /// Every read rebuilds and re-sorts the list from the inventory. The same list instance is
        /// returned each time, so a reference a caller keeps is cleared and refilled on the next
        /// read or inventory change.
        /// </summary>
        public List<PlayerEquipment> PlayerEquipmentList
        {
            get
            {
                if (_playerEquipmentList == null)
                {
                    _playerEquipmentList = new List<PlayerEquipment>();
                }
                SetPlayerEquipmentListByType();
                return _playerEquipmentList;
            }
        }

        /// <summary>
        /// Both arguments are ignored, and the whole list is rebuilt for any change to the
        /// equipment inventory.
        /// </summary>
        private void LogicEventsOnPlayerEquipmentInventroyChanged(PlayerEquipment playerEquipment, bool b)
        {
            SetPlayerEquipmentListByType();
        }

        /// <summary>
        /// Copies every equipment from the inventory dictionary, then sorts. Clearing first keeps
        /// removed equipment from lingering in the list.
        /// </summary>
        private void SetPlayerEquipmentListByType()
        {
            _playerEquipmentList.Clear();

            foreach (PlayerEquipment equipment in Client.CurrentPlayer.PlayerEquipmentInventory.Equipments.Values)
            {
                _playerEquipmentList.Add(equipment);
            }

            SortPlayerEquipmentList();
        }

        private void SortPlayerEquipmentList()
        {
            if (_playerEquipmentList == null)
            {
                DebugLog.LogError("[Error] PlayerEquipmentList is null.Not sort.");
                return;
            }

            if(_playerEquipmentList.Count <= 1)
            {
                return;
            }

            // Negating CompareTo gives descending order, so fight points 500, 300 and 800 become
            // 800, 500, 300. List.Sort is not stable, so equipment with equal fight points may
            // swap places between rebuilds.
            _playerEquipmentList.Sort((pequ1, pequ2) => -pequ1.TotalFightPoint.CompareTo(pequ2.TotalFightPoint));
        }

        /// <summary>
        /// Puts each equipment into one of four new lists by template rarity: 1 white, 2 green, 3
        /// blue, 4 purple. Any other rarity is dropped. The lists keep dictionary order and are not
        /// sorted.
        /// </summary>
        public void SetFourRarityPlayerEquipments(out List<PlayerEquipment> whiteEquipments, out List<PlayerEquipment> greenEquipments,
            out List<PlayerEquipment> blueEquipments, out List<PlayerEquipment> purpleEquipments)
        {
            whiteEquipments = new List<PlayerEquipment>();
            greenEquipments = new List<PlayerEquipment>();
            blueEquipments = new List<PlayerEquipment>();
            purpleEquipments = new List<PlayerEquipment>();
            foreach (var pe in Client.CurrentPlayer.PlayerEquipmentInventory.Equipments)
            {
                if (pe.Value.Template.Rarity == 1)
                {
                    whiteEquipments.Add(pe.Value);
                }
                else if (pe.Value.Template.Rarity == 2)
                {
                    greenEquipments.Add(pe.Value);
                }
                else if (pe.Value.Template.Rarity == 3)
                {
                    blueEquipments.Add(pe.Value);
                }
                else if (pe.Value.Template.Rarity == 4)
                {
                    purpleEquipments.Add(pe.Value);
                }
            }
        }



        /// <summary>
        /// Each read rebuilds the list and replaces the field with a new list, so a reference taken
        /// earlier keeps the old snapshot.
        /// </summary>
        public List<Item> ItemList { get { FormattingItemList(); return _itemList; } }

        /// <summary>
        /// Turns each inventory entry into stacks. Count 25 with MaxPileCount 10 gives num 2 and
        /// remainder 5, so num becomes 3 and the stacks are 10, 10, 5. Count 20 gives remainder 0,
        /// so the last stack is set to a full 10 and there are two stacks. Count 0 gives no stacks.
        /// MaxPileCount must be positive, or the division throws.
        /// </summary>
        internal void FormattingItemList()
        {
            _itemList = new List<Item>();
            IEnumerable<Item> sortedItemList = GetSortedItemList();
            // Ids count up from 0 across the whole rebuilt list. They mark a position in this
            // snapshot, not an inventory identity, and they change on every rebuild.
            uint id = 0;
            foreach (var item in sortedItemList)
            {
                int maxCount = item.Template.MaxPileCount;
                int num = item.Count / maxCount;
                int cell = item.Count % maxCount;
                if (cell == 0)
                {
                    cell = maxCount;
                }
                else
                {
                    num++;
                }
                for (int i = 0; i < num; i++)
                {
                    Item item1 = new Item(id++, item.TemplateId, (i == num - 1) ? cell : maxCount);
                    _itemList.Add(item1);
                }
            }
        }
        /// <summary>
        /// Groups copies of the inventory items by ItemType in a fixed category order, sorts each
        /// group, then concatenates the groups. Jewels are grouped further by JewelType, and those
        /// groups are appended in the dictionary's enumeration order.
        /// </summary>
        private IEnumerable<Item> GetSortedItemList()
        {
            List<Item> itemListOfCommon = new List<Item>();
            List<Item> itemListOfStiblite = new List<Item>();
            List<Item> itemListOfJewelStone = new List<Item>();
            List<Item> itemListOfPlunder = new List<Item>();
            Dictionary<JewelType, List<Item>> itemListOfJewel = new Dictionary<JewelType, List<Item>>();
            List<Item> itemListOfOwner = new List<Item>();
            List<Item> itemListOfGem = new List<Item>();
            List<Item> itemListOfOther = new List<Item>();

            foreach (var item in Client.CurrentPlayer.ItemInventory.Items.Values)
            {
                // A copy with id 0 is made so the inventory entries are never changed.
                // FormattingItemList assigns the real ids later.
                Item item1 = new Item(0, item.TemplateId, item.Count);

                // Items whose template cannot be resolved are left out of every list and are never
                // shown.
                if (item1.Template == null)
                {
                    continue;
                }

                switch (item1.Template.Type)
                {
                    case ItemType.Common:
                        {
                            itemListOfCommon.Add(item1);
                            break;
                        }
                    case ItemType.SecretWeapon:
                        {
                            itemListOfStiblite.Add(item1);
                            break;
                        }
                    case ItemType.FunctionalItem:
                        {
                            itemListOfJewelStone.Add(item1);
                            break;
                        }
                    case ItemType.PlayerEquipment:
                        {
                            itemListOfPlunder.Add(item1);
                            break;
                        }
                    case ItemType.Jewel:
                        {
                            JewelTemplate jewelTemplate = GetJewelTemplateByItemTemplate(item1.Template);
                            if (itemListOfJewel.ContainsKey(jewelTemplate.Type))
                            {
                                itemListOfJewel[jewelTemplate.Type].Add(item1);
                            }
                            else
                            {
                                itemListOfJewel.Add(jewelTemplate.Type, new List<Item>() {item1});
                            }
                            break;
                        }
                    case ItemType.Gift:
                    {
                            itemListOfOwner.Add(item1);
                            break;
                    }
                    case ItemType.Gem:
                        {
                            itemListOfGem.Add(item1);
                            break;
                        }
                    default:
                        {
                            itemListOfOther.Add(item1);
                            break;
                        }
                }
            }

            // Subtracting rarities sorts ascending, so rarity 1 comes before 3. This is used for
            // every group except jewels.
            itemListOfCommon.Sort((x, y) =>
                x.Template.Rarity - y.Template.Rarity
                );
            itemListOfStiblite.Sort((x, y) =>
                x.Template.Rarity - y.Template.Rarity
                );
            itemListOfJewelStone.Sort((x, y) =>
                x.Template.Rarity - y.Template.Rarity
                );
            itemListOfPlunder.Sort((x, y) =>
                x.Template.Rarity - y.Template.Rarity
                );
            foreach (var it in itemListOfJewel)
            {
                // The operands are reversed here, so jewels of level 5 come before level 2 within
                // each jewel type.
                it.Value.Sort((x, y) =>
                GetJewelTemplateByItemTemplate(y.Template).Level - GetJewelTemplateByItemTemplate(x.Template).Level
                );
            }
            itemListOfOwner.Sort((x, y) =>
                x.Template.Rarity - y.Template.Rarity
                );
            itemListOfGem.Sort((x, y) =>
                x.Template.Rarity - y.Template.Rarity
                );
            itemListOfOther.Sort((x, y) =>
                x.Template.Rarity - y.Template.Rarity
                );

            List<Item> sortedItemList = new List<Item>();
            sortedItemList.AddRange(itemListOfCommon);
            sortedItemList.AddRange(itemListOfStiblite);
            sortedItemList.AddRange(itemListOfJewelStone);
            sortedItemList.AddRange(itemListOfPlunder);
            foreach (var it in itemListOfJewel)
            {
                sortedItemList.AddRange(it.Value);
            }
            sortedItemList.AddRange(itemListOfOwner);
            sortedItemList.AddRange(itemListOfGem);
            sortedItemList.AddRange(itemListOfOther);
            return sortedItemList;
        }

        /// <summary>
        /// Resolves the jewel template through the item template's JewelId.
        /// </summary>
        private JewelTemplate GetJewelTemplateByItemTemplate(PokemonItemTemplate template)
        {
            return TemplateManager.Instance.FindTemplateFromCache<JewelTemplate>(template.JewelId);
        }

        /// <summary>
        /// Returns null when the formatted list is empty. Otherwise it returns a list that may also
        /// be empty when no stack matches, so callers must handle both cases. A template split into
        /// several stacks returns one Item per stack.
        /// </summary>
        public List<Item> GetItemListByTemplateId(string templateId)
        {
            FormattingItemList();
            if (_itemList != null && _itemList.Count > 0)
            {
                List<Item> items = new List<Item>();
                foreach (var item in _itemList)
                {
                    if (templateId == item.TemplateId)
                    {
                        items.Add(item);
                    }
                }
                return items;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Stacks with a count of 0 are skipped. The result holds stacks, so one template can
        /// appear several times.
        /// </summary>
        public List<Item> GetAllItemOfType(ItemType type)
        {
            FormattingItemList();
            List<Item> items = new List<Item>();
            foreach (var item in _itemList)
            {
                if (item.Count == 0)
                {
                    continue;
                }
                if (item.Template.Type == type)
                    items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Only waits for the request to finish and does not change local state itself.
        /// </summary>
        public IEnumerator CoGetItems()
        {
            var enumerator = StartCoroutine<GameErrorCode>(Network.Backpack.CoGetItems());
            yield return enumerator.ActualCoroutine;
        }

        /// <summary>
        /// Replaces the whole local item inventory with the server's copy, then reformats the
        /// stacked list.
        /// </summary>
        public void SetItemInventory(GetItemsResponse response)
        {
            Client.CurrentPlayer.ItemInventory = ItemInventory.FromServer(response.ItemInventory);
            FormattingItemList();
        }

        /// <summary>
        /// This and the following members each wrap the current equipment inventory in a new
        /// operator, so no state is kept between calls.
        /// </summary>
        public GameErrorCode CheckCanExpandPlayerEquipmentBag()
        {
            var wrapper =
                new PlayerEquipmentInventoryOperator<PlayerEquipment>(Client.CurrentPlayer.PlayerEquipmentInventory);
            return wrapper.CheckCanExpandPlayerEquipmentBag(Game.PlayerLogic.SharedPlayerOperator);
        }

        public uint ExpandEquipmentBagCost
        {
            get
            {
                var wrapper =
                    new PlayerEquipmentInventoryOperator<PlayerEquipment>(Client.CurrentPlayer.PlayerEquipmentInventory);
                return wrapper.ExpandEquipmentBagCost;
            }
        }

        public ushort ExpandEquipmentBagTopLimit
        {
            get
            {
                var wrapper =
                    new PlayerEquipmentInventoryOperator<PlayerEquipment>(Client.CurrentPlayer.PlayerEquipmentInventory);
                return wrapper.ExpandEquipmentBagTopLimit;
            }
        }

        private void ExpandPlayerEquipmentBag()
        {
            var wrapper =
                new PlayerEquipmentInventoryOperator<PlayerEquipment>(Client.CurrentPlayer.PlayerEquipmentInventory);
            // The out arguments store the real money spent and the bag cells added in
            // DeltaRealMoney and DeltaBagCellNum.
            wrapper.ExpandPlayerEquipmentBag(Game.PlayerLogic.SharedPlayerOperator,out _deltaRealMoney, out _deltaBagCellNum);
        }

        /// <summary>
        /// The bag is expanded locally only after the server reports Success. Any other code
        /// restarts the client instead of continuing with unsynced state. The final yield returns
        /// the error code as the coroutine's last value.
        /// </summary>
        public IEnumerator CoExpandPlayerEquipmentBag()
        {
            var enumerator = StartCoroutine<GameErrorCode>(Network.Backpack.CoExpandPlayerEquipmentBag());
            yield return enumerator.ActualCoroutine;
            if (enumerator.ReturnValue == GameErrorCode.Success)
            {
                ExpandPlayerEquipmentBag();
            }
            else//新增玩家装备栏位信息检验，检验失败，立即重新开局
            {
                DebugLog.LogDebug("[DEBUG] {0}", enumerator.ReturnValue);
                Client.ReStart();
            }
            yield return enumerator.ReturnValue;
        }

        public GameErrorCode CheckCanSellPlayerEquipments(List<PlayerEquipment> pdata)
        {
            var wrapper =
                new PlayerEquipmentInventoryOperator<PlayerEquipment>(Client.CurrentPlayer.PlayerEquipmentInventory);
            return wrapper.CheckCanSellPlayerEquipments(pdata);
        }

        private void SellPlayerEquipments(IEnumerable<PlayerEquipment> pdata)
        {
            var wrapper =
                new PlayerEquipmentInventoryOperator<PlayerEquipment>(Client.CurrentPlayer.PlayerEquipmentInventory);
            wrapper.SellPlayerEquipments(Game.PlayerLogic.SharedPlayerOperator, pdata, Client.CurrentPlayer.ItemInventory, out _deltaGameMoney);
        }

        /// <summary>
        /// The server request carries only equipment Guids. The local sell step receives the
        /// equipment objects themselves.
        /// </summary>
        public IEnumerator CoSellPlayerEquipments(List<PlayerEquipment> pdata)
        {
            List<Guid> data = new List<Guid>();
            for (int i = 0;i < pdata.Count; i ++)
            {
                data.Add(pdata[i].Id);
            }

            var enumerator = StartCoroutine<GameErrorCode>(Network.Backpack.CoSellPlayerEquipments(data));
            yield return enumerator.ActualCoroutine;
            if (enumerator.ReturnValue == GameErrorCode.Success)
            {
                // The local sale runs only after server Success. Rebuilding afterwards keeps the
                // sold equipment out of the cached sorted list.
                SellPlayerEquipments(pdata);
                SetPlayerEquipmentListByType();
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] Batch sell equipment result : {0}", enumerator.ReturnValue);
            }
            yield return enumerator.ReturnValue;
        }

        /// <summary>
        /// Items are turned into template and count pairs before the check, one pair per Item, so
        /// two stacks of one template become two entries.
        /// </summary>
        public GameErrorCode CanSellItems(List<Item> pitems)
        {
            var wrapper = new ItemOperator(Client.CurrentPlayer.ItemInventory);
            var temps = GetTemplateWithCountListByItemList(pitems);
            return wrapper.CheckCanSellItems(temps);
        }

        private void SellItems(List<Item> pitems)
        {
            var temps = GetTemplateWithCountListByItemList(pitems);
            var wrapper = new ItemOperator(Client.CurrentPlayer.ItemInventory);
            GainGameMoneyOfSellItem = 0;
            GainRealMoneyOfSellItem = 0;
            // The out arguments overwrite both sale gains with what this sale returned.
            wrapper.SellItems(Game.PlayerLogic.SharedPlayerOperator, temps, out GainRealMoneyOfSellItem, out GainGameMoneyOfSellItem);
        }

        /// <summary>
        /// The pairs are built once for the request, and SellItems rebuilds them from the same list
        /// after Success. The caller should not change pitems while the coroutine runs, or the
        /// local sale would differ from what the server sold.
        /// </summary>
        public IEnumerator CoSellItems(List<Item> pitems)
        {
            var temps = GetTemplateWithCountListByItemList(pitems);

            var enumerator = StartCoroutine<GameErrorCode>(Network.Backpack.CoSellItems(temps));
            yield return enumerator.ActualCoroutine;
            if (enumerator.ReturnValue == GameErrorCode.Success)
            {
                SellItems(pitems);
                FormattingItemList();
            }
            else
            {
                DebugLog.LogDebug("{0}", enumerator.ReturnValue);
            }
            yield return enumerator.ReturnValue;
        }

        /// <summary>
        /// 根据物品Item列表生成物品TemplateWithCount列表
        /// </summary>
        private List<TemplateWithCount> GetTemplateWithCountListByItemList(List<Item> pitems)
        {
            // A null or empty input gives an empty list. Duplicate template ids are not merged.
            List<TemplateWithCount> temps = new List<TemplateWithCount>();
            if (pitems != null && pitems.Count > 0)
            {
                for (int i = 0; i < pitems.Count; ++i)
                {
                    TemplateWithCount temp = new TemplateWithCount();
                    temp.TemplateId = pitems[i].TemplateId;
                    temp.Count = pitems[i].Count;
                    temps.Add(temp);
                }
            }
            return temps;
        }

        /// <summary>
        /// Only the template id is checked. The stack's count plays no part.
        /// </summary>
        public GameErrorCode CheckCanUseItems(Item pitem)
        {
            var wrapper = new ItemOperator(Client.CurrentPlayer.ItemInventory);
            return wrapper.CheckCanUseItems(pitem.TemplateId);
        }

        /// <summary>
        /// Does the same as UseItems but takes a template id instead of an Item. Both write
        /// IncreaseRealMoney and IncreaseGameMoney.
        /// </summary>
        public void UsetItem(string templateId)
        {
            var wrapper = new ItemOperator(Client.CurrentPlayer.ItemInventory);
            wrapper.UseItems(GameManager.Instance.PlayerLogic.SharedPlayerOperator, templateId, out IncreaseRealMoney, out IncreaseGameMoney);
        }

        internal void UseItems(Item pitem)
        {
            var wrapper = new ItemOperator(Client.CurrentPlayer.ItemInventory);
            wrapper.UseItems(GameManager.Instance.PlayerLogic.SharedPlayerOperator, pitem.TemplateId, out IncreaseRealMoney, out IncreaseGameMoney);
        }

        /// <summary>
        /// The item is used locally only after server Success. The callback then receives game
        /// money first and real money second. The callback is not null-checked, so it must be
        /// given.
        /// </summary>
        public IEnumerator CoUseItems(Item pitem, Action<ulong, uint> callback)
        {
            var enumerator = StartCoroutine<GameErrorCode>(Network.Backpack.CoUseItems(pitem.TemplateId));
            yield return enumerator.ActualCoroutine;
            if (enumerator.ReturnValue == GameErrorCode.Success)
            {
                UseItems(pitem);
                FormattingItemList();
                callback(IncreaseGameMoney, IncreaseRealMoney);
            }
            else
            {
                DebugLog.LogDebug(string.Format("[Debug] {0}", enumerator.ReturnValue));
            }
            yield return enumerator.ReturnValue;
        }

        /// <summary>
        /// Names of the items the last treasure box gave, joined with "、". It keeps its previous
        /// value when a response carries no items.
        /// </summary>
        public string GotTreasureName = "";

        /// <summary>
        /// Asks the operator which item opening this box needs, then resolves that item's template
        /// from the cache.
        /// </summary>
        public PokemonItemTemplate GetOpenTreasureBoxRequireItem(Item pitem)
        {
            var wrapper = new ItemOperator(Client.CurrentPlayer.ItemInventory);
            var requireItemTemplateId = wrapper.OpenTreasureBoxRequireItem(_treasureBoxTemplates[pitem.TemplateId]);
            return TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(requireItemTemplateId);
        }

        /// <summary>
        /// The count is a byte, so at most 255 boxes can be checked at once.
        /// </summary>
        public GameErrorCode CheckOpenTreasureBox(Item pitem, byte count)
        {
            var wrapper = new ItemOperator(Client.CurrentPlayer.ItemInventory);
            return wrapper.CheckOpenTreasureBox(Game.PlayerLogic.SharedPlayerOperator,
                _treasureBoxTemplates[pitem.TemplateId], count, out _needCostGameMoney);
        }

        private void OpenTreasureBox(Item pitem, byte count)
        {
            var wrapper = new ItemOperator(Client.CurrentPlayer.ItemInventory);
            wrapper.OpenTreasureBox(Game.PlayerLogic.SharedPlayerOperator, _treasureBoxTemplates[pitem.TemplateId], count);
        }

        /// <summary>
        /// Saves the box and count before the request so OpenTreasureBoxCallback can apply the
        /// opening locally. The refresh here only shows changes that have already been applied.
        /// </summary>
        public IEnumerator CoOpenTreasureBox(Item pitem, byte count)
        {
            _itemTreasureBox = pitem;
            _openTreasureBoxNum = count;
            var enumerator = StartCoroutine<GameErrorCode>(Network.Backpack.CoOpenTreasureBox(pitem.TemplateId, count));
            yield return enumerator.ActualCoroutine;
            if (enumerator.ReturnValue == GameErrorCode.Success)
            {
                FormattingItemList();
            }
            else
            {
                DebugLog.LogDebug(string.Format("[Debug] {0}", enumerator.ReturnValue));
            }
            yield return enumerator.ReturnValue;
        }
        private byte _openTreasureBoxNum = 0;
        /// <summary>
        /// Applies the saved box opening once and clears the saved state, so a second response does
        /// not remove boxes again. It then adds each reward to the inventory. Rewards A and B give
        /// "A、B" after the trailing separator is trimmed.
        /// </summary>
        internal void OpenTreasureBoxCallback(OpenTreasureBoxResponse response)
        {
            if (_itemTreasureBox != null)
            {
                OpenTreasureBox(_itemTreasureBox, _openTreasureBoxNum);
                _itemTreasureBox = null;
                _openTreasureBoxNum = 0;
            }

            //检查开启宝箱获得道具
            //show got treasure tips
            if (response.Items != null && response.Items.Count>0)
            {
                GotTreasureName = "";

                foreach (var item in response.Items.Values)
                {
                    GotTreasureName += TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(item.TemplateId).Name + "、";
                    // Rewards are added to the inventory, but the stacked list is not rebuilt
                    // here. It refreshes on its next read.
                    ClientApplication.Instance.CurrentPlayer.ItemInventory.AddItem(item.TemplateId, item.Count);
                }

                GotTreasureName = GotTreasureName.TrimEnd('、');
            }
            else
            {
                DebugLog.LogDebug("No data in response.Items.");
            }
        }

        #region 自动战斗一起获得的cost
        /// <summary>
        /// Adds items by template id and count, and adds equipment under its server id. No cached
        /// list is rebuilt here.
        /// </summary>
        internal void ProcessAutoFightTrophy(AddItems items, AddPlayerEquipments playerEquipmentEntities)
        {
            //添加道具
            foreach (KeyValuePair<string, int> keyValuePair in items.Items)
            {
                Client.CurrentPlayer.ItemInventory.AddItem(keyValuePair.Key, keyValuePair.Value);
            }

            //添加装备
            foreach (var e in playerEquipmentEntities.PlayerEquipmentEntities)
            {
                Client.CurrentPlayer.PlayerEquipmentInventory.AddEquipment(e.Id, PlayerEquipment.FromServer(e));
            }
        }
        #endregion

        #region 处理宝石
        /// <summary>
        /// Snapshot of the jewel stacks. It stays unchanged until SetJewelList is called again.
        /// </summary>
        public List<Item> JewelList { get; private set; }
        //设置宝石列表
        public void SetJewelList()
        {
            JewelList = GetAllItemOfType(ItemType.Jewel);
        }

        /// <summary>
        /// check if a player can disassemble the jewel
        /// </summary>
        public GameErrorCode CheckCanDisassembleJewel(string templateId, uint count)
        {
            var itemOperator = new ItemOperator(Client.CurrentPlayer.ItemInventory);
            return itemOperator.CheckCanDisassembleJewel(Game.PlayerLogic.SharedPlayerOperator, templateId, count);
        }

        private void DisassembleJewel(string templateId, uint count)
        {
            var itemOperator = new ItemOperator(Client.CurrentPlayer.ItemInventory);
            itemOperator.DisassembleJewel(Game.PlayerLogic.SharedPlayerOperator, templateId, count);
        }

        /// <summary>
        /// The request goes through the equipment network service, not the backpack one. The jewel
        /// is disassembled locally only after Success.
        /// </summary>
        public IEnumerator CoDisassembleJewel(Item item, uint count)
        {
            var enumerator = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoDisassembleJewel(item.TemplateId, count));
            yield return enumerator.ActualCoroutine;
            if (enumerator.ReturnValue == GameErrorCode.Success)
            {
                DisassembleJewel(item.TemplateId, count);
                FormattingItemList();
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", enumerator.ReturnValue);
            }
            yield return enumerator.ReturnValue;
        }
        #endregion

        #region 宝石升级
        public GameErrorCode CheckCanLevelUpJewel(Item item)
        {
            var itemOperator = new ItemOperator(Client.CurrentPlayer.ItemInventory);
            return itemOperator.CheckCanLevelUpJewel(Game.PlayerLogic.SharedPlayerOperator, item.TemplateId);
        }

        private void LevelUpJewel(Item item, bool isSuccess)
        {
            var itemOperator = new ItemOperator(Client.CurrentPlayer.ItemInventory);
            itemOperator.LevelUpJewel(Game.PlayerLogic.SharedPlayerOperator, item.TemplateId, isSuccess);
        }

        /// <summary>
        /// The item and callbacks must be stored before the request, because the server's reply is
        /// handled by LevelUpJewelCallback, not by this coroutine.
        /// </summary>
        public IEnumerator CoLevelUpJewel(Item item, Action<uint> levelupSuccessCallback, Action<uint> levelupFailCallback)
        {
            _item = item;
            _levelUpJewelSuccessCallback = levelupSuccessCallback;
            _levelUpJewelFailCallback = levelupFailCallback;
            var enumerator = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoLevelUpJewel(item.TemplateId));
            yield return enumerator.ActualCoroutine;
            if (enumerator.ReturnValue == GameErrorCode.Success)
            {
                //done in callback.
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", enumerator.ReturnValue);
            }
            yield return enumerator.ReturnValue;
        }

        /// <summary>
        /// Uses the _item stored by CoLevelUpJewel, so that coroutine must run first. The level-up
        /// is applied locally for both outcomes, and the matching callback receives the response's
        /// LuckPoint.
        /// </summary>
        internal void LevelUpJewelCallback(LevelUpJewelResponse response)
        {
            LevelUpJewel(_item, response.IsSuccess);
            if (response.IsSuccess)
            {
                if (_levelUpJewelSuccessCallback != null)
                    _levelUpJewelSuccessCallback(response.LuckPoint);
            }
            else
            {
                if (_levelUpJewelFailCallback != null)
                    _levelUpJewelFailCallback(response.LuckPoint);
            }
            _levelUpJewelSuccessCallback = null;
            _levelUpJewelFailCallback = null;
        }

        #endregion

        /// <summary>
        /// Invoked after both the equipment list and the item list have been rebuilt.
        /// </summary>
        public Action RefreshPlayerEquipmentListAction;
        public void RefreshPlayerEquipmentList()
        {
            SetPlayerEquipmentListByType();
            FormattingItemList();
            if (RefreshPlayerEquipmentListAction != null)
                RefreshPlayerEquipmentListAction();
        }
    }
}
