// Part of the game server stand-in: the backpack (sell, use, open treasure boxes, batch sell equipments) and pokemon eggs.
using System;
using System.Globalization;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    public static class BackpackCommands
    {
        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.GetItems, GetItems);
            table.Add(CommandCodes.SellItems, SellItems);
            table.Add(CommandCodes.UseItems, UseItems);
            table.Add(CommandCodes.OpenTreasureBox, OpenTreasureBox);
            table.Add(CommandCodes.BatchSellEquipments, BatchSellEquipments);
            table.Add(CommandCodes.OpenPokemonEgg, OpenPokemonEgg);
        }

        /// <summary>A new player's bag: World.xml NewPlayer items ("id|count,...") and equipments ("id,...").</summary>
        internal static void GiveNewPlayerItems(World world, PlayerEntity entity)
        {
            foreach (var part in Split(world.NewPlayerItems))
            {
                var pair = part.Split('|');
                entity.ItemInventory.AddItem(pair[0].Trim(), pair.Length > 1 ? int.Parse(pair[1], CultureInfo.InvariantCulture) : 1);
            }
            foreach (var templateId in Split(world.NewPlayerEquipments))
            {
                world.AddNewEquipment(entity, templateId);
            }
        }

        private static ResponseBodyBase GetItems(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<GetItemsResponse>(GameErrorCode.PlayerNotFound);
            return new GetItemsResponse { Result = GameErrorCode.Success, ItemInventory = player.Entity.ItemInventory };
        }

        /// <summary>Takes the sold items from the bag and pays their PokemonItem.xml sell price.</summary>
        private static ResponseBodyBase SellItems(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<SellItemsRequest>();
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<SellItemsResponse>(GameErrorCode.PlayerNotFound);
            if (request == null || request.Items == null || request.Items.Any(i => ItemRow(context, i.TemplateId) == null || i.Count <= 0))
                return CommandContext.Fail<SellItemsResponse>(GameErrorCode.ArgumentInvalid);
            foreach (var item in request.Items)
            {
                var row = ItemRow(context, item.TemplateId);
                Take(player.Entity, item.TemplateId, item.Count);
                player.Entity.GameMoney += (ulong)row.GetInt64("sellgamemoney") * (ulong)item.Count;
                player.Entity.RealMoney += (uint)row.GetInt64("sellrealmoney") * (uint)item.Count;
            }
            return new SellItemsResponse { Result = GameErrorCode.Success };
        }

        /// <summary>Uses one item: takes it from the bag and gives its increasegamemoney / increaserealmoney.</summary>
        private static ResponseBodyBase UseItems(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<SimpleTemplateIdRequest>();
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<UseItemsResponse>(GameErrorCode.PlayerNotFound);
            var row = request == null ? null : ItemRow(context, request.TemplateId);
            if (row == null)
                return CommandContext.Fail<UseItemsResponse>(GameErrorCode.ArgumentInvalid);
            Take(player.Entity, request.TemplateId, 1);
            player.Entity.GameMoney += (ulong)row.GetInt64("increasegamemoney");
            player.Entity.RealMoney += (uint)row.GetInt64("increaserealmoney");
            return new UseItemsResponse { Result = GameErrorCode.Success };
        }

        /// <summary>
        /// Opens COUNT boxes of the TreasureBox.xml row whose treasureboxid the request names: takes the boxes and the
        /// keys (diamonds for the keys missing), and drops lootcount loot items drawn from the row's list, one each per box.
        /// </summary>
        private static ResponseBodyBase OpenTreasureBox(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<OpenTreasureBoxRequest>();
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<OpenTreasureBoxResponse>(GameErrorCode.PlayerNotFound);
            var box = request == null ? null
                : context.World.Templates.Rows("TreasureBox").FirstOrDefault(r => r.Get("treasureboxid") == request.TemplateId);
            if (box == null || request.Count == 0)
                return CommandContext.Fail<OpenTreasureBoxResponse>(GameErrorCode.ArgumentInvalid);

            var entity = player.Entity;
            var keyId = box.Get("requireitem", string.Empty);
            var keys = Math.Min(request.Count, entity.ItemInventory.GetItemCount(keyId));
            Take(entity, keyId, keys);
            entity.RealMoney -= Math.Min(entity.RealMoney, (uint)box.GetInt64("requirerealmoney") * (uint)(request.Count - keys));
            Take(entity, request.TemplateId, request.Count);

            var response = new OpenTreasureBoxResponse { Result = GameErrorCode.Success };
            for (var i = 0; i < request.Count; i++)
                foreach (var lootId in context.World.DrawDistinct(Split(box.Get("lootitemsstr")), box.GetInt32("lootcount", 1)))
                {
                    TemplateWithCount dropped;
                    if (!response.Items.TryGetValue(lootId, out dropped))
                        response.Items[lootId] = dropped = new TemplateWithCount { TemplateId = lootId, Count = 0 };
                    dropped.Count++;
                    entity.ItemInventory.AddItem(lootId, 1);
                }
            return response;
        }

        /// <summary>
        /// Sells equipments of the bag by id for their PlayerEquipment.xml sellgamemoney, as the shared
        /// PlayerEquipmentInventoryOperator allows and does it (their enhance material and jewels back to the bag); answers the money now held.
        /// </summary>
        private static ResponseBodyBase BatchSellEquipments(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<BatchSellEquipmentsRequest>();
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<SimpleGameMoneyResponse>(GameErrorCode.PlayerNotFound);
            var equipments = player.Entity.PlayerEquipmentInventory.Equipments;
            if (request == null || request.EquipmentIds == null || request.EquipmentIds.Any(id => !equipments.ContainsKey(id)))
                return CommandContext.Fail<SimpleGameMoneyResponse>(GameErrorCode.ArgumentInvalid);
            var sold = request.EquipmentIds.Select(id => equipments[id]).ToList();
            var equipmentInventoryOperator = context.World.PlayerEquipmentInventoryOperator(player.Entity);
            var error = equipmentInventoryOperator.CheckCanSellPlayerEquipments(sold);
            if (error != GameErrorCode.Success)
                return CommandContext.Fail<SimpleGameMoneyResponse>(error);
            ulong gameMoney;
            equipmentInventoryOperator.SellPlayerEquipments(context.World.PlayerOperator(player.Entity), sold, player.Entity.ItemInventory, out gameMoney);
            return new SimpleGameMoneyResponse { Result = GameErrorCode.Success, GameMoney = player.Entity.GameMoney };
        }

        /// <summary>
        /// Opens COUNT eggs of the PokemonEgg.xml row whose pokemoneggid the request names: takes the eggs and hatches
        /// lootcount pokemons per egg, drawn from the row's loot list, at level 1, into the player's bag.
        /// </summary>
        private static ResponseBodyBase OpenPokemonEgg(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<OpenPokemonEggRequest>();
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<OpenPokemonEggResponse>(GameErrorCode.PlayerNotFound);
            var egg = request == null ? null
                : context.World.Templates.Rows("PokemonEgg").FirstOrDefault(r => r.Get("pokemoneggid") == request.TemplateId);
            var loot = egg == null ? new string[0] : Split(egg.Get("lootitemsstr")).ToArray();
            if (loot.Length == 0 || request.Count <= 0)
                return CommandContext.Fail<OpenPokemonEggResponse>(GameErrorCode.ArgumentInvalid);

            var entity = player.Entity;
            Take(entity, request.TemplateId, request.Count);
            var response = new OpenPokemonEggResponse { Result = GameErrorCode.Success };
            for (var i = 0; i < request.Count * Math.Max(1, egg.GetInt32("lootcount", 1)); i++)
            {
                response.Pokemons.Add(context.World.AddNewPokemon(entity, loot[context.World.Random.Next(loot.Length)], 1));
            }
            return response;
        }

        private static TemplateRow ItemRow(CommandContext context, string templateId)
        {
            return string.IsNullOrEmpty(templateId) ? null : context.World.Templates.Find("PokemonItem", templateId);
        }

        /// <summary>Takes up to COUNT of an item from the bag.</summary>
        private static void Take(PlayerEntity entity, string templateId, int count)
        {
            count = Math.Min(count, entity.ItemInventory.GetItemCount(templateId));
            if (count > 0)
                entity.ItemInventory.ConsumeItem(templateId, count, default);
        }

        private static string[] Split(string list)
        {
            return (list ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
        }
    }
}
