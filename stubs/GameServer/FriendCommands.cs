// Part of the game server stand-in: friends (list, recommend, search, apply, agree, reject, delete, view) and the friend tree.
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    public static class FriendCommands
    {
        private static ulong _lastTreeId;

        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.GetFriends, GetFriends);
            table.Add(CommandCodes.GetRecommendFriends, GetRecommendFriends);
            table.Add(CommandCodes.GetApplyFriends, GetApplyFriends);
            table.Add(CommandCodes.SearchFriend, SearchFriend);
            table.Add(CommandCodes.ApplyFriend, ApplyFriend);
            table.Add(CommandCodes.AgreeFriend, AgreeFriend);
            table.Add(CommandCodes.RejectFriend, RejectFriend);
            table.Add(CommandCodes.DeleteFriend, DeleteFriend);
            table.Add(CommandCodes.ViewPlayer, ViewPlayer);
            table.Add(CommandCodes.ViewAttackOrDefensePokemons, ViewAttackOrDefensePokemons);
            table.Add(CommandCodes.UpdatePlayerTitle, UpdatePlayerTitle);
            table.Add(CommandCodes.GetTreeInformation, GetTreeInformation);
            table.Add(CommandCodes.WaterTree, WaterTree);
            table.Add(CommandCodes.GatherBerry, GatherBerry);
            table.Add(CommandCodes.StealBerry, StealBerry);
            table.Add(CommandCodes.GetTreeGrowthRecord, GetTreeGrowthRecord);
        }

        /// <summary>The player's friends.</summary>
        private static ResponseBodyBase GetFriends(CommandContext context)
        {
            var self = Self(context);
            if (self == null)
                return Fail<GetFriendsResponse>(context);
            var response = new GetFriendsResponse { Result = GameErrorCode.Success };
            foreach (var friend in Players(context, self.FriendList))
                response.Friends.Add(FriendEntity.FromIBasePlayerEntity(friend.Entity, DateTime.Now));
            return response;
        }

        /// <summary>Up to the requested count of the server's other players who are not yet friends, drawn (the last active first in line).</summary>
        private static ResponseBodyBase GetRecommendFriends(CommandContext context)
        {
            var self = Self(context);
            var request = context.RequestAs<SimpleCountRequest>();
            if (self == null || request == null)
                return Fail<GetRecommendFriendsResponse>(context);
            var response = new GetRecommendFriendsResponse { Result = GameErrorCode.Success };
            foreach (var player in context.World.DrawDistinct(context.World.Players
                         .Where(p => p != self && SameServer(p, self) && !self.FriendList.Contains(p.Id))
                         .OrderByDescending(p => p.Entity.LastActiveTime), request.Count))
                response.Friends.Add(FriendEntity.FromIBasePlayerEntity(player.Entity, DateTime.Now));
            return response;
        }

        /// <summary>The players who applied to be the player's friends.</summary>
        private static ResponseBodyBase GetApplyFriends(CommandContext context)
        {
            var self = Self(context);
            if (self == null)
                return Fail<GetApplyFriendsResponse>(context);
            var response = new GetApplyFriendsResponse { Result = GameErrorCode.Success };
            foreach (var player in Applicants(context.World, self))
            {
                var friend = FriendEntity.FromIBasePlayerEntity(player.Entity, DateTime.Now);
                response.BeAppliedFriends.Add(new ApplyFriendEntity { PlayerEntity = friend.PlayerEntity, Date = friend.Date, IsNew = true });
            }
            return response;
        }

        /// <summary>The player of that name on this server, and what it is to the searcher.</summary>
        private static ResponseBodyBase SearchFriend(CommandContext context)
        {
            var self = Self(context);
            var request = context.RequestAs<SimpleStringRequest>();
            if (self == null || request == null)
                return Fail<GetSearchFriendResponse>(context);
            var found = context.World.FindPlayerByName(context.ServerPath, (request.Name ?? string.Empty).Trim());
            var response = new GetSearchFriendResponse { Result = GameErrorCode.Success, IsFoundFriend = found != null };
            if (found == null)
                return response;
            response.Player = FriendEntity.FromIBasePlayerEntity(found.Entity, DateTime.Now).PlayerEntity;
            response.Type = self.FriendList.Contains(found.Id) ? FriendType.MyFriend
                : self.AppliedFriendList.Contains(found.Id) ? FriendType.MyAppliedFriend
                : self.Entity.Blacklist.Contains(found.Id) ? FriendType.InMyBlacklist
                : FriendType.DoNothing;
            return response;
        }

        /// <summary>Records the application (AlreadySendRequest if it is there, AlreadyInBlackList if either blacklists the other); answers the applications left today.</summary>
        private static ResponseBodyBase ApplyFriend(CommandContext context)
        {
            var self = Self(context);
            var other = Other(context);
            if (self == null || other == null)
                return Fail<SimpleCountResponse>(context);
            if (self.AppliedFriendList.Contains(other.Id))
                return CommandContext.Fail<SimpleCountResponse>(GameErrorCode.AlreadySendRequest);
            if (self.Entity.Blacklist.Contains(other.Id) || other.Entity.Blacklist.Contains(self.Id))
                return CommandContext.Fail<SimpleCountResponse>(GameErrorCode.AlreadyInBlackList);
            self.AppliedFriendList.Add(other.Id);
            if (self.ApplyFriendCount > 0)
                self.ApplyFriendCount--;
            return new SimpleCountResponse { Result = GameErrorCode.Success, Count = self.ApplyFriendCount };
        }

        /// <summary>The applicant and the player become friends.</summary>
        private static ResponseBodyBase AgreeFriend(CommandContext context)
        {
            var self = Self(context);
            var other = Other(context);
            if (self == null || other == null)
                return Fail<ErrorCodeResponse>(context);
            other.AppliedFriendList.Remove(self.Id);
            self.AppliedFriendList.Remove(other.Id);
            if (!self.FriendList.Contains(other.Id))
                self.FriendList.Add(other.Id);
            if (!other.FriendList.Contains(self.Id))
                other.FriendList.Add(self.Id);
            self.Entity.FriendCount = self.FriendList.Count;
            other.Entity.FriendCount = other.FriendList.Count;
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>The application is dropped.</summary>
        private static ResponseBodyBase RejectFriend(CommandContext context)
        {
            var self = Self(context);
            var other = Other(context);
            if (self == null || other == null)
                return Fail<ErrorCodeResponse>(context);
            other.AppliedFriendList.Remove(self.Id);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>The two are friends no more.</summary>
        internal static ResponseBodyBase DeleteFriend(CommandContext context)
        {
            var self = Self(context);
            var other = Other(context);
            if (self == null || other == null)
                return Fail<ErrorCodeResponse>(context);
            self.FriendList.Remove(other.Id);
            other.FriendList.Remove(self.Id);
            self.Entity.FriendCount = self.FriendList.Count;
            other.Entity.FriendCount = other.FriendList.Count;
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>Another player's fight pokemons, equipment and attribute.</summary>
        private static ResponseBodyBase ViewPlayer(CommandContext context)
        {
            var other = Self(context) == null ? null : Other(context);
            if (other == null)
                return Fail<ViewPlayerResponse>(context);
            var response = new ViewPlayerResponse { Result = GameErrorCode.Success, PlayerAttribute = other.Entity.PlayerAttribute };
            response.FightPokemonEntities.AddRange(TeamPokemons(other));
            foreach (var equipment in other.Entity.PlayerEquipments)
                response.EquippedEquipmentEntities.Add(equipment.Key, equipment.Value);
            return response;
        }

        /// <summary>
        /// The pokemons the player the request names attacks or defends with: its team either way (a player keeps one
        /// team, the one the arena's challenges fight against).
        /// </summary>
        private static ResponseBodyBase ViewAttackOrDefensePokemons(CommandContext context)
        {
            var request = context.RequestAs<ViewAttackOrDefensePokemonsRequest>();
            var other = Self(context) == null || request == null ? null : context.World.FindPlayer(request.Id);
            if (other == null)
                return Fail<ViewAttackOrDefensePokemonsResponse>(context);
            var response = new ViewAttackOrDefensePokemonsResponse { Result = GameErrorCode.Success };
            response.Pokemons.AddRange(TeamPokemons(other));
            return response;
        }

        /// <summary>The player's signature (its title), kept on the player; at most the core setting's PlayerTitleMaxLength characters.</summary>
        private static ResponseBodyBase UpdatePlayerTitle(CommandContext context)
        {
            var self = Self(context);
            var request = context.RequestAs<SimpleStringRequest>();
            if (self == null || request == null)
                return Fail<SimpleStringResponse>(context);
            var title = request.Name ?? string.Empty;
            if (title.Length > context.World.NewCoreSetting(null).PlayerTitleMaxLength)
                return CommandContext.Fail<SimpleStringResponse>(GameErrorCode.PlayerTitleTooLong);
            self.Entity.Title = title;
            return new SimpleStringResponse { Result = GameErrorCode.Success, Message = title };
        }

        /// <summary>The trees of the players the request names (the player's own first).</summary>
        private static ResponseBodyBase GetTreeInformation(CommandContext context)
        {
            var self = Self(context);
            var request = context.RequestAs<SimpleGuidListRequest>();
            if (self == null || request == null)
                return Fail<GetTreeInformationResponse>(context);
            var response = new GetTreeInformationResponse { Result = GameErrorCode.Success };
            foreach (var player in Players(context, request.Ids))
                response.Trees[player.Id] = Tree(context, player);
            return response;
        }

        /// <summary>Records the watering on both trees.</summary>
        private static ResponseBodyBase WaterTree(CommandContext context)
        {
            var self = Self(context);
            var other = Other(context);
            if (self == null || other == null)
                return Fail<ErrorCodeResponse>(context);
            var now = DateTime.Now;
            var target = Tree(context, other);
            Tree(context, self).AddWaterHistory(other.Id, target.UniqueTreeId, now);
            target.BeWateredHistory.Add(new WaterTreeRecordEntity
            {
                PlayerId = self.Id,
                PlayerName = self.Entity.Name,
                TreeId = target.UniqueTreeId,
                WaterTime = now
            });
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>
        /// The berries left on the player's tree (its FriendTree row's berries in turn) and game money drawn within the row's limits;
        /// the player keeps them and the tree is planted anew.
        /// </summary>
        private static ResponseBodyBase GatherBerry(CommandContext context)
        {
            var self = Self(context);
            if (self == null)
                return Fail<GatherBerryResponse>(context);
            var tree = Tree(context, self);
            var row = TreeRow(context, self.Entity.Level);
            var berries = Berries(row);
            var count = tree.BeWateredHistory.Count * row.GetInt32("waterincreaseberrycount") + row.GetInt32("baseberrycount") -
                        tree.BeStolenHistory.Sum(r => r.Count);
            var gameMoney = context.World.DrawWithin(row.GetInt32("gamemoneylowerlimit"), row.GetInt32("gamemoneyupperlimit"));
            var response = new GatherBerryResponse { Result = GameErrorCode.Success, IncreasedGameMoney = (ulong)Math.Max(0, gameMoney) };
            for (var i = 0; i < count && berries.Length > 0; i++)
            {
                short had;
                response.Berries.TryGetValue(berries[i % berries.Length], out had);
                response.Berries[berries[i % berries.Length]] = (short)(had + 1);
            }
            Keep(self, response.Berries, response.IncreasedGameMoney);
            Plant(context, self, false);
            return response;
        }

        /// <summary>One berry (drawn from the friend's FriendTree row's) taken from the friend's tree, recorded on both trees.</summary>
        private static ResponseBodyBase StealBerry(CommandContext context)
        {
            var self = Self(context);
            var other = Other(context);
            if (self == null || other == null)
                return Fail<StealBerryResponse>(context);
            var now = DateTime.Now;
            var target = Tree(context, other);
            var own = Tree(context, self);
            const byte count = 1;
            own.AddStealHistory(other.Id, target.UniqueTreeId, now, count);
            own.TodayStealCount++;
            own.LastStealTime = now;
            target.BeStolenHistory.Add(new StealBerryRecordEntity
            {
                PlayerId = self.Id,
                PlayerName = self.Entity.Name,
                TreeId = target.UniqueTreeId,
                StealTime = now,
                Count = count
            });
            var response = new StealBerryResponse { Result = GameErrorCode.Success, StealCount = count };
            var berries = Berries(TreeRow(context, other.Entity.Level));
            if (berries.Length > 0)
                response.Berries[berries[context.World.Random.Next(berries.Length)]] = count;
            Keep(self, response.Berries, 0);
            return response;
        }

        /// <summary>Who watered and who stole from the player's tree.</summary>
        private static ResponseBodyBase GetTreeGrowthRecord(CommandContext context)
        {
            var self = Self(context);
            if (self == null)
                return Fail<GetTreeGrowthRecordResponse>(context);
            var tree = Tree(context, self);
            var record = new TreeGrowthEntity();
            record.BeWateredHistory.AddRange(tree.BeWateredHistory);
            record.BeStolenHistory.AddRange(tree.BeStolenHistory);
            return new GetTreeGrowthRecordResponse { Result = GameErrorCode.Success, GrowthRecord = record };
        }

        #region Helpers

        /// <summary>The players whose application to the player waits (the status poll counts them as new friend requests).</summary>
        internal static IEnumerable<PlayerState> Applicants(World world, PlayerState self)
        {
            return world.Players.Where(p => p.AppliedFriendList.Contains(self.Id) && !self.FriendList.Contains(p.Id));
        }

        private static PlayerState Self(CommandContext context)
        {
            return context.RequireAccount() ? context.Player : null;
        }

        /// <summary>The player the request's Id names.</summary>
        private static PlayerState Other(CommandContext context)
        {
            var request = context.RequestAs<SimpleGuidRequest>();
            return request == null ? null : context.World.FindPlayer(request.Id);
        }

        private static IEnumerable<PlayerState> Players(CommandContext context, IEnumerable<Guid> ids)
        {
            return ids.Select(id => context.World.FindPlayer(id)).Where(p => p != null).ToList();
        }

        /// <summary>The player's team, in its order.</summary>
        private static IEnumerable<PokemonEntity> TeamPokemons(PlayerState player)
        {
            var pokemons = player.Entity.PokemonInventoryEntity.Pokemons;
            return player.Entity.FightPokemons.Where(pokemons.ContainsKey).Select(id => pokemons[id]).ToList();
        }

        private static bool SameServer(PlayerState a, PlayerState b)
        {
            return string.Equals(a.ServerPath, b.ServerPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>No session: header NotAuthorized; else PlayerNotFound.</summary>
        private static ResponseBodyBase Fail<T>(CommandContext context) where T : ResponseBodyBase, new()
        {
            return context.Account == null ? null : CommandContext.Fail<T>(GameErrorCode.PlayerNotFound);
        }

        /// <summary>The FriendTree row of a player's level: the first whose playerlevelupperlimit is above it.</summary>
        private static TemplateRow TreeRow(CommandContext context, byte level)
        {
            var rows = context.World.Templates.Rows("FriendTree");
            return rows.FirstOrDefault(r => r.GetInt64("playerlevelupperlimit") > level) ?? rows.Last();
        }

        private static string[] Berries(TemplateRow row)
        {
            return (row.Get("berryliststr") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim()).ToArray();
        }

        /// <summary>The player's tree as a response carries it: planted on first use, ripe once its ripe time is past.</summary>
        private static TreeEntity Tree(CommandContext context, PlayerState player)
        {
            if (player.Tree.UniqueTreeId == 0)
                Plant(context, player, context.World.NewPlayerTreeRipe);
            var tree = player.Tree;
            tree.PlayerLevel = player.Entity.Level;
            tree.RemainRipeTime = player.TreeRipeTime - DateTime.Now;
            tree.IsRipe = tree.RemainRipeTime <= TimeSpan.Zero;
            return tree;
        }

        /// <summary>A new tree: ripe now, or after its FriendTree row's growth time (minutes).</summary>
        private static void Plant(CommandContext context, PlayerState player, bool ripe)
        {
            player.Tree.UniqueTreeId = ++_lastTreeId;
            player.Tree.ClearBeWateredHistory();
            player.Tree.ClearBeStolenHistory();
            player.TreeRipeTime = ripe ? DateTime.Now : DateTime.Now.AddMinutes(TreeRow(context, player.Entity.Level).GetInt32("growthtime"));
        }

        /// <summary>The player keeps what a response gave.</summary>
        private static void Keep(PlayerState player, Dictionary<string, short> berries, ulong gameMoney)
        {
            foreach (var berry in berries)
                player.Entity.ItemInventory.AddItem(berry.Key, berry.Value);
            player.Entity.GameMoney += gameMoney;
        }

        #endregion
    }
}
