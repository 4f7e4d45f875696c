// Part of the game server stand-in: what the arena (ranking, shops, fight records), the group match, the rank lists
// and the red envelopes keep in the world, and their seed in World.xml (Arena, ArenaRobot, RedEnvelope).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Stubs.GameServer
{
    /// <summary>One place of the arena ranking: a player who entered the arena, or a robot of World.xml.</summary>
    public sealed class ArenaPlace
    {
        /// <summary>The player, or null for a robot.</summary>
        public PlayerState Player { get; set; }

        /// <summary>A robot's own entity (a player's is made from its entity when asked).</summary>
        public BasePlayerEntity Robot { get; set; }

        /// <summary>The medals a robot has when a group match starts (World.xml ArenaRobot medals).</summary>
        public int RobotMedals { get; set; }

        public string RobotPokemonId { get; set; }
        public byte RobotPokemonLevel { get; set; }
        public ArenaEntity Arena { get; set; }
        public ArenaShopEntity Shop { get; set; }
        public List<ArenaRecord> Records { get; set; }

        /// <summary>When the player last got the daily rank award (ArenaCommands).</summary>
        public DateTime LastRankAwardTime { get; set; }

        public Guid Id
        {
            get { return Player != null ? Player.Id : Robot.Id; }
        }
    }

    /// <summary>A fight of the arena as one side saw it, and when it was.</summary>
    public sealed class ArenaRecord
    {
        public DateTime At { get; set; }
        public FightWithPlayerEntity Entity { get; set; }
    }

    /// <summary>A red envelope players can grab once each, and what one grab gives.</summary>
    public sealed class RedEnvelopeState
    {
        public RedEnvelopEntity Entity { get; set; }
        public ulong GameMoney { get; set; }
        public uint RealMoney { get; set; }
        public HashSet<Guid> GrabbedBy { get; set; }
    }

    /// <summary>A player's group match: the player and the arena robots, since the player first looked at it.</summary>
    public sealed class GroupMatch
    {
        public DateTime StartTime { get; set; }
        public List<GroupMemberMemoryData> Members { get; set; }

        /// <summary>Per member, the medals each other member took from it (negative) or it took back (positive).</summary>
        public Dictionary<Guid, Dictionary<Guid, int>> Revenge { get; set; }

        public Dictionary<Guid, int> MaxPoint { get; set; }
        public DateTime LastPvpTime { get; set; }

        /// <summary>The turn up to which the robots have fought the player (MagnificentMatchCommands).</summary>
        public int RobotPvpTurn { get; set; }
    }

    public sealed partial class World
    {
        private readonly Dictionary<Guid, GroupMatch> _groupMatches = new Dictionary<Guid, GroupMatch>();

        /// <summary>The player's group match, started now on its first asking.</summary>
        public GroupMatch GroupMatchOf(PlayerState player)
        {
            GroupMatch match;
            if (_groupMatches.TryGetValue(player.Id, out match))
                return match;
            match = new GroupMatch
            {
                StartTime = DateTime.Now,
                Members = new List<GroupMemberMemoryData>(),
                Revenge = new Dictionary<Guid, Dictionary<Guid, int>>(),
                MaxPoint = new Dictionary<Guid, int>(),
                LastPvpTime = DateTime.MinValue
            };
            match.Members.Add(new GroupMemberMemoryData
            {
                MemberId = player.Id,
                Name = player.Entity.Name,
                AvatarIconId = player.Entity.AvatarIconId ?? string.Empty,
                AvatarIconUpLoadTime = player.Entity.UploadAvatarTime,
                FightPoint = player.Entity.FightPoint
            });
            foreach (var robot in ArenaRanking.Where(p => p.Player == null))
                match.Members.Add(new GroupMemberMemoryData
                {
                    MemberId = robot.Robot.Id,
                    Name = robot.Robot.Name,
                    AvatarIconId = robot.Robot.AvatarIconId,
                    AvatarIconUpLoadTime = robot.Robot.UploadAvatarTime,
                    FightPoint = robot.Robot.FightPoint,
                    Point = robot.RobotMedals
                });
            foreach (var member in match.Members)
            {
                match.Revenge[member.MemberId] = new Dictionary<Guid, int>();
                match.MaxPoint[member.MemberId] = member.Point;
            }
            _groupMatches[player.Id] = match;
            return match;
        }

        private readonly List<ArenaPlace> _arenaRanking = new List<ArenaPlace>();
        private readonly List<RedEnvelopeState> _redEnvelopes = new List<RedEnvelopeState>();
        private readonly Dictionary<Guid, uint> _redEnvelopeGrabs = new Dictionary<Guid, uint>();

        /// <summary>The honor a player has on first entering the arena (World.xml Arena honor).</summary>
        public uint NewArenaHonor { get; set; }

        /// <summary>The arena ranking: index + 1 is the rank. The robots of World.xml first, then players as they enter.</summary>
        public List<ArenaPlace> ArenaRanking
        {
            get { return _arenaRanking; }
        }

        public List<RedEnvelopeState> RedEnvelopes
        {
            get { return _redEnvelopes; }
        }

        /// <summary>The diamonds each player got from red envelopes (the red envelope rank list).</summary>
        public Dictionary<Guid, uint> RedEnvelopeDiamonds
        {
            get { return _redEnvelopeGrabs; }
        }

        public int ArenaRankOf(ArenaPlace place)
        {
            return ArenaRanking.IndexOf(place) + 1;
        }

        /// <summary>The player's place in the arena, made at the end of the ranking on its first entering.</summary>
        public ArenaPlace ArenaPlaceOf(PlayerState player)
        {
            var place = ArenaRanking.FirstOrDefault(p => p.Player == player);
            if (place != null)
                return place;
            var arena = ArenaEntity.CreateForNet();
            arena.Honor = NewArenaHonor;
            arena.LastFightTime = DateTime.Now;
            place = new ArenaPlace { Player = player, Arena = arena, Records = new List<ArenaRecord>() };
            _arenaRanking.Add(place);
            player.Entity.ArenaRank = _arenaRanking.Count;
            return place;
        }

        /// <summary>A World.xml row of the arena's seed (Arena, ArenaRobot, RedEnvelope); World.ReadSeed hands them on.</summary>
        private void ReadArenaSeedRow(string name, TemplateRow row)
        {
            switch (name)
            {
                case "Arena":
                    NewArenaHonor = (uint)Math.Max(0, row.GetInt64("honor"));
                    break;
                case "ArenaRobot":
                    var robot = BasePlayerEntity.CreateForNet();
                    robot.Id = Guid.NewGuid();
                    robot.Name = row.Get("name", string.Empty);
                    robot.TemplateId = row.Get("template", string.Empty);
                    robot.IsMale = true;
                    robot.Level = row.GetByte("level", 1);
                    robot.AvatarIconId = row.Get("icon", string.Empty);
                    robot.UploadAvatarTime = DateTime.MinValue;
                    robot.Title = string.Empty;
                    robot.GuildName = string.Empty;
                    robot.FightPoint = (uint)Math.Max(0, row.GetInt64("fightpoint"));
                    robot.LastActiveTime = DateTime.MinValue;
                    var robotArena = ArenaEntity.CreateForNet();
                    robotArena.LastFightTime = DateTime.MinValue;
                    _arenaRanking.Add(new ArenaPlace
                    {
                        Robot = robot,
                        RobotPokemonId = row.Get("pokemon", string.Empty),
                        RobotPokemonLevel = row.GetByte("pokemonlevel", 1),
                        RobotMedals = row.GetInt32("medals"),
                        Arena = robotArena,
                        Records = new List<ArenaRecord>()
                    });
                    robot.ArenaRank = _arenaRanking.Count;
                    break;
                case "RedEnvelope":
                    var envelope = RedEnvelopEntity.CreateForNet();
                    envelope.PlayerName = row.Get("sender", string.Empty);
                    envelope.TemplateId = row.Get("template", string.Empty);
                    envelope.SendCount = row.GetInt32("sendcount");
                    envelope.Content = (RedEnvelopeContentTypes)Enum.Parse(typeof(RedEnvelopeContentTypes), row.Get("content", "Money"), true);
                    envelope.Trigger = (RedEnvelopeTriggers)Enum.Parse(typeof(RedEnvelopeTriggers), row.Get("trigger", "FirstGiftForNewbie"), true);
                    _redEnvelopes.Add(new RedEnvelopeState
                    {
                        Entity = envelope,
                        GameMoney = (ulong)Math.Max(0, row.GetInt64("gamemoney")),
                        RealMoney = (uint)Math.Max(0, row.GetInt64("realmoney")),
                        GrabbedBy = new HashSet<Guid>()
                    });
                    break;
            }
        }
    }
}
