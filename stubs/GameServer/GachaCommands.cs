// Part of the game server stand-in: the pokemon park's gacha (normal and rare, one or ten draws) and its special items.
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    public static class GachaCommands
    {
        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.NormalGacha, context => Gacha(context, false));
            table.Add(CommandCodes.SpecialGacha, context => Gacha(context, true));
            table.Add(CommandCodes.GachaInfo, GachaInfo);
        }

        /// <summary>The items the park shows as special: the isshow rows of RareGacha.xml and RareGachaPartTwo.xml.</summary>
        private static ResponseBodyBase GachaInfo(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var templates = context.World.Templates;
            var response = new GachaSpecialItemsResponse { Result = GameErrorCode.Success };
            foreach (var itemId in templates.Rows("RareGacha").Concat(templates.Rows("RareGachaPartTwo"))
                         .Where(r => r.Get("isshow") == "1").Select(r => r.Get("itemid")).Distinct())
                response.GachaSpecialItemInfos.Add(new GachaSpecialItemInfo { TemplateId = itemId });
            return response;
        }

        /// <summary>
        /// One or ten draws, checked and charged by the shared gacha operators as the client's GachaOperations does
        /// (the gacha items first, the rest in game money or diamonds; the rare one free once per
        /// FreeRareGachaWaitSeconds). Normal: each from NormalGacha.xml; rare one: from RareGacha.xml (the player's
        /// first: its isfirstgacha rows); rare ten: nine from RareGachaPartOne.xml and one from RareGachaPartTwo.xml;
        /// by their weights. Pokemons go to the depot (by mail where it is full), items to the bag.
        /// </summary>
        private static ResponseBodyBase Gacha(CommandContext context, bool rare)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            var request = context.RequestAs<SimpleCountRequest>();
            if (player == null || request == null || (request.Count != 1 && request.Count != 10))
                return CommandContext.Fail<GachaResponse>(GameErrorCode.ArgumentInvalid);
            var world = context.World;
            var entity = player.Entity;
            var playerOperator = world.PlayerOperator(entity);
            var items = SharedEntityView<IItemInventoryEntity>.Of(entity.ItemInventory);
            GachaOperator gacha;
            if (!rare)
                gacha = request.Count == 1 ? (GachaOperator)new SingleNormalGachaOperator(items) : new MultiNormalGachaOperator(items, request.Count);
            else if (request.Count == 1)
                gacha = new SingleRareGachaOperator(items, SharedEntityView<IGachaEntity>.Of(player.Gacha), DateTime.Now);
            else
                gacha = new MultiRareGachaOperator(items, request.Count);
            bool needMoney;
            var code = gacha.CheckCanGacha(playerOperator, out needMoney);
            if (code != GameErrorCode.Success)
                return CommandContext.Fail<GachaResponse>(code);
            ulong cost;
            gacha.Gacha(playerOperator, out cost);

            var drawn = new List<string>();
            if (!rare)
                drawn.AddRange(Enumerable.Range(0, request.Count).Select(i => Draw(world, world.Templates.Rows("NormalGacha"))));
            else if (request.Count == 1)
            {
                var rows = world.Templates.Rows("RareGacha");
                if (player.Gacha.IsFirstRareGacha && rows.Any(r => r.Get("isfirstgacha") == "1"))
                    rows = rows.Where(r => r.Get("isfirstgacha") == "1").ToList();
                drawn.Add(Draw(world, rows));
                player.Gacha.IsFirstRareGacha = false;
            }
            else
            {
                drawn.AddRange(Enumerable.Range(0, request.Count - 1).Select(i => Draw(world, world.Templates.Rows("RareGachaPartOne"))));
                drawn.Add(Draw(world, world.Templates.Rows("RareGachaPartTwo")));
            }
            return Give(world, player, drawn.Where(id => !string.IsNullOrEmpty(id)));
        }

        /// <summary>The itemid of a row drawn by the rows' weights (null if they weigh nothing).</summary>
        private static string Draw(World world, IList<TemplateRow> rows)
        {
            var row = world.DrawByWeight(rows, r => r.GetInt64("weight"));
            return row == null ? null : row.Get("itemid");
        }

        /// <summary>Puts the drawn pokemons into the depot (a mail once it is full) and the drawn items into the bag.</summary>
        private static GachaResponse Give(World world, PlayerState player, IEnumerable<string> drawn)
        {
            var response = new GachaResponse { Result = GameErrorCode.Success };
            var entity = player.Entity;
            var mailed = new MailEntity { Title = "精灵背包已满", Content = "精灵乐园抽到的精灵", Sender = "系统", SenderType = SenderType.Server, MailType = "System" };
            foreach (var id in drawn)
            {
                if (world.Templates.Find("Pokemon", id) == null)
                {
                    entity.ItemInventory.AddItem(id, 1);
                    var item = response.Items.FirstOrDefault(i => i.TemplateId == id);
                    if (item == null)
                        response.Items.Add(new TemplateWithCount { TemplateId = id, Count = 1 });
                    else
                        item.Count++;
                }
                else if (entity.PokemonInventoryEntity.Pokemons.Count >= entity.PokemonInventoryEntity.PokemonBagCellCount)
                    mailed.Pokemons.Add(id);
                else
                    response.Pokemons.Add(world.AddNewPokemon(entity, id, 1));
            }
            if (mailed.Pokemons.Count > 0)
            {
                player.Mails.Add(MailCommands.Copy(mailed, world.NextMailId(), DateTime.Now));
                response.NeedGetPokemonFromMail = true;
            }
            return response;
        }
    }
}
