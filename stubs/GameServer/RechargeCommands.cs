// Part of the game server stand-in: recharge and VIP (month card days, VIP boxes, exchanging paid orders).
using System;
using System.Collections.Generic;
using System.Xml;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    public static class RechargeCommands
    {
        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.Client_GetCardValidPeriod, GetCardValidPeriod);
            table.Add(CommandCodes.Client_BuyVipBox, BuyVipBox);
            table.Add(CommandCodes.MakeOrder, MakeOrder);
        }

        /// <summary>The month cards' last days ("CardId|Date,..."): none, no month card was paid.</summary>
        private static ResponseBodyBase GetCardValidPeriod(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            return new SimpleStringResponse { Result = GameErrorCode.Success, Message = string.Empty };
        }

        /// <summary>
        /// The VIP box the request names (VipBox.xml; ArgumentInvalid if none): its items, a new pokemon for each
        /// pokemon in it; its diamonds taken and the box kept as bought.
        /// </summary>
        private static ResponseBodyBase BuyVipBox(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            var request = context.RequestAs<SimpleStringRequest>();
            var row = request == null ? null : context.World.Templates.Find("VipBox", request.Name);
            if (player == null || row == null)
                return CommandContext.Fail<BuyVipBoxResponse>(GameErrorCode.ArgumentInvalid);

            var response = new BuyVipBoxResponse { Result = GameErrorCode.Success, VipBoxId = row.Id };
            foreach (var item in BoxItems(context.World, row.Id))
            {
                var pokemon = context.World.Templates.Find("Pokemon", item.TemplateId);
                if (pokemon == null)
                {
                    response.Items.Add(item);
                    player.Entity.ItemInventory.AddItem(item.TemplateId, item.Count);
                    continue;
                }
                for (var i = 0; i < item.Count; i++)
                {
                    var entity = PokemonEntity.CreateForNet();
                    entity.Id = Guid.NewGuid();
                    entity.TemplateId = item.TemplateId;
                    entity.Level = 1;
                    entity.IsMale = player.Entity.IsMale;
                    entity.CreateTime = DateTime.Now;
                    for (var s = 0; s < pokemon.GetByte("skillcount"); s++)
                        entity.SkillLevels.Add(0);
                    player.Entity.PokemonInventoryEntity.Pokemons.Add(entity.Id, entity);
                    response.Pokemons.Add(entity);
                }
            }
            player.Entity.RealMoney -= (uint)Math.Min(player.Entity.RealMoney, row.GetInt64("consumerealmoney"));
            player.Recharge.BuyVipBoxList.Add(row.Id);
            context.World.Recount(player);
            return response;
        }

        /// <summary>The player's paid orders not yet exchanged: none reach the stand-in (the SDK stand-in's pay answers unpaid).</summary>
        private static ResponseBodyBase MakeOrder(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<MakeOrderResponse>(GameErrorCode.PlayerNotFound);
            return new MakeOrderResponse
            {
                Result = GameErrorCode.Success,
                RealMoney = player.Entity.RealMoney,
                BaseRealMoneyCount = player.Recharge.BaseRealMoneyCount,
                VipLevel = player.Entity.VipLevel
            };
        }

        /// <summary>The Items of a VipBox.xml row (its child elements).</summary>
        private static List<TemplateWithCount> BoxItems(World world, string vipBoxId)
        {
            var items = new List<TemplateWithCount>();
            var box = world.Templates.Find("VipBox", vipBoxId);
            if (box != null)
                foreach (XmlElement item in box.Element.GetElementsByTagName("Item"))
                    items.Add(new TemplateWithCount { TemplateId = item.GetAttribute("templateid"), Count = int.Parse(item.GetAttribute("count")) });
            return items;
        }
    }
}
