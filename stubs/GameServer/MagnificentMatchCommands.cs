// Part of the game server stand-in: the group match (UIMagnificentMatch): the PvE fight info, the summary, PvP for
// medals, revenge, buying protection and resetting the PvP time. Each player's group is the player and the arena
// robots; the PvE turn begins at the first monster; a PvP or revenge is fought out by FightRecords; once every PvP
// interval a robot takes medals from the player.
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
    public static class MagnificentMatchCommands
    {
        /// <summary>How long a match lasts from its start.</summary>
        private static readonly TimeSpan MatchLength = TimeSpan.FromDays(2);

        /// <summary>The time between two PvP fights of a player (the client's PvpDuringMinuteTime).</summary>
        private static readonly TimeSpan PvpInterval = TimeSpan.FromMinutes(5);

        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.GetGroupPveFightInfo, GetGroupPveFightInfo);
            table.Add(CommandCodes.ViewGroupCompetitionSummary, ViewSummary);
            table.Add(CommandCodes.InviciblePlayerInGroupCompetition, BuyInvicible);
            table.Add(CommandCodes.PvpInGroupCompetition, Pvp);
            table.Add(CommandCodes.RevengeInCroupCompetition, Revenge);
            table.Add(CommandCodes.ResetPvpTime, ResetPvpTime);
        }

        private static int CurrentTurn(World world, GroupMatch match)
        {
            var turnSeconds = Math.Max((byte)1, world.NewCoreSetting(null).TurnInseonds);
            return (int)Math.Floor((DateTime.Now - match.StartTime).TotalSeconds / turnSeconds);
        }

        private static ResponseBodyBase GetGroupPveFightInfo(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            if (context.Player == null)
                return CommandContext.Fail<GroupPveFightInfoResponse>(GameErrorCode.PlayerNotInGroupCompetition);
            var match = context.World.GroupMatchOf(context.Player);
            PlayRobotTurns(context.World, match, context.Player);
            var first = context.World.Templates.Rows("PokemonContestMob").OrderBy(r => r.GetInt32("serialnumber")).FirstOrDefault();
            return new GroupPveFightInfoResponse
            {
                Result = GameErrorCode.Success,
                MemberMemoryDatas = match.Members,
                StartTime = match.StartTime,
                EndTime = match.StartTime + MatchLength,
                CurrentTurn = CurrentTurn(context.World, match),
                Seed = 1,
                BuffChangePlayers = new List<Guid>(),
                TurnBeginTotalMonsterBlood = 0,
                Level = first == null ? 1 : first.GetInt32("level", 1),
                TurnBeginMonsterSerialId = first == null ? 1 : first.GetInt32("serialnumber", 1)
            };
        }

        /// <summary>The player's medals, most medals held, and the medals each member took from it or it took back.</summary>
        private static ResponseBodyBase ViewSummary(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            if (context.Player == null)
                return CommandContext.Fail<ViewGroupCompetitionSummaryResponse>(GameErrorCode.PlayerNotInGroupCompetition);
            var match = context.World.GroupMatchOf(context.Player);
            PlayRobotTurns(context.World, match, context.Player);
            var me = match.Members.First(m => m.MemberId == context.Player.Id);
            return new ViewGroupCompetitionSummaryResponse
            {
                Result = GameErrorCode.Success,
                MaxPoint = match.MaxPoint[me.MemberId],
                Point = me.Point,
                KillCount = 0,
                ItemWithCount = new Dictionary<string, int>(),
                MemberReverge = new Dictionary<Guid, int>(match.Revenge[me.MemberId])
            };
        }

        /// <summary>Protection from the next <c>number</c> boss attacks (8 turns each) for GroupBuyLifeConsumeRealMoney diamonds each.</summary>
        private static ResponseBodyBase BuyInvicible(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<SimpleUInt32Request>();
            var player = context.Player;
            if (player == null || request == null || request.Number == 0)
                return CommandContext.Fail<RevivalPlayerInGroupCompetitionResponse>(GameErrorCode.PlayerNotInGroupCompetition);
            var match = context.World.GroupMatchOf(player);
            var cost = context.World.NewCoreSetting(null).GroupBuyLifeConsumeRealMoney * request.Number;
            if (player.Entity.RealMoney < cost)
                return CommandContext.Fail<RevivalPlayerInGroupCompetitionResponse>(GameErrorCode.MoneyNotEnough);
            var me = match.Members.First(m => m.MemberId == player.Id);
            me.InvicibleEndTurn = Math.Max(me.InvicibleEndTurn, CurrentTurn(context.World, match)) + 8 * (int)request.Number;
            player.Entity.RealMoney -= cost;
            return new RevivalPlayerInGroupCompetitionResponse
            {
                Result = GameErrorCode.Success,
                InvicibleEndTurn = me.InvicibleEndTurn,
                UseRealMoney = cost,
                RealMoney = player.Entity.RealMoney
            };
        }

        /// <summary>
        /// The player's match, its own member and the other member the request names; or the failure to answer
        /// (PlayerNotInGroupCompetition, EnemyNotFoundOrNotInSameTeam).
        /// </summary>
        private static PvpInGroupCompetitionResponse FindEnemy(CommandContext context, out GroupMatch match,
            out GroupMemberMemoryData me, out GroupMemberMemoryData enemy)
        {
            match = null;
            me = enemy = null;
            var request = context.RequestAs<SimpleGuidRequest>();
            var player = context.Player;
            if (player == null || request == null)
                return CommandContext.Fail<PvpInGroupCompetitionResponse>(GameErrorCode.PlayerNotInGroupCompetition);
            match = context.World.GroupMatchOf(player);
            var self = match.Members.First(m => m.MemberId == player.Id);
            me = self;
            enemy = match.Members.FirstOrDefault(m => m.MemberId == request.Id && m != self);
            return enemy == null ? CommandContext.Fail<PvpInGroupCompetitionResponse>(GameErrorCode.EnemyNotFoundOrNotInSameTeam) : null;
        }

        /// <summary>
        /// A fight for another member's medals (EnemyNotFoundOrNotInSameTeam, EnemyNotHavePoint; NotGetTheTurnTime
        /// within the PvP interval of the last one): won, it takes a tenth of them, at least one; lost, none.
        /// </summary>
        private static ResponseBodyBase Pvp(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            GroupMatch match;
            GroupMemberMemoryData me, enemy;
            var failure = FindEnemy(context, out match, out me, out enemy);
            if (failure != null)
                return failure;
            if (enemy.Point <= 0)
                return CommandContext.Fail<PvpInGroupCompetitionResponse>(GameErrorCode.EnemyNotHavePoint);
            if (DateTime.Now - match.LastPvpTime < PvpInterval)
                return CommandContext.Fail<PvpInGroupCompetitionResponse>(GameErrorCode.NotGetTheTurnTime);
            match.LastPvpTime = DateTime.Now;
            var record = Fight(context.World, player, enemy);
            var taken = record.Win ? Math.Max(1, enemy.Point / 10) : 0;
            if (record.Win)
                Move(match, enemy, me, taken);
            return FightResponse(context.World, player, me, enemy, taken, 0, record);
        }

        /// <summary>
        /// Takes back from a member the medals it took (YouDonnotHaveHatred if none, EnemyNotHavePoint) for
        /// RevengeConsumeRealMoney diamonds (MoneyNotEnough), if the fight is won.
        /// </summary>
        private static ResponseBodyBase Revenge(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            GroupMatch match;
            GroupMemberMemoryData me, enemy;
            var failure = FindEnemy(context, out match, out me, out enemy);
            if (failure != null)
                return failure;
            int hatred;
            match.Revenge[me.MemberId].TryGetValue(enemy.MemberId, out hatred);
            if (hatred >= 0)
                return CommandContext.Fail<PvpInGroupCompetitionResponse>(GameErrorCode.YouDonnotHaveHatred);
            if (enemy.Point <= 0)
                return CommandContext.Fail<PvpInGroupCompetitionResponse>(GameErrorCode.EnemyNotHavePoint);
            uint cost = context.World.NewCoreSetting(null).RevengeConsumeRealMoney;
            if (player.Entity.RealMoney < cost)
                return CommandContext.Fail<PvpInGroupCompetitionResponse>(GameErrorCode.MoneyNotEnough);
            player.Entity.RealMoney -= cost;
            var record = Fight(context.World, player, enemy);
            var taken = record.Win ? Math.Min(-hatred, enemy.Point) : 0;
            if (record.Win)
                Move(match, enemy, me, taken);
            return FightResponse(context.World, player, me, enemy, taken, cost, record);
        }

        /// <summary>Ends the PvP interval now for ResetPvpTimeConsumeRealMoney diamonds (MoneyNotEnough).</summary>
        private static ResponseBodyBase ResetPvpTime(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PlayerNotInGroupCompetition);
            uint cost = context.World.NewCoreSetting(null).ResetPvpTimeConsumeRealMoney;
            if (player.Entity.RealMoney < cost)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.MoneyNotEnough);
            player.Entity.RealMoney -= cost;
            context.World.GroupMatchOf(player).LastPvpTime = DateTime.MinValue;
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>
        /// The robots' turns since the last asking, within the match's time: at the end of each PvP interval a robot drawn
        /// from the group fights the player for medals as a PvP does (the player has some: a tenth, at least one) and wins.
        /// </summary>
        private static void PlayRobotTurns(World world, GroupMatch match, PlayerState player)
        {
            var turnSeconds = Math.Max((byte)1, world.NewCoreSetting(null).TurnInseonds);
            var interval = Math.Max(1, (int)PvpInterval.TotalSeconds / turnSeconds);
            var current = Math.Min(CurrentTurn(world, match), (int)MatchLength.TotalSeconds / turnSeconds);
            var me = match.Members.First(m => m.MemberId == player.Id);
            var robots = match.Members.Where(m => m != me).ToList();
            while (match.RobotPvpTurn + interval <= current)
            {
                match.RobotPvpTurn += interval;
                if (me.Point > 0 && robots.Count > 0)
                    Move(match, me, robots[world.Random.Next(robots.Count)], Math.Max(1, me.Point / 10));
            }
        }

        /// <summary>Moves medals from one member to another and keeps the count of what each took from the other.</summary>
        private static void Move(GroupMatch match, GroupMemberMemoryData from, GroupMemberMemoryData to, int count)
        {
            from.Point -= count;
            to.Point += count;
            match.MaxPoint[to.MemberId] = Math.Max(match.MaxPoint[to.MemberId], to.Point);
            int took;
            match.Revenge[from.MemberId].TryGetValue(to.MemberId, out took);
            match.Revenge[from.MemberId][to.MemberId] = took - count;
            match.Revenge[to.MemberId].TryGetValue(from.MemberId, out took);
            match.Revenge[to.MemberId][from.MemberId] = took + count;
        }

        /// <summary>The player's team against the enemy member's (a robot's pokemon, or a player's team), fought out.</summary>
        private static Record Fight(World world, PlayerState player, GroupMemberMemoryData enemy)
        {
            var place = world.ArenaRanking.FirstOrDefault(p => (p.Player == null ? p.Robot.Id : p.Player.Id) == enemy.MemberId);
            return FightRecords.Fight(world, player, enemy.Name, 0, place == null ? new FightPokemonInfo[0] : ArenaCommands.EnemyFightInfos(world, place));
        }

        /// <summary>A fight's response: the record names both members (their player infos first) and the medals taken.</summary>
        private static PvpInGroupCompetitionResponse FightResponse(World world, PlayerState player, GroupMemberMemoryData me,
            GroupMemberMemoryData enemy, int taken, uint cost, Record record)
        {
            var robot = world.ArenaRanking.FirstOrDefault(p => p.Player == null && p.Robot.Id == enemy.MemberId);
            record.EnemyFightPokemonsInfos.Insert(0, new FightPokemonInfo
            {
                Id = enemy.MemberId,
                GroupType = robot == null ? GroupTypes.Player : GroupTypes.Robot,
                MaxHp = 100,
                Ismale = true,
                Level = robot == null ? (byte)1 : robot.Robot.Level,
                Name = enemy.Name,
                AvatarId = enemy.AvatarIconId ?? string.Empty,
                IsPlayer = true
            });
            record.PlayerFightPokemonInfos.Insert(0, new FightPokemonInfo
            {
                Id = me.MemberId,
                GroupType = GroupTypes.Player,
                MaxHp = 100,
                Ismale = player.Entity.IsMale,
                Level = player.Entity.Level,
                Name = me.Name,
                AvatarId = me.AvatarIconId ?? string.Empty,
                IsPlayer = true
            });
            return new PvpInGroupCompetitionResponse
            {
                Result = GameErrorCode.Success,
                FightRecord = record,
                UseRealMoney = cost,
                RealMoney = player.Entity.RealMoney,
                GetPoint = taken,
                Point = me.Point,
                EnemyPoint = enemy.Point
            };
        }
    }
}
