// Part of the game server stand-in: the arena (enter, fight a player of the ranking, fight records, rank award)
// and its shop (open, auto and manual refresh, buy).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    public static class ArenaCommands
    {
        /// <summary>How many places above (or, at the top, below) a player the arena offers to fight.</summary>
        private const int EnemyCount = 6;

        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.CommandArenaEnter, EnterArena);
            table.Add(CommandCodes.CommandArenaFightWith, FightWithPlayer);
            table.Add(CommandCodes.CommandArenaFightWithRecord, GetFightRecords);
            table.Add(CommandCodes.CommandArenaGetArenaRewards, GetRankAward);
            table.Add(CommandCodes.CommandArenaEnterShop, OpenShop);
            table.Add(CommandCodes.CommandArenaAutoRequestArenaShop, AutoRefreshShop);
            table.Add(CommandCodes.CommandArenaRefreshShop, ManualRefreshShop);
            table.Add(CommandCodes.CommandArenaPurchaseArenaGoods, BuyShopItem);
        }

        /// <summary>The player's arena place (made on first entering) and the places it may fight.</summary>
        private static ResponseBodyBase EnterArena(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            if (context.Player == null)
                return CommandContext.Fail<EnterArenaResponse>(GameErrorCode.PlayerNotFound);
            var place = context.World.ArenaPlaceOf(context.Player);
            var response = new EnterArenaResponse { Result = GameErrorCode.Success, ArenaInfo = ArenaInfo(context.World, place) };
            foreach (var enemy in Enemies(context.World, place))
                response.Enemys[enemy.Id] = BasePlayer(context.World, enemy);
            return response;
        }

        /// <summary>
        /// A fight with one of the offered places (PlayerArenaNotFound otherwise), fought out by FightRecords: the
        /// attacker who wins takes the enemy's rank where it is better. Both sides get a record. A fight beyond the
        /// free ones of the day is one bought: it costs the BuyFightCountCost diamonds the client asked the player for
        /// (MoneyNotEnough if short).
        /// A won fight gives the honor of the shared ArenaOperator.CalculateHonor for the enemy's rank and the minutes
        /// since the player's last fight (or its entering the arena).
        /// </summary>
        private static ResponseBodyBase FightWithPlayer(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<SimpleGuidRequest>();
            var player = context.Player;
            if (player == null || request == null)
                return CommandContext.Fail<FightWithPlayerResponse>(GameErrorCode.PlayerNotFound);
            var world = context.World;
            var place = world.ArenaPlaceOf(player);
            var enemy = Enemies(world, place).FirstOrDefault(p => p.Id == request.Id);
            if (enemy == null)
                return CommandContext.Fail<FightWithPlayerResponse>(GameErrorCode.PlayerArenaNotFound);
            var setting = world.NewCoreSetting(null);
            var paid = place.Arena.FightCountOfToday >= setting.MaxFreeFightWithPlayerCount;
            if (paid && player.Entity.RealMoney < setting.BuyFightCountCost)
                return CommandContext.Fail<FightWithPlayerResponse>(GameErrorCode.MoneyNotEnough);
            var fight = FightRecords.Fight(world, player, BasePlayer(world, enemy).Name, 0, EnemyFightInfos(world, enemy));

            var now = DateTime.Now;
            var rank = world.ArenaRankOf(place);
            var enemyRank = world.ArenaRankOf(enemy);
            if (fight.Win && enemyRank < rank)
            {
                world.ArenaRanking[enemyRank - 1] = place;
                world.ArenaRanking[rank - 1] = enemy;
                SetRank(enemy, rank);
                SetRank(place, enemyRank);
            }
            var minutes = (now - place.Arena.LastFightTime).TotalMinutes;
            place.Arena.LastFightTime = now;
            if (!paid)
                place.Arena.FightCountOfToday += 1;
            else
            {
                place.Arena.BuyFightCountOfToday += 1;
                player.Entity.RealMoney -= setting.BuyFightCountCost;
            }
            var enemyEntity = BasePlayer(world, enemy);
            place.Records.Add(new ArenaRecord { At = now, Entity = Record(enemyEntity, true, fight.Win, rank, world.ArenaRankOf(place)) });
            enemy.Records.Add(new ArenaRecord { At = now, Entity = Record(BasePlayer(world, place), false, !fight.Win, enemyRank, world.ArenaRankOf(enemy)) });
            if (fight.Win)
                place.Arena.Honor += ArenaOperator.CalculateHonor(enemyRank, minutes);

            var response = new FightWithPlayerResponse
            {
                Result = GameErrorCode.Success,
                Rank = world.ArenaRankOf(place),
                Honor = place.Arena.Honor,
                GameMoney = player.Entity.GameMoney,
                Exp = player.Entity.Exp,
                Level = player.Entity.Level,
                FightRecord = fight
            };
            foreach (var next in Enemies(world, place))
                response.Enemys[next.Id] = BasePlayer(world, next);
            return response;
        }

        private static ResponseBodyBase GetFightRecords(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            if (context.Player == null)
                return CommandContext.Fail<GetFightWithPlayerRecordsResponse>(GameErrorCode.PlayerNotFound);
            var place = context.World.ArenaPlaceOf(context.Player);
            var now = DateTime.Now;
            var response = new GetFightWithPlayerRecordsResponse { Result = GameErrorCode.Success, FightWithPlayerEntities = new List<FightWithPlayerEntity>() };
            foreach (var record in place.Records.Skip(Math.Max(0, place.Records.Count - 50)))
            {
                record.Entity.Time = now - record.At;
                response.FightWithPlayerEntities.Add(record.Entity);
            }
            return response;
        }

        /// <summary>
        /// The settling time's request: a player who has an arena rank (NoArenaRank otherwise) gets, once per settling
        /// (AwardHasReceived), the ArenaDaily.xml row of its rank (NoAward if none) by mail: its diamonds, honor and the
        /// item of the week day.
        /// </summary>
        private static ResponseBodyBase GetRankAward(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            if (player == null || context.World.ArenaRanking.All(p => p.Player != player))
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.NoArenaRank);
            var place = context.World.ArenaPlaceOf(player);
            var now = DateTime.Now;
            var settled = now.Date.AddHours(context.World.NewCoreSetting(null).ArenaRankSettlingClock);
            if (settled > now)
                settled = settled.AddDays(-1);
            if (place.LastRankAwardTime >= settled)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.AwardHasReceived);
            var rank = context.World.ArenaRankOf(place);
            var row = context.World.Templates.Rows("ArenaDaily").FirstOrDefault(r =>
                r.GetInt64("arenaranklowerlimit") <= rank && rank <= r.GetInt64("arenarankupperlimit"));
            if (row == null)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.NoAward);
            place.LastRankAwardTime = now;
            var mail = new MailEntity
            {
                Id = context.World.NextMailId(),
                Title = "竞技场排名奖励",
                Content = "竞技场排名第" + rank + "名的每日奖励。",
                Sender = "系统",
                SenderType = SenderType.Server,
                MailType = "System",
                SendTime = now,
                RealMoney = (uint)row.GetInt64("realmoney"),
                Honor = (uint)row.GetInt64("honor")
            };
            var item = row.Element.SelectSingleNode("AwardsByWeekDay/Item[@weekday='" + (int)now.DayOfWeek + "']") as XmlElement;
            if (item != null)
                mail.Items[item.GetAttribute("itemid")] = new TemplateWithCount { TemplateId = item.GetAttribute("itemid"), Count = int.Parse(item.GetAttribute("itemcount")) };
            player.Mails.Add(mail);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        private static ResponseBodyBase OpenShop(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            if (context.Player == null)
                return CommandContext.Fail<GetArenaShopItemsResponse>(GameErrorCode.PlayerNotFound);
            var place = context.World.ArenaPlaceOf(context.Player);
            if (place.Shop == null)
                place.Shop = NewShop(context.World, 0);
            return new GetArenaShopItemsResponse { Result = GameErrorCode.Success, ShopEntity = place.Shop };
        }

        private static ResponseBodyBase AutoRefreshShop(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            if (context.Player == null)
                return CommandContext.Fail<GetArenaShopItemsResponse>(GameErrorCode.PlayerNotFound);
            var place = context.World.ArenaPlaceOf(context.Player);
            place.Shop = NewShop(context.World, place.Shop == null ? (ushort)0 : place.Shop.ManualRefreshShopItemsCount);
            return new GetArenaShopItemsResponse { Result = GameErrorCode.Success, ShopEntity = place.Shop };
        }

        /// <summary>A new shop for the honor the client's ArenaShopOperator charges (NotEnoughArenaHonorToRefreshShopItems).</summary>
        private static ResponseBodyBase ManualRefreshShop(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            if (context.Player == null)
                return CommandContext.Fail<ManualRefreshArenaShopItemsResponse>(GameErrorCode.PlayerNotFound);
            var place = context.World.ArenaPlaceOf(context.Player);
            var count = place.Shop == null ? (ushort)0 : place.Shop.ManualRefreshShopItemsCount;
            var cost = (uint)(25 * Math.Pow(count, 2) + 50 * count + 125);
            if (place.Arena.Honor < cost)
                return CommandContext.Fail<ManualRefreshArenaShopItemsResponse>(GameErrorCode.NotEnoughArenaHonorToRefreshShopItems);
            place.Arena.Honor -= cost;
            place.Shop = NewShop(context.World, (ushort)(count + 1));
            return new ManualRefreshArenaShopItemsResponse { Result = GameErrorCode.Success, ShopEntity = place.Shop, Honor = place.Arena.Honor };
        }

        /// <summary>
        /// Buys the shop slot's goods for its honor (ArenaShopItemNotFound, NotEnoughArenaHonorToBuyItems): items are
        /// added to the player's inventory, a pokemon is made.
        /// </summary>
        private static ResponseBodyBase BuyShopItem(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<BuyItemsRequest>();
            var player = context.Player;
            if (player == null || request == null)
                return CommandContext.Fail<BuyArenaItemsResponse>(GameErrorCode.PlayerNotFound);
            var place = context.World.ArenaPlaceOf(player);
            ArenaShopItemInfo info;
            if (place.Shop == null || !place.Shop.ShopItems.TryGetValue(request.Position, out info) || info.HaveBeenSold)
                return CommandContext.Fail<BuyArenaItemsResponse>(GameErrorCode.ArenaShopItemNotFound);
            var row = context.World.Templates.Find("ArenaShop", info.TemplateId);
            if (row == null)
                return CommandContext.Fail<BuyArenaItemsResponse>(GameErrorCode.ArenaShopItemNotFound);
            var count = row.GetInt32("itemcount");
            var price = (uint)(row.GetInt64("itemprice") * count);
            if (place.Arena.Honor < price)
                return CommandContext.Fail<BuyArenaItemsResponse>(GameErrorCode.NotEnoughArenaHonorToBuyItems);
            place.Arena.Honor -= price;
            info.HaveBeenSold = true;

            var response = new BuyArenaItemsResponse { Result = GameErrorCode.Success, Honor = place.Arena.Honor };
            var itemId = row.Get("itemid");
            var pokemonTemplate = context.World.Templates.Find("Pokemon", itemId);
            if (pokemonTemplate != null)
            {
                for (var i = 0; i < count; i++)
                {
                    var pokemon = PokemonEntity.CreateForNet();
                    pokemon.Id = Guid.NewGuid();
                    pokemon.TemplateId = itemId;
                    pokemon.Level = 1;
                    pokemon.IsMale = true;
                    pokemon.CreateTime = DateTime.Now;
                    for (var s = 0; s < pokemonTemplate.GetByte("skillcount"); s++)
                        pokemon.SkillLevels.Add(0);
                    player.Entity.PokemonInventoryEntity.Pokemons.Add(pokemon.Id, pokemon);
                    response.Pokemons.Add(pokemon);
                }
            }
            else
            {
                response.ShopItems.Add(new TemplateWithCount { TemplateId = itemId, Count = count });
                TemplateWithCount held;
                if (player.Entity.ItemInventory.Items.TryGetValue(itemId, out held))
                    held.Count += count;
                else
                    player.Entity.ItemInventory.Items[itemId] = new TemplateWithCount { TemplateId = itemId, Count = count };
            }
            return response;
        }

        #region Helpers

        /// <summary>The places a place may fight: the ones right above it, or below it near the top.</summary>
        private static List<ArenaPlace> Enemies(World world, ArenaPlace place)
        {
            var ranking = world.ArenaRanking;
            var index = ranking.IndexOf(place);
            var first = Math.Max(0, Math.Min(index - EnemyCount, ranking.Count - 1 - EnemyCount));
            return ranking.Skip(first).Take(EnemyCount + 1).Where(p => p != place).Take(EnemyCount).ToList();
        }

        private static void SetRank(ArenaPlace place, int rank)
        {
            place.Arena.Rank = rank;
            if (place.Player != null)
                place.Player.Entity.ArenaRank = rank;
            else
                place.Robot.ArenaRank = rank;
        }

        private static ArenaEntity ArenaInfo(World world, ArenaPlace place)
        {
            place.Arena.Rank = world.ArenaRankOf(place);
            return place.Arena;
        }

        /// <summary>What others see of a player or robot: its base entity with its arena rank.</summary>
        internal static BasePlayerEntity BasePlayer(World world, ArenaPlace place)
        {
            if (place.Player == null)
            {
                place.Robot.ArenaRank = world.ArenaRankOf(place);
                return place.Robot;
            }
            var entity = BasePlayer(place.Player);
            entity.ArenaRank = world.ArenaRankOf(place);
            return entity;
        }

        /// <summary>A player's base entity (as rank lists and the arena show it).</summary>
        internal static BasePlayerEntity BasePlayer(PlayerState player)
        {
            var entity = GuildCommands.ToBasePlayer(player.Entity);
            entity.TemplateId = entity.TemplateId ?? string.Empty;
            entity.Name = entity.Name ?? string.Empty;
            entity.AvatarIconId = entity.AvatarIconId ?? string.Empty;
            entity.Title = entity.Title ?? string.Empty;
            entity.GuildName = entity.GuildName ?? string.Empty;
            return entity;
        }

        private static FightWithPlayerEntity Record(BasePlayerEntity enemy, bool isAttacker, bool isWin, int previousRank, int currentRank)
        {
            var record = FightWithPlayerEntity.CreateForNet();
            record.Enemy = enemy;
            record.IsAttacker = isAttacker;
            record.IsWin = isWin;
            record.PreviousRank = previousRank;
            record.CurrentRank = currentRank;
            return record;
        }

        internal static IEnumerable<FightPokemonInfo> EnemyFightInfos(World world, ArenaPlace enemy)
        {
            if (enemy.Player == null)
                return new[] { FightRecords.Info(world, Guid.NewGuid(), enemy.RobotPokemonId, enemy.RobotPokemonLevel, GroupTypes.Robot, false) };
            return FightRecords.FightPokemons(world, enemy.Player, false);
        }

        /// <summary>A shop of the ArenaShop.xml rows, one slot each, refreshed now.</summary>
        private static ArenaShopEntity NewShop(World world, ushort manualRefreshCount)
        {
            var shop = ArenaShopEntity.CreateForNet();
            shop.LastRefreshTime = DateTime.Now;
            shop.ManualRefreshShopItemsCount = manualRefreshCount;
            shop.ShopItems = new Dictionary<byte, ArenaShopItemInfo>();
            byte slot = 0;
            foreach (var row in world.Templates.Rows("ArenaShop"))
            {
                shop.ShopItems[slot] = new ArenaShopItemInfo { Slot = slot, TemplateId = row.Id, HaveBeenSold = false };
                slot++;
            }
            return shop;
        }

        #endregion
    }
}
