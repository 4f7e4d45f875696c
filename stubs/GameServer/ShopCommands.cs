// Part of the game server stand-in: the shop (its items, buying one or all, refreshing) and buying game money.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    public static class ShopCommands
    {
        /// <summary>The number of slots of a player's shop.</summary>
        public const int ShopSlotCount = 6;

        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.GetShopItems, GetShopItems);
            table.Add(CommandCodes.ManualRefreshShopItem, ManualRefreshShopItems);
            table.Add(CommandCodes.BuyShopItems, BuyShopItems);
            table.Add(CommandCodes.BuyAllShopItems, BuyAllShopItems);
            table.Add(CommandCodes.UseBeansToBuyGameMoney, BuyGameMoney);
        }

        /// <summary>The player's shop; a new one on the first visit of a day.</summary>
        private static ResponseBodyBase GetShopItems(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<GetShopItemsResponse>(GameErrorCode.PlayerNotFound);
            if (player.Shop == null || player.Shop.LastRefreshTime.Date != DateTime.Now.Date)
                player.Shop = NewShop(context.World, player, player.Shop);
            return new GetShopItemsResponse { Result = GameErrorCode.Success, ShopEntity = player.Shop };
        }

        /// <summary>A new shop for the refresh cost (CoreSetting ManualRefreshShopCost diamonds).</summary>
        private static ResponseBodyBase ManualRefreshShopItems(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<ManualRefreshShopItemsResponse>(GameErrorCode.PlayerNotFound);
            player.Entity.RealMoney -= Math.Min(player.Entity.RealMoney, context.World.NewCoreSetting(null).ManualRefreshShopCost);
            player.Shop = NewShop(context.World, player, player.Shop);
            return new ManualRefreshShopItemsResponse
            {
                Result = GameErrorCode.Success,
                ShopEntity = player.Shop,
                RealMoney = player.Entity.RealMoney
            };
        }

        /// <summary>The item of the slot the request names (ArgumentInvalid if none or sold), for its price.</summary>
        private static ResponseBodyBase BuyShopItems(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            var request = context.RequestAs<BuyItemsRequest>();
            if (player == null || player.Shop == null || request == null)
                return CommandContext.Fail<BuyItemsResponse>(GameErrorCode.ArgumentInvalid);
            var item = player.Shop.GetShopItem(request.Position);
            if (item == null || item.HaveBeenSold)
                return CommandContext.Fail<BuyItemsResponse>(GameErrorCode.ArgumentInvalid);
            var response = new BuyItemsResponse { Result = GameErrorCode.Success };
            Sell(context.World, player, item, response);
            return Bought(context.World, player, response);
        }

        /// <summary>Every unsold item of the shop, for their prices.</summary>
        private static ResponseBodyBase BuyAllShopItems(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            if (player == null || player.Shop == null)
                return CommandContext.Fail<BuyItemsResponse>(GameErrorCode.ArgumentInvalid);
            var response = new BuyItemsResponse { Result = GameErrorCode.Success };
            foreach (var item in player.Shop.ShopItems.Values.Where(i => !i.HaveBeenSold).ToList())
                Sell(context.World, player, item, response);
            return Bought(context.World, player, response);
        }

        /// <summary>
        /// Buys game money the request's number of times: each the diamonds of BuyGameMoney.xml's row of that buy of
        /// the day, for the amount the client shows (by the player's level) times the multiplier drawn from the row's CriticalInfos.
        /// </summary>
        private static ResponseBodyBase BuyGameMoney(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            var request = context.RequestAs<SimpleByteRequest>();
            if (player == null || request == null)
                return CommandContext.Fail<BuyGameMoneyResponse>(GameErrorCode.ArgumentInvalid);
            if (player.Shop == null)
                player.Shop = NewShop(context.World, player, null);
            var shop = player.Shop;
            if (shop.LastBuyGameMoneyTime.Date != DateTime.Now.Date)
                shop.BuyGameMoneyCount = 0;
            shop.LastBuyGameMoneyTime = DateTime.Now;

            var response = new BuyGameMoneyResponse { Result = GameErrorCode.Success };
            for (var i = 0; i < request.Value; i++)
            {
                shop.BuyGameMoneyCount++;
                var row = context.World.Templates.Find("BuyGameMoney",
                    "BuyGameMoney" + shop.BuyGameMoneyCount.ToString(CultureInfo.InvariantCulture));
                var cost = (uint)Math.Min(player.Entity.RealMoney, row == null ? 0 : row.GetInt64("realmoneycost"));
                var critical = Critical(context.World, row);
                var amount = AmountOfBuyGameMoney(player.Entity.Level) * critical;
                player.Entity.RealMoney -= cost;
                player.Entity.GameMoney += amount;
                response.BuyGameMoneyRecords.Add(new BuyGameMoneyRecord { CriticalCount = critical, GameMoneyIncrease = amount, RealMoneyDecrease = cost });
            }
            response.GameMoney = player.Entity.GameMoney;
            response.RealMoney = player.Entity.RealMoney;
            return response;
        }

        /// <summary>A buy's multiplier: an item of the row's CriticalInfos drawn by its weight, within its multilowerlimit..multiupperlimit (1 without).</summary>
        private static byte Critical(World world, TemplateRow row)
        {
            var items = row == null ? new List<XmlElement>() : row.Element.SelectNodes("CriticalInfos/Item").Cast<XmlElement>().ToList();
            var item = world.DrawByWeight(items, i => long.Parse(i.GetAttribute("weight"), CultureInfo.InvariantCulture));
            return item == null ? (byte)1 : (byte)world.DrawWithin(int.Parse(item.GetAttribute("multilowerlimit"), CultureInfo.InvariantCulture),
                int.Parse(item.GetAttribute("multiupperlimit"), CultureInfo.InvariantCulture));
        }

        /// <summary>The game money one buy gives at a level (ShopOperations.AmountOfBuyGameMoney).</summary>
        private static ulong AmountOfBuyGameMoney(byte level)
        {
            return (ulong)((double)level * 200 * Math.Max(Math.Ceiling((double)78 * Math.Pow(level, -1.185)), 2));
        }

        /// <summary>
        /// A shop of Shop.xml rows drawn from those whose level and VIP ranges hold the player's, in slots 0.. in the
        /// order drawn, nothing sold; the day's buy-game-money count carried over from the old shop.
        /// </summary>
        private static ShopEntity NewShop(World world, PlayerState player, ShopEntity old)
        {
            var shop = ShopEntity.CreateForNet();
            shop.LastRefreshTime = DateTime.Now;
            if (old != null)
            {
                shop.BuyGameMoneyCount = old.BuyGameMoneyCount;
                shop.LastBuyGameMoneyTime = old.LastBuyGameMoneyTime;
            }
            var level = player.Entity.Level;
            var vip = player.Entity.VipLevel;
            byte slot = 0;
            var rows = world.Templates.Rows("Shop").Where(row =>
                level >= row.GetInt64("playerlevellowerlimit") && level <= row.GetInt64("playerlevelupperlimit", long.MaxValue) &&
                vip >= row.GetInt64("playerviplowerlimit") && vip <= row.GetInt64("playervipupperlimit", long.MaxValue));
            foreach (var row in world.DrawDistinct(rows, ShopSlotCount))
            {
                shop.ShopItems.Add(slot, new ShopItemInfo { Slot = slot, TemplateId = row.Id, HaveBeenSold = false });
                slot++;
            }
            return shop;
        }

        /// <summary>Marks the item sold, takes its price (as ShopOperator prices it) and puts what it gives into the response.</summary>
        private static void Sell(World world, PlayerState player, ShopItemInfo item, BuyItemsResponse response)
        {
            item.HaveBeenSold = true;
            var shopRow = world.Templates.Find("Shop", item.TemplateId);
            if (shopRow == null)
                return;
            var itemId = shopRow.Get("itemid");
            var count = shopRow.GetInt32("itemcount", 1);
            var discount = double.Parse(shopRow.Get("itemdiscount", "1"), CultureInfo.InvariantCulture);
            var itemRow = world.Templates.Find("PokemonItem", itemId);
            var equipmentRow = itemRow == null ? world.Templates.Find("PlayerEquipment", itemId) : null;
            var priced = itemRow ?? equipmentRow;
            if (priced != null)
            {
                var gameMoney = (ulong)Math.Ceiling(priced.GetInt64("buygamemoney") * count * discount);
                var realMoney = (uint)Math.Ceiling(priced.GetInt64("buyrealmoney") * count * discount);
                player.Entity.GameMoney -= Math.Min(player.Entity.GameMoney, gameMoney);
                player.Entity.RealMoney -= Math.Min(player.Entity.RealMoney, realMoney);
            }
            if (itemRow != null)
            {
                response.ShopItems.Add(new TemplateWithCount { TemplateId = itemId, Count = count });
                player.Entity.ItemInventory.AddItem(itemId, count);
            }
            else if (equipmentRow != null)
            {
                for (var i = 0; i < count; i++)
                    response.PlayerEquipments.Add(world.AddNewEquipment(player.Entity, itemId));
            }
        }

        /// <summary>The money left; a shop all sold is refreshed (a new one in the response).</summary>
        private static BuyItemsResponse Bought(World world, PlayerState player, BuyItemsResponse response)
        {
            response.GameMoney = player.Entity.GameMoney;
            response.RealMoney = player.Entity.RealMoney;
            response.IsRefreshedShop = player.Shop.ShopItems.Values.All(i => i.HaveBeenSold);
            if (response.IsRefreshedShop)
            {
                player.Shop = NewShop(world, player, player.Shop);
                response.ShopEntity = player.Shop;
            }
            return response;
        }
    }
}
