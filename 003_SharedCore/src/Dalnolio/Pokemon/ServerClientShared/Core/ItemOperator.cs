/*
 * Checks and performs item actions on one player's inventory: selling, using, opening treasure
 * boxes and pokemon eggs, and levelling up or breaking down jewels. Each action pairs a Check or
 * Can method with an apply method. The check only reads the inventory, player money and
 * TemplateManager templates, and returns a GameErrorCode. The apply method changes state without
 * rechecking. The jewel upgrade outcome arrives as the isSuccess argument. Every apply method
 * relies on the caller having run the matching check first.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class ItemOperator : OperatorBase
    {
        /// <summary>
        /// The inventory every method reads and changes; it is set once, in the constructor.
        /// </summary>
        private IItemInventoryEntity _itemInventory;
        public ItemOperator(IItemInventoryEntity entity)
        {
            // 这个方法只能在Server端使用共享Entity
            if (!entity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");
            _itemInventory = entity;
        }

        /// <summary>
        /// 检测是否可以出售Items
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public GameErrorCode CheckCanSellItems(IEnumerable<TemplateWithCount> items)
        {
            var result = GameErrorCode.Ok;
            // Quantities are summed per TemplateId so that repeated entries are checked together.
            // For [A×3, A×5], the second entry tests for 8 of A. The running total is clamped to
            // Int32.MaxValue before it reaches HasEnoughItem.
            var totals = new Dictionary<string, Int64>();
            foreach (var item in items)
            {
                Int64 total;
                totals.TryGetValue(item.TemplateId, out total);
                total += item.Count;
                totals[item.TemplateId] = total;
                result = _itemInventory.HasEnoughItem(item.TemplateId, (Int32)Math.Min(total, Int32.MaxValue));

                if (result != GameErrorCode.Ok)
                {
                    return result;
                }
            }
            return result;
        }
        /// <summary>
        /// 出售Item
        /// </summary>
        /// <param name="items"></param>
        /// <param name="increaseRealMoney"></param>
        /// <param name="increaseGameMoney"></param>
        public void SellItems(PlayerOperator playerOperator, IEnumerable<TemplateWithCount> items, out UInt32 increaseRealMoney, out UInt64 increaseGameMoney)
        {
            increaseRealMoney = 0;
            increaseGameMoney = 0;
            foreach (var item in items)
            {
                // Nothing is checked here. Each entry is consumed, then money is added at the
                // template's sell price times the count: SellGameMoney 20 and count 3 give 60. The
                // outs return the sums over all entries.
                _itemInventory.ConsumeItem(item.TemplateId, item.Count, LogEventTypes.ItemChangeReason.SellItemConsume); // 删除出售的道具
                // 增加金钱
                var itemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(item.TemplateId);
                var increase = (UInt32)((UInt32)itemTemplate.SellRealMoney * item.Count);
                increaseRealMoney += increase;
                playerOperator.IncreaseRealMoney(increase, increase, LogEventTypes.RealMoneyChangeReasons.SellItemIncrese, "", "");

                var increaseGame = (UInt64)itemTemplate.SellGameMoney * (UInt64)item.Count;
                increaseGameMoney += increaseGame;
                playerOperator.IncreaseGameMoney(increaseGame, increaseGame, LogEventTypes.GameMoneyChangeReasons.SellItemIncrese, "");
            }
        }

        /// <summary>
        /// 检测是否可以使用Item
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public GameErrorCode CheckCanUseItems(string templateId)
        {
            return _itemInventory.HasEnoughItem(templateId, 1);
        }
        /// <summary>
        /// 使用Item
        /// </summary>
        /// <param name="playerOperator"></param>
        /// <param name="templateId"></param>
        /// <param name="increaseRealMoney"></param>
        /// <param name="increaseGameMoney"></param>
        public void UseItems(PlayerOperator playerOperator, string templateId, out UInt32 increaseRealMoney, out UInt64 increaseGameMoney)
        {
            // Consumes one item and grants the template's IncreaseGameMoney and IncreaseRealMoney,
            // reporting both amounts through the outs.
            _itemInventory.ConsumeItem(templateId, 1, LogEventTypes.ItemChangeReason.UseItemConsume);
            var itemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(templateId);
            increaseGameMoney = itemTemplate.IncreaseGameMoney;
            playerOperator.IncreaseGameMoney(increaseGameMoney, increaseGameMoney, LogEventTypes.GameMoneyChangeReasons.UseItemIncrese, "");
            increaseRealMoney = itemTemplate.IncreaseRealMoney;
            playerOperator.IncreaseRealMoney(increaseRealMoney, increaseRealMoney, LogEventTypes.RealMoneyChangeReasons.UseItemIncrese, "", "");
        }


        /// <summary>
        /// 检测是否能够打开宝箱
        /// </summary>
        /// <param name="playerOperator"></param>
        /// <param name="template"></param>
        /// <param name="count">需要打开的数量</param>
        /// <param name="needCostGameMoney">能否打开，如果能打开并且needCostGameMoney为true需要花费钱</param>
        /// <returns></returns>
        public GameErrorCode CheckOpenTreasureBox(PlayerOperator playerOperator, TreasureBoxTemplate template, int count, out bool needCostGameMoney)
        {
            needCostGameMoney = false;
            if (count <= 0)
            {
                return GameErrorCode.ErrorNumber;
            }
            if (_itemInventory.HasEnoughItem(template.RequireItem, count) != GameErrorCode.Ok)
            {
                // Despite its name, needCostGameMoney flags a real-money top-up. Held RequireItem
                // units are used first, and each missing unit costs RequireRealMoney. For example,
                // count 5 with 2 held and RequireRealMoney 10 gives requireCount 3 and a price of
                // 30.
                needCostGameMoney = true;
            }
            if (needCostGameMoney)
            {
                var requireCount = count - _itemInventory.GetItemCount(template.RequireItem);
                // The product is computed in UInt64 so that a price beyond UInt32.MaxValue returns
                // ErrorNumber instead of wrapping.
                if ((UInt64)template.RequireRealMoney * (UInt64)requireCount > UInt32.MaxValue)
                {
                    return GameErrorCode.ErrorNumber;
                }
                var value = (UInt32)(template.RequireRealMoney * requireCount);
                var result = playerOperator.HaveEnoughRealMoney(value);
                if (result != GameErrorCode.Ok)
                {
                    return result;
                }
            }
            // The boxes themselves must all be held; missing boxes cannot be paid for.
            if (_itemInventory.HasEnoughItem(template.TreasureBoxId, count) != GameErrorCode.Ok)
            {
                return GameErrorCode.ItemNumNotEnough;
            }
            return GameErrorCode.Ok;
        }
        /// <summary>
        /// 打开宝箱时候需要消耗的道具
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public string OpenTreasureBoxRequireItem(TreasureBoxTemplate template)
        {
            return template.RequireItem;
        }
        public void OpenTreasureBox(PlayerOperator playerOperator, TreasureBoxTemplate template, int count)
        {
            var itemId = OpenTreasureBoxRequireItem(template);
            // Mirrors CheckOpenTreasureBox. With enough RequireItem it consumes count of them.
            // Otherwise it consumes every held unit and charges RequireRealMoney for each missing
            // one. Either way it then removes count boxes.
            if (_itemInventory.HasEnoughItem(template.RequireItem, count) == GameErrorCode.Ok)
            {
                _itemInventory.ConsumeItem(itemId, count, LogEventTypes.ItemChangeReason.TreasureBoxOpenOne);
            }
            else
            {
                var itemCount = _itemInventory.GetItemCount(template.RequireItem);
                _itemInventory.ConsumeItem(itemId, itemCount, LogEventTypes.ItemChangeReason.TreasureBoxOpenOne);
                var requireCount = count - itemCount;
                var realMoney = (UInt32)(template.RequireRealMoney * requireCount);
                playerOperator.UseRealMoney(realMoney, realMoney, LogEventTypes.RealMoneyChangeReasons.RealMoneyOpenTreasureBox, "", "");
            }
            _itemInventory.ConsumeItem(template.TreasureBoxId, count, LogEventTypes.ItemChangeReason.TreasureBoxOpenOne);
        }

        /// <summary>
        /// 检测是否可以合成宝石
        /// </summary>
        /// <param name="playerOperator"></param>
        /// <param name="jewelItemId"></param>
        /// <returns></returns>
        public GameErrorCode CheckCanLevelUpJewel(PlayerOperator playerOperator,String jewelItemId)
        {
            // The item template leads to its JewelTemplate through JewelId; every jewel method
            // resolves the pair this way.
            var jewelItemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(jewelItemId);//找到这种宝石对应的模版
            var jewelTemplate = TemplateManager.FindTemplateFromCache<JewelTemplate>(jewelItemTemplate.JewelId);
            if (String.IsNullOrEmpty(jewelTemplate.LevelUpTargetItemId))//如果LevelUpItemId为空，则该宝石不能升级
            {
                return GameErrorCode.ItemCantBeJewel;
            }
            // Checks run in this order: game money, one jewel, then LevelUpConsumeItemCount of
            // LevelUpConsumeItemId. The first failure is returned.
            UInt64 costGameMoney = jewelTemplate.LevelUpConsumeGameMoney;
            var result = playerOperator.HaveEnoughGameMoney(costGameMoney);   
            if(result != GameErrorCode.Ok)
            {
                return result;
            }
            result = _itemInventory.HasEnoughItem(jewelItemId, 1);
            if(result != GameErrorCode.Ok)
            {
                return result;
            }
            result = _itemInventory.HasEnoughItem(jewelTemplate.LevelUpConsumeItemId, jewelTemplate.LevelUpConsumeItemCount);
            return result;
        }
        /// <summary>
        /// 宝石升级
        /// </summary>
        /// <param name="playerOperator"></param>
        /// <param name="jewelItemId"></param>
        /// <param name="isSuccess"></param>
        public void LevelUpJewel(PlayerOperator playerOperator,String jewelItemId,Boolean isSuccess)
        {
            var jewelItemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(jewelItemId);
            var jewelTemplate = TemplateManager.FindTemplateFromCache<JewelTemplate>(jewelItemTemplate.JewelId);          
            // The consumption item and the game money are taken whether or not the upgrade
            // succeeds; only the jewel swap and the luck change depend on isSuccess.
            _itemInventory.ConsumeItem(jewelTemplate.LevelUpConsumeItemId, jewelTemplate.LevelUpConsumeItemCount, LogEventTypes.ItemChangeReason.JewelLevelUpConsume);//扣除对应数量的CorrespondingItemId的物品
            playerOperator.UseGameMoney(jewelTemplate.LevelUpConsumeGameMoney, jewelTemplate.LevelUpConsumeGameMoney, LogEventTypes.GameMoneyChangeReasons.LevelUpAssetConsume, "");//扣除对应的游戏币

            if(isSuccess)//如果合成宝石成功,扣除一个宝石1，加一个宝石2，重置幸运值为0
            {
                _itemInventory.ConsumeItem(jewelItemId, 1, LogEventTypes.ItemChangeReason.JewelLevelUpConsume);
                _itemInventory.AddItem(jewelTemplate.LevelUpTargetItemId, 1, LogEventTypes.ItemChangeReason.JewelLevelUpConsume);
                _itemInventory.LevelUpJewelLuckPoint = 0;//重置为0
            }
            else
            {
                // Luck keeps accumulating across failures until a success resets it to 0.
                _itemInventory.LevelUpJewelLuckPoint += jewelTemplate.LevelUpFailureLuckPoint;//失败之后，增加幸运值
            }
        }
        /// <summary>
        /// 宝石分解检测
        /// </summary>
        /// <param name="playerOperator"></param>
        /// <param name="jewelItemId"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public GameErrorCode CheckCanDisassembleJewel(PlayerOperator playerOperator, String jewelItemId,UInt32 count)
        {
            // count must be from 1 to Int32.MaxValue, because it is cast to Int32 for the
            // inventory calls.
            if(count==0 || count > Int32.MaxValue)
            {
                return GameErrorCode.ErrorNumber;//如果数量为0，则可能客户端发生了错误
            }

            GameErrorCode result = _itemInventory.HasEnoughItem(jewelItemId, (Int32)count);
            if (result != GameErrorCode.Ok)//宝石数量是否够
            {
                return result;
            }

            var jewelItemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(jewelItemId);
            var jewelTemplate = TemplateManager.FindTemplateFromCache<JewelTemplate>(jewelItemTemplate.JewelId);
            if (jewelTemplate.Level <= 1)//如果等级为1，则不能进行分解
            {
                return GameErrorCode.ItemCantBeDisassemble;
            }

            // Each cost is multiplied by count in UInt64 and checked against the type it is later
            // stored in. Real money is checked against UInt32. Game money is checked by division
            // so the product cannot wrap. Returned items are checked against Int32. For example,
            // DisassembleConsumeRealMoney 5 and count 3 give 15.
            UInt64 realMoneyTotal = (UInt64)jewelTemplate.DisassembleConsumeRealMoney * count;
            if (realMoneyTotal > UInt32.MaxValue)
            {
                return GameErrorCode.ErrorNumber;
            }
            if ((UInt64)jewelTemplate.DisassembleConsumeGameMoney > UInt64.MaxValue / count)
            {
                return GameErrorCode.ErrorNumber;
            }
            if ((UInt64)jewelTemplate.DisassembleReturnItemCount * count > Int32.MaxValue)
            {
                return GameErrorCode.ErrorNumber;
            }

            UInt32 realMoneyCost = (UInt32)realMoneyTotal;
            result = playerOperator.HaveEnoughRealMoney(realMoneyCost);
            if (result != GameErrorCode.Ok)//钻石数量是否够
            {
                return result;
            }

            UInt64 gameMoneyCost = jewelTemplate.DisassembleConsumeGameMoney * count;
            result = playerOperator.HaveEnoughGameMoney(gameMoneyCost);
            if (result != GameErrorCode.Ok)//金币是否够
            {
                return result;
            }
            return GameErrorCode.Ok;
        }
        /// <summary>
        /// 宝石分解
        /// </summary>
        /// <param name="playerOperator"></param>
        /// <param name="jewelItemId"></param>
        /// <param name="count"></param>
        public void DisassembleJewel(PlayerOperator playerOperator, String jewelItemId, UInt32 count)
        {
            var jewelItemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(jewelItemId);
            var jewelTemplate = TemplateManager.FindTemplateFromCache<JewelTemplate>(jewelItemTemplate.JewelId);
            // Recomputes the products that CheckCanDisassembleJewel bounded. It then charges real
            // money, charges game money, removes count jewels, and adds DisassembleReturnItemCount
            // × count return items.
            UInt32 realMoneyCost = jewelTemplate.DisassembleConsumeRealMoney * count;
            playerOperator.UseRealMoney(realMoneyCost,realMoneyCost,LogEventTypes.RealMoneyChangeReasons.JewelDisassembleConsume, "", "");

            UInt64 gameMoneyCost = jewelTemplate.DisassembleConsumeGameMoney * count;
            playerOperator.UseGameMoney(gameMoneyCost, gameMoneyCost, LogEventTypes.GameMoneyChangeReasons.JewelDisassembleConsume, "");

            _itemInventory.ConsumeItem(jewelItemId, (Int32)count, LogEventTypes.ItemChangeReason.JewelDisassembleConsume);//消耗宝石
            _itemInventory.AddItem(jewelTemplate.DisassembleReturnItemId, (Int32)(jewelTemplate.DisassembleReturnItemCount * count), LogEventTypes.ItemChangeReason.JewelDisassembleConsume);//增加宝石分解返回物品
        }

        /// <summary>
        /// 检测是否能够打开宠物蛋
        /// </summary>
        /// <param name="eggTemplate"></param>
        /// <param name="pokemonInventory"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public GameErrorCode CheckCanOpenPokemonEgg<TPokemon>(PokemonEggTemplate eggTemplate, IPokemonInventoryEntity<TPokemon> pokemonInventory, Int32 count) where TPokemon : IPokemonEntity
        {
            // Checks run in order: positive count, template present, eggs held, then room in the
            // pokemon inventory.
            if (count <= 0)
            {
                return GameErrorCode.ErrorNumber;
            }
            if (eggTemplate == null)
            {
                return GameErrorCode.PokemonEggTemplateNotFound; // 宠物蛋模版没有找到
            }
            var result = _itemInventory.HasEnoughItem(eggTemplate.PokemonEggId, count);
            if (result != GameErrorCode.Ok)
            {
                return result;
            }
            // Room is needed for LootCount pokemon per egg: 3 eggs with LootCount 2 ask IsFull
            // about 6.
            if (pokemonInventory.IsFull(eggTemplate.LootCount * count))
            {
                return GameErrorCode.PokemonInventoryFull;
            }
            return GameErrorCode.Ok;
        }

        /// <summary>
        /// 打开宠物蛋
        /// </summary>
        /// <param name="eggTemplate"></param>
        /// <param name="count"></param>
        public void OpenPokemonEgg(PokemonEggTemplate eggTemplate, Int32 count)
        {
            // Only removes count eggs; no pokemon is added here.
            _itemInventory.ConsumeItem(eggTemplate.PokemonEggId, count, LogEventTypes.ItemChangeReason.OpenPokemonEgg);
        } 
    }
}
